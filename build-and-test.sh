#!/usr/bin/env bash
# Builds CaldeLor.sln and runs its tests (under Mono, inside xvfb-run for the Windows Forms parts).
set -euo pipefail
cd "$(dirname "$0")"
[ -f stubs/build.sh ] && bash stubs/build.sh
dotnet build CaldeLor.sln -nologo -v q
xvfb-run -a dotnet test CaldeLor.sln --no-build -nologo
