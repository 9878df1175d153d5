/*
 * Stand-in for the Win32 API on machines without Windows: the kernel32, setupapi and user32
 * functions that IODevice's Win32Imports declares, done on POSIX calls, for Mono to load through
 * the dllmap in IODevice.dll.config. COM<n> stands for /dev/ttyUSB<n-1>. File handles are the
 * file descriptors themselves; device information sets are small numbers too. Failures leave a
 * Win32 error code in errno, where Mono's Marshal.GetLastWin32Error reads it.
 * Build: gcc -shared -fPIC -o libwin32api.so win32api.c
 */
#include <errno.h>
#include <fcntl.h>
#include <poll.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <termios.h>
#include <time.h>
#include <unistd.h>

typedef int BOOL;
typedef uint32_t DWORD;
typedef uint16_t WCHAR;
typedef void *HANDLE;

#define INVALID_HANDLE ((HANDLE)(intptr_t)-1)
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_INVALID_DATA 13
#define ERROR_INVALID_PARAMETER 87
#define PURGE_TXCLEAR 0x0004
#define PURGE_RXCLEAR 0x0008
#define SPDRP_DEVICEDESC 0x00
#define SPDRP_SERVICE 0x04
#define SPDRP_FRIENDLYNAME 0x0C
#define REG_SZ 1
#define MAX_HANDLES 1024
#define MAX_SETS 64
#define MAX_PORTS 256

typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } GUID;

typedef struct
{
    DWORD ReadIntervalTimeout, ReadTotalTimeoutMultiplier, ReadTotalTimeoutConstant;
    DWORD WriteTotalTimeoutMultiplier, WriteTotalTimeoutConstant;
} COMMTIMEOUTS;

typedef struct
{
    DWORD DCBlength, BaudRate, Flags;
    uint16_t wReserved, XonLim, XoffLim;
    uint8_t ByteSize, Parity, StopBits, XonChar, XoffChar, ErrorChar, EofChar, EvtChar;
    uint16_t wReserved1;
} DCB;

typedef struct { DWORD cbSize; GUID ClassGuid; DWORD DevInst; void *Reserved; } SP_DEVINFO_DATA;

/* The "Ports" setup class: {4D36E978-E325-11CE-BFC1-08002BE10318}. */
static const GUID PortsClass = { 0x4D36E978, 0xE325, 0x11CE, { 0xBF, 0xC1, 0x08, 0x00, 0x2B, 0xE1, 0x03, 0x18 } };

static COMMTIMEOUTS timeouts[MAX_HANDLES];

/* A device information set: the COM numbers of the ttyUSB devices present when it was made. */
static struct { int used; int count; int com[MAX_PORTS]; } sets[MAX_SETS];

static int fd_of(HANDLE h)
{
    intptr_t fd = (intptr_t)h;
    return (fd >= 0 && fd < MAX_HANDLES) ? (int)fd : -1;
}

static long long now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (long long)ts.tv_sec * 1000 + ts.tv_nsec / 1000000;
}

static void narrow(const WCHAR *src, char *dst, size_t size)
{
    size_t i = 0;
    for (; src && src[i] && i + 1 < size; i++)
        dst[i] = (char)src[i];
    dst[i] = 0;
}

/* Writes s as UTF-16 with its terminating NUL; returns the byte count. */
static DWORD widen(const char *s, uint8_t *buf, DWORD size)
{
    DWORD need = (DWORD)(strlen(s) + 1) * 2, i;
    for (i = 0; buf && i < need / 2 && i * 2 + 1 < size; i++)
    {
        buf[i * 2] = (uint8_t)s[i];
        buf[i * 2 + 1] = 0;
    }
    return need;
}

/* ---- kernel32 ---- */

HANDLE CreateFileW(const WCHAR *name, DWORD access, DWORD share, void *sa, DWORD disposition, DWORD flags, HANDLE tmpl)
{
    char path[512], dev[64];
    const char *p;
    int com, fd;
    struct termios t;

    narrow(name, path, sizeof(path));
    p = strncmp(path, "\\\\.\\", 4) == 0 ? path + 4 : path;
    if (sscanf(p, "COM%d", &com) != 1 || com < 1)
    {
        errno = ERROR_FILE_NOT_FOUND;
        return INVALID_HANDLE;
    }
    snprintf(dev, sizeof(dev), "/dev/ttyUSB%d", com - 1);
    fd = open(dev, O_RDWR | O_NOCTTY);
    if (fd < 0 || fd >= MAX_HANDLES)
    {
        if (fd >= 0)
            close(fd);
        errno = ERROR_FILE_NOT_FOUND;
        return INVALID_HANDLE;
    }
    if (tcgetattr(fd, &t) == 0)
    {
        cfmakeraw(&t);
        tcsetattr(fd, TCSANOW, &t);
    }
    memset(&timeouts[fd], 0, sizeof(COMMTIMEOUTS));
    return (HANDLE)(intptr_t)fd;
}

