#!/bin/sh
# Starts FH950 Sensor against the simulated sensor: builds if needed, brings up the serial link
# (/dev/ttyUSB0, peer end /tmp/fh950-sensor) and the sensor stand-in on it, then runs
# FH950_Sensor.exe under Mono on $DISPLAY. Options are passed to the sensor stand-in
# (--address N, --locked). Link and stand-in end with the program.
cd "$(dirname "$0")"
APP=FH950_Sensor/bin/Debug/net48/FH950_Sensor.exe
SENSOR=stubs/FH950Simulator/bin/Debug/net48/FH950Simulator.exe
if [ ! -f "$APP" ] || [ ! -f "$SENSOR" ] || [ ! -f stubs/lib/ptyshim.so ]; then
    dotnet build FH950Sensor.slnx || exit 1
fi
export LD_PRELOAD="$PWD/stubs/lib/ptyshim.so" MONO_IOMAP=all

stubs/seriallink.sh /dev/ttyUSB0 /tmp/fh950-sensor &
LINK=$!
while [ ! -e /tmp/fh950-sensor ]; do sleep 0.1; done
mono "$SENSOR" --port /tmp/fh950-sensor "$@" &
SENSOR_PID=$!
trap 'kill $SENSOR_PID $LINK 2>/dev/null' EXIT INT TERM

mono "$APP"
