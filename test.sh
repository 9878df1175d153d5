#!/bin/sh
# Builds everything (the native stand-ins in stubs/ with it) and runs the tests under Mono, on a
# virtual X display, with the pty preload library that lets Mono's SerialPort open the serial
# link stand-in.
set -e
cd "$(dirname "$0")"
dotnet build FH950Sensor.slnx
LD_PRELOAD="$PWD/stubs/lib/ptyshim.so" MONO_IOMAP=all xvfb-run -a dotnet test FH950Sensor.slnx --no-build "$@"