BOOL CloseHandle(HANDLE h)
{
    int fd = fd_of(h);
    if (fd < 0 || close(fd) != 0)
    {
        errno = ERROR_INVALID_HANDLE;
        return 0;
    }
    return 1;
}

BOOL SetCommTimeouts(HANDLE h, const COMMTIMEOUTS *ct)
{
    int fd = fd_of(h);
    if (fd < 0)
    {
        errno = ERROR_INVALID_HANDLE;
        return 0;
    }
    timeouts[fd] = *ct;
    return 1;
}

/* The line settings of the terminal behind the handle: speed, character size, parity (none, odd,
   even, mark, space) and stop bits (one or two; one and a half counts as two). */
static const struct { DWORD baud; speed_t speed; } speeds[] = {
    { 300, B300 }, { 600, B600 }, { 1200, B1200 }, { 2400, B2400 }, { 4800, B4800 }, { 9600, B9600 },
    { 19200, B19200 }, { 38400, B38400 }, { 57600, B57600 }, { 115200, B115200 }
};

/* Indexed by ByteSize - 5 and by Parity. */
static const tcflag_t sizes[] = { CS5, CS6, CS7, CS8 };
static const tcflag_t parities[] = { 0, PARENB | PARODD, PARENB, PARENB | PARODD | CMSPAR, PARENB | CMSPAR };

BOOL GetCommState(HANDLE h, DCB *dcb)
{
    int fd = fd_of(h);
    struct termios t;
    size_t i;

    if (fd < 0 || tcgetattr(fd, &t) != 0)
    {
        errno = ERROR_INVALID_HANDLE;
        return 0;
    }
    dcb->BaudRate = 0;
    for (i = 0; i < sizeof(speeds) / sizeof(speeds[0]); i++)
        if (speeds[i].speed == cfgetospeed(&t))
            dcb->BaudRate = speeds[i].baud;
    dcb->Parity = 0;
    for (i = 0; i < sizeof(sizes) / sizeof(sizes[0]); i++)
        if ((t.c_cflag & CSIZE) == sizes[i])
            dcb->ByteSize = (uint8_t)(5 + i);
    for (i = 0; i < sizeof(parities) / sizeof(parities[0]); i++)
        if ((t.c_cflag & (PARENB | PARODD | CMSPAR)) == parities[i])
            dcb->Parity = (uint8_t)i;
    dcb->StopBits = (t.c_cflag & CSTOPB) ? 2 : 0;
    return 1;
}

BOOL SetCommState(HANDLE h, const DCB *dcb)
{
    int fd = fd_of(h);
    struct termios t;
    size_t i;
    speed_t speed = B0;

    if (fd < 0 || tcgetattr(fd, &t) != 0)
    {
        errno = ERROR_INVALID_HANDLE;
        return 0;
    }
    for (i = 0; i < sizeof(speeds) / sizeof(speeds[0]); i++)
        if (speeds[i].baud == dcb->BaudRate)
            speed = speeds[i].speed;
    if (speed == B0 || dcb->ByteSize < 5 || dcb->ByteSize > 8 || dcb->Parity > 4 || dcb->StopBits > 2)
    {
        errno = ERROR_INVALID_PARAMETER;
        return 0;
    }
    cfsetispeed(&t, speed);
    cfsetospeed(&t, speed);
    t.c_cflag &= ~(CSIZE | PARENB | PARODD | CMSPAR | CSTOPB);
    t.c_cflag |= sizes[dcb->ByteSize - 5] | parities[dcb->Parity] | (dcb->StopBits ? CSTOPB : 0);
    if (tcsetattr(fd, TCSANOW, &t) != 0)
    {
        errno = ERROR_INVALID_PARAMETER;
        return 0;
    }
    return 1;
}

/* Waits up to the total read timeout (constant + multiplier per byte) for the bytes asked for;
   a timeout is no error, the count read says how far it got. Zero timeouts wait for ever. */
BOOL ReadFile(HANDLE h, uint8_t *buf, DWORD count, DWORD *read_count, void *overlapped)
{
    int fd = fd_of(h);
    COMMTIMEOUTS *ct;
    long long total, deadline;
    DWORD got = 0;

    *read_count = 0;
    if (fd < 0)
    {
        errno = ERROR_INVALID_HANDLE;
        return 0;
    }
    ct = &timeouts[fd];
    total = (long long)ct->ReadTotalTimeoutConstant + (long long)ct->ReadTotalTimeoutMultiplier * count;
    deadline = now_ms() + total;
    while (got < count)
    {
        struct pollfd pfd = { fd, POLLIN, 0 };
        long long left = total ? deadline - now_ms() : -1;
        ssize_t n;
        if (total && left <= 0)
            break;
        if (poll(&pfd, 1, (int)left) <= 0 || !(pfd.revents & POLLIN))
            break;
        n = read(fd, buf + got, count - got);
        if (n <= 0)
            break;
        got += (DWORD)n;
    }
    *read_count = got;
    return 1;
}

