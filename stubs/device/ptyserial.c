/* Part of the device stand-in (not the real device): preloaded into the program so that a
 * pseudo-terminal answers the serial-port requests Mono's SerialPort makes. A pty answers ENOTTY
 * to the modem-line and UART requests; here they succeed as on a serial port. Every other
 * request, and any that the terminal answers itself, goes to the real ioctl. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <string.h>
#include <sys/ioctl.h>
#include <linux/serial.h>

static int modem_lines = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, ...);
	va_list args;
	void *arg;
	int result;

	va_start(args, request);
	arg = va_arg(args, void *);
	va_end(args);
	if (!real_ioctl)
		real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
	result = real_ioctl(fd, request, arg);
	if (result != -1 || errno != ENOTTY)
		return result;
	switch (request) {
	case TIOCMGET:
		*(int *)arg = modem_lines;
		return 0;
	case TIOCMSET:
		modem_lines = *(int *)arg;
		return 0;
	case TIOCGSERIAL:
		memset(arg, 0, sizeof(struct serial_struct));
		((struct serial_struct *)arg)->baud_base = 24000000;
		return 0;
	case TIOCSSERIAL:
		return 0;
	}
	return result;
}
