#!/usr/bin/env bash
# Builds the device stand-in libhidstub.so, which Mono loads for hid.dll in the tests (README.md).
set -euo pipefail
cd "$(dirname "$0")"
gcc -shared -fPIC -O2 -Wall -o libhidstub.so hid.c