BOOL WriteFile(HANDLE h, const uint8_t *buf, DWORD count, DWORD *written, void *overlapped)
{
    int fd = fd_of(h);
    DWORD done = 0;

    *written = 0;
    if (fd < 0)
    {
        errno = ERROR_INVALID_HANDLE;
        return 0;
    }
    while (done < count)
    {
        ssize_t n = write(fd, buf + done, count - done);
        if (n <= 0)
        {
            *written = done;
            errno = ERROR_INVALID_DATA;
            return 0;
        }
        done += (DWORD)n;
    }
    *written = done;
    return 1;
}

BOOL PurgeComm(HANDLE h, DWORD flags)
{
    int fd = fd_of(h);
    if (fd < 0)
    {
        errno = ERROR_INVALID_HANDLE;
        return 0;
    }
    if (flags & PURGE_RXCLEAR)
        tcflush(fd, TCIFLUSH);
    if (flags & PURGE_TXCLEAR)
        tcflush(fd, TCOFLUSH);
    return 1;
}

/* ---- setupapi ---- */

BOOL SetupDiClassGuidsFromNameW(const WCHAR *className, GUID *list, DWORD size, DWORD *required)
{
    char name[64];
    narrow(className, name, sizeof(name));
    *required = strcmp(name, "Ports") == 0 ? 1 : 0;
    if (size < *required)
    {
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    if (*required)
        list[0] = PortsClass;
    return 1;
}

HANDLE SetupDiGetClassDevsW(const GUID *classGuid, const WCHAR *enumerator, HANDLE parent, DWORD flags)
{
    int s, n;
    struct stat st;
    char dev[64];

    for (s = 0; s < MAX_SETS && sets[s].used; s++)
        ;
    if (s == MAX_SETS)
    {
        errno = ERROR_INSUFFICIENT_BUFFER;
        return INVALID_HANDLE;
    }
    sets[s].used = 1;
    sets[s].count = 0;
    if (classGuid && memcmp(classGuid, &PortsClass, sizeof(GUID)) == 0)
    {
        for (n = 0; n < MAX_PORTS; n++)
        {
            snprintf(dev, sizeof(dev), "/dev/ttyUSB%d", n);
            if (stat(dev, &st) == 0)
                sets[s].com[sets[s].count++] = n + 1;
        }
    }
    return (HANDLE)(intptr_t)(s + 1);
}

static int set_of(HANDLE h)
{
    intptr_t s = (intptr_t)h - 1;
    return (s >= 0 && s < MAX_SETS && sets[s].used) ? (int)s : -1;
}

BOOL SetupDiEnumDeviceInfo(HANDLE set, int index, SP_DEVINFO_DATA *data)
{
    int s = set_of(set);
    if (s < 0 || index < 0 || index >= sets[s].count)
    {
        errno = s < 0 ? ERROR_INVALID_HANDLE : ERROR_NO_MORE_ITEMS;
        return 0;
    }
    data->ClassGuid = PortsClass;
    data->DevInst = (DWORD)index;
    data->Reserved = 0;
    return 1;
}

BOOL SetupDiGetDeviceRegistryPropertyW(HANDLE set, SP_DEVINFO_DATA *data, DWORD property, DWORD *regType,
                                       uint8_t *buf, DWORD size, DWORD *required)
{
    int s = set_of(set);
    char text[128];

    if (s < 0 || data->DevInst >= (DWORD)sets[s].count)
    {
        errno = ERROR_INVALID_HANDLE;
        return 0;
    }
    switch (property)
    {
    case SPDRP_FRIENDLYNAME:
        snprintf(text, sizeof(text), "USB Serial Device (COM%d)", sets[s].com[data->DevInst]);
        break;
    case SPDRP_DEVICEDESC:
        snprintf(text, sizeof(text), "USB Serial Device");
        break;
    case SPDRP_SERVICE:
        snprintf(text, sizeof(text), "usbser");
        break;
    default:
        errno = ERROR_INVALID_DATA;
        return 0;
    }
    *regType = REG_SZ;
    *required = widen(text, NULL, 0);
    if (size < *required)
    {
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    widen(text, buf, size);
    return 1;
}

BOOL SetupDiDestroyDeviceInfoList(HANDLE set)
{
    int s = set_of(set);
    if (s < 0)
    {
        errno = ERROR_INVALID_HANDLE;
        return 0;
    }
    sets[s].used = 0;
    return 1;
}

/* ---- user32 ---- */

/* Accepts any window; the notifications themselves reach it as WM_DEVICECHANGE messages. */
HANDLE RegisterDeviceNotificationW(HANDLE recipient, const void *filter, DWORD flags)
{
    if (!recipient || !filter)
    {
        errno = ERROR_INVALID_HANDLE;
        return NULL;
    }
    return recipient;
}

BOOL UnregisterDeviceNotification(HANDLE handle)
{
    if (!handle)
    {
        errno = ERROR_INVALID_HANDLE;
        return 0;
    }
    return 1;
}
