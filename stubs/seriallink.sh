#!/bin/sh
# Stand-in for a serial cable: a pty pair made by socat. One end is linked as a serial device
# name that Mono's SerialPort lists (default /dev/ttyUSB0), the other at a path the peer opens
# (default /tmp/fh950-sensor). The link lasts until socat ends; socat removes both names then.
# Usage: seriallink.sh [device-link [peer-link]]
DEVICE=${1:-/dev/ttyUSB0}
PEER=${2:-/tmp/fh950-sensor}
exec socat "pty,rawer,link=$DEVICE" "pty,rawer,link=$PEER"
