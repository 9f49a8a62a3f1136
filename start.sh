#!/usr/bin/env bash
# Starts the game: the game server stand-in on 127.0.0.1 (port $PORT, default 8009), then the player against it
# (SPAWNKIT_API). The player reads its commands from standard input, or from a file given as the argument, and
# keeps the account in PlayerPrefs.txt in the current folder.
set -eu
here=$(cd "$(dirname "$0")" && pwd)
port=${PORT:-8009}
dotnet build "$here/stubs/GameServer/GameServer.csproj" -nologo -v q >/dev/null
dotnet build "$here/player/Player.csproj" -nologo -v q >/dev/null
dotnet "$here/stubs/GameServer/bin/Debug/net10.0/GameServer.dll" "$port" > gameserver.log &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for i in $(seq 50); do grep -q "game server stand-in on" gameserver.log && break; sleep 0.2; done
SPAWNKIT_API=http://127.0.0.1:$port dotnet "$here/player/bin/Debug/net10.0/Player.dll" "$@"
