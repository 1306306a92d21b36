#!/bin/bash
# Runs LMSJoiner against the stand-in of the LMS and the classroom (stubs/LmsStandIn).
# Usage: ./start.sh <student ID> <password> <lesson start HH:mm> [classroom|meeting] [port]
set -e
cd "$(dirname "$0")"
dotnet build -v q src/LMSJoiner.csproj > /dev/null
dotnet build -v q stubs/LmsStandIn > /dev/null
if [ -z "$DISPLAY" ]; then
  Xvfb :99 -screen 0 1280x1024x24 > /dev/null 2>&1 &
  xvfb=$!
  export DISPLAY=:99
fi
dotnet stubs/LmsStandIn/bin/Debug/net10.0/LmsStandIn.dll "$@" &
standin=$!
export CHROMEDRIVER_PATH=/usr/bin
export CHROME_ARGS="--no-sandbox;--host-resolver-rules=MAP *.example 127.0.0.1:${5:-8443};--ignore-certificate-errors"
# The program runs in a process group of its own, so that the Chrome and chromedriver it leaves
# open end with it.
set -m
mono src/bin/Debug/net48/LMSJoiner.exe <&0 &
joiner=$!
fg %mono > /dev/null || true
kill -- -$joiner $standin $xvfb 2> /dev/null || true
