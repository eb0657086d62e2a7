#!/bin/sh
# Starts the program under Xvfb with the Bluetooth stand-in reading stubs/sample/devices.txt and
# two meter stand-ins on the sample readings; with "--no-radio" the program starts without a radio.
cd "$(dirname "$0")/.."
BIN=bin/Debug/net48
mono stubs/MeterStandIn/$BIN/MeterStandIn.exe 47001 0012326107305 stubs/sample/readings-1.txt &
M1=$!
mono stubs/MeterStandIn/$BIN/MeterStandIn.exe 47002 0004125108412 stubs/sample/readings-2.txt &
M2=$!
if [ "$1" != "--no-radio" ]; then export BRILATRO_BT_DEVICES="$PWD/stubs/sample/devices.txt"; fi
MONO_IOMAP=all xvfb-run -a -s "-screen 0 1024x768x24" mono src/BrilaTro.LSDataLink/$BIN/BrilaTro.LSDataLink.exe
kill $M1 $M2
