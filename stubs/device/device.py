#!/usr/bin/env python3
# Device stand-in (not the real device): a pseudo-terminal whose program end is listed as the
# serial port /dev/ttyUSB9 and registered under the registry keys the port scan reads (their names
# are StringTable tokens). It prints each chunk the program sends as a line "< " + hex, and sends
# what it is asked on standard input: "text <line>" sends the line and CR LF, "hex <bytes>" sends
# the bytes. It does not answer by itself. Run it as root (it writes /dev and /etc/mono/registry);
# start the program with LD_PRELOAD=stubs/device/ptyserial.so (see README).
import os, select, shutil, sys, tty

PORT = sys.argv[1] if len(sys.argv) > 1 else '/dev/ttyUSB9'
REGISTRY = '/etc/mono/registry/LocalMachine/1231889840'

def value(folder, name, text):
    os.makedirs(folder, exist_ok=True)
    with open(os.path.join(folder, 'values.xml'), 'w') as f:
        f.write('<values>\n<value name="%s"\ntype="string">%s</value>\n</values>\n' % (name, text))

master, slave = os.openpty()
tty.setraw(slave)
if os.path.lexists(PORT):
    os.remove(PORT)
os.symlink(os.ttyname(slave), PORT)
device = os.path.join(REGISTRY, 'stand-in')
value(device, '1231889980', 'stand-in')
value(os.path.join(device, '1231889923'), '1231890043', PORT)
print('ready ' + PORT, flush=True)
try:
    while True:
        ready, _, _ = select.select([master, sys.stdin], [], [])
        if master in ready:
            print('< ' + os.read(master, 4096).hex(), flush=True)
        if sys.stdin in ready:
            line = sys.stdin.readline()
            if not line:
                break
            kind, _, body = line.rstrip('\n').partition(' ')
            os.write(master, body.encode('latin-1') + b'\r\n' if kind == 'text' else bytes.fromhex(body))
finally:
    os.remove(PORT)
    shutil.rmtree(device)
