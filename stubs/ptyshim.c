/*
 * Stand-in for a real serial cable's driver: an LD_PRELOAD library that lets Mono's SerialPort
 * open a pseudo-terminal as a serial port. On a pty, the modem-line ioctls (TIOCMGET and the
 * like) fail with ENOTTY and tcsetattr refuses parity settings with EINVAL; here those calls
 * succeed instead (no lines reported, the settings applied without parity). Every other call,
 * and every call on a device that is not a pty, goes to the C library unchanged.
 * Build: gcc -shared -fPIC -o ptyshim.so ptyshim.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <termios.h>

/* Unix98 pty slaves and masters have major numbers 136-143 and 128-135. */
static int is_pty(int fd)
{
    struct stat st;
    if (fstat(fd, &st) != 0 || !S_ISCHR(st.st_mode))
        return 0;
    return major(st.st_rdev) >= 128 && major(st.st_rdev) <= 143;
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int res;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    res = real_ioctl(fd, request, arg);
    if (res < 0 && (errno == ENOTTY || errno == EINVAL) && is_pty(fd))
    {
        switch (request)
        {
        case TIOCMGET:
            *(int *)arg = 0;
            return 0;
        case TIOCMSET:
        case TIOCMBIS:
        case TIOCMBIC:
            return 0;
        }
    }
    return res;
}

int tcsetattr(int fd, int optional_actions, const struct termios *termios_p)
{
    static int (*real_tcsetattr)(int, int, const struct termios *);
    struct termios t;
    int res;

    if (!real_tcsetattr)
        real_tcsetattr = (int (*)(int, int, const struct termios *))dlsym(RTLD_NEXT, "tcsetattr");

    res = real_tcsetattr(fd, optional_actions, termios_p);
    if (res < 0 && errno == EINVAL && is_pty(fd))
    {
        t = *termios_p;
        t.c_cflag &= ~(PARENB | PARODD | CMSPAR);
        t.c_iflag &= ~(INPCK | PARMRK);
        res = real_tcsetattr(fd, optional_actions, &t);
        if (res < 0)
            res = 0;
    }
    return res;
}
