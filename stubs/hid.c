/*
 * Stand-in for the keyboard or mouse behind hid.dll (see README.md). It answers the two calls that
 * HidControl.TgHidUsb makes through ToolLibrary.UsbControl, as a device of this protocol does:
 * [1] status, [3]/[4] class and command echoed, [6] sequence nibble | CRC4, payload from [7].
 * It also answers the kernel32 reads and writes of the Hy keyboards' reports (HyUsbHidDevice).
 */
#include <string.h>

#define MAX_HANDLES 16
#define MAX_REPORT 1040

typedef struct
{
    unsigned char last[MAX_REPORT];             /* last report set on this handle */
    unsigned char store[256][MAX_REPORT];       /* last set command of each class */
    int busy, status, fault;                    /* how the current command is answered */
    int nextBusy, nextStatus, nextFault;        /* how the next command is answered (HidStub_Next) */
} Device;

static Device devices[MAX_HANDLES];

/* Handles 1..15 are devices; any other handle, or a report too short for the header, fails. */
static Device *Find(int handle, unsigned length)
{
    return handle > 0 && handle < MAX_HANDLES && length > 7 && length <= MAX_REPORT ? &devices[handle] : 0;
}

/* The CRC-4 of HidUsb.cs Crc4Itu: polynomial x^4 + x + 1, kept in the top nibble. */
static unsigned char Crc4(const unsigned char *data, unsigned len)
{
    unsigned char crc = 0;
    while (len--)
    {
        crc ^= *data++;
        for (int j = 0; j < 8; j++)
            crc = (crc & 0x80) ? (unsigned char)((crc << 1) ^ 0x30) : (unsigned char)(crc << 1);
    }
    return crc >> 4;
}

/*
 * Test control: the next command on this handle answers busy for `busy` polls, then with `status`
 * (0 means 2, done). fault: 1 = class/command not echoed, 2 = wrong CRC, 4 = wrong sequence nibble,
 * 8 = the set itself fails once.
 */
void HidStub_Next(int handle, int busy, int status, int fault)
{
    Device *d = Find(handle, 8);
    if (d)
    {
        d->nextBusy = busy;
        d->nextStatus = status;
        d->nextFault = fault;
    }
}

unsigned char HidD_SetFeature(int handle, unsigned char *report, unsigned length)
{
    Device *d = Find(handle, length);
    if (!d)
        return 0;
    if (d->nextFault & 8)
    {
        d->nextFault &= ~8;
        return 0;
    }
    memcpy(d->last, report, length);
    if (!(report[4] & 0x80))
        memcpy(d->store[report[3]], report, length);
    d->busy = d->nextBusy;
    d->status = d->nextStatus ? d->nextStatus : 2;
    d->fault = d->nextFault;
    d->nextBusy = d->nextStatus = d->nextFault = 0;
    return 1;
}

unsigned char HidD_GetFeature(int handle, unsigned char *report, unsigned length)
{
    Device *d = Find(handle, length);
    if (!d)
        return 0;
    memcpy(report, d->last, length);
    if (d->busy > 0)
    {
        d->busy--;
        report[1] = 1;
        return 1;
    }
    report[1] = (unsigned char)d->status;
    /* A get (bit 7 of the command) returns the payload of the last set of the same class. */
    if (report[4] & 0x80)
        memcpy(report + 7, d->store[report[3]] + 7, length - 7);
    if (d->fault & 1)
        report[4] ^= 0x01;
    report[6] = 0;
    report[6] = (unsigned char)((d->last[6] & 0xF0) | Crc4(report + 2, length - 2));
    if (d->fault & 2)
        report[6] ^= 0x01;
    if (d->fault & 4)
        report[6] ^= 0x10;
    return 1;
}

/*
 * The Hy keyboards (HyUsbHidDevice): 65-byte reports written and read on the handle (kernel32
 * WriteFile/ReadFile, which the test build maps here). [3] is the command, [5] the first data byte:
 * 1 writes, 0 reads. A write is kept per command; the reply to a read is the last write of the same
 * command, to anything else the report itself, with [5] = 0 (done).
 */
#define HY_REPORT 65

typedef struct
{
    unsigned char last[HY_REPORT];
    unsigned char store[256][HY_REPORT];
    unsigned char stored[256];
} HyDevice;

static HyDevice hyDevices[MAX_HANDLES];

int WriteFile(int handle, unsigned char *report, unsigned length, unsigned *written, void *overlapped)
{
    if (handle <= 0 || handle >= MAX_HANDLES || length != HY_REPORT)
        return 0;
    HyDevice *d = &hyDevices[handle];
    memcpy(d->last, report, HY_REPORT);
    if (report[5] == 1)
    {
        memcpy(d->store[report[3]], report, HY_REPORT);
        d->stored[report[3]] = 1;
    }
    *written = length;
    return 1;
}

int ReadFile(int handle, unsigned char *report, unsigned length, unsigned *read, void *overlapped)
{
    if (handle <= 0 || handle >= MAX_HANDLES || length != HY_REPORT)
        return 0;
    HyDevice *d = &hyDevices[handle];
    int cmd = d->last[3];
    memcpy(report, d->last[5] == 0 && d->stored[cmd] ? d->store[cmd] : d->last, HY_REPORT);
    report[5] = 0;
    *read = length;
    return 1;
}

void *CreateEvent(void *attributes, int manualReset, int initialState, const char *name) { return (void *)1; }
int GetOverlappedResult(int handle, void *overlapped, unsigned *transferred, int wait) { return 1; }
int WaitForSingleObject(int handle, int milliseconds) { return 0; }
unsigned GetLastError(void) { return 0; }
int CloseHandle(int handle) { return 1; }
