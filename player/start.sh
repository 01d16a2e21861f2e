#!/usr/bin/env bash
# Starts the game: builds it, runs the time server stand-in on a loopback port with http_proxy
# pointed at it, runs the player host (its options and stdin pass through), then stops the server.
set -e
cd "$(dirname "$0")/.."
dotnet build Game.sln -v q -nologo >&2
port=${TIME_PORT:-18099}
dotnet stubs/TimeApi/bin/Debug/net10.0/TimeApi.dll "$port" >/dev/null &
server=$!
trap 'kill $server 2>/dev/null' EXIT
http_proxy=http://127.0.0.1:$port dotnet player/bin/Debug/net10.0/player.dll "$@"
