#!/usr/bin/env bash
# The start: the update server stand-in on a packages folder, then the updater scene on it.
# Usage: bash example/run.sh PACKAGES_FOLDER DATA_FOLDER [the example's options, e.g. --assets FOLDER]
set -eu
root=$(dirname "$0")/..
packages=$1 data=$2
shift 2
port=${PORT:-8765}
dotnet build -v q -nologo "$root/stubs/UpdateServer/UpdateServer.csproj" >&2
dotnet build -v q -nologo "$root/example/Example.csproj" >&2
dotnet "$root/stubs/UpdateServer/bin/Debug/net10.0/UpdateServer.dll" "$port" "$packages" &
server=$!
trap 'kill $server' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/"$port") 2>/dev/null; do sleep 0.2; done
dotnet "$root/example/bin/Debug/net10.0/Example.dll" --server 127.0.0.1:"$port" --data "$data" "$@" 2>"${LOG:-/dev/null}"
