/*
 * Stand-in for a serial port's modem lines, loaded with LD_PRELOAD.
 * A pseudo-terminal has no modem lines, so Mono's SerialPort.Open (which sets DTR and RTS) fails
 * with ENOTTY. Where the real ioctl refuses TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC, this answers as
 * if the lines were there: DTR and RTS as last set, CD, DSR and CTS held.
 * Build: gcc -shared -fPIC -o stubs/modemlines.so stubs/modemlines.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int lines = TIOCM_DTR | TIOCM_RTS;

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, ...);
	va_list ap;
	va_start(ap, request);
	void *arg = va_arg(ap, void *);
	va_end(ap);
	if (!real_ioctl)
		real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

	int result = real_ioctl(fd, request, arg);
	if (result != -1 || errno != ENOTTY || arg == 0)
		return result;
	switch (request) {
	case TIOCMGET: *(int *)arg = lines | TIOCM_CD | TIOCM_DSR | TIOCM_CTS; return 0;
	case TIOCMSET: lines = *(int *)arg; return 0;
	case TIOCMBIS: lines |= *(int *)arg; return 0;
	case TIOCMBIC: lines &= ~*(int *)arg; return 0;
	}
	return result;
}
