#!/usr/bin/env bash
# Starts the stand-in server, then the app on the stand-in phone's text screen.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build BelbeVo.sln -nologo -v q
dotnet run --no-build --project stubs/Server --urls http://127.0.0.1:5080 > server.log 2>&1 &
server=$!
trap 'kill $server' EXIT
until (echo > /dev/tcp/127.0.0.1/5080) 2>/dev/null; do sleep 0.5; done
BELBEVO_SERVER=http://127.0.0.1:5080 dotnet run --no-build --project 002_BelbeVoDroid/src
