#!/usr/bin/env bash
# Starts the server stand-in with the example data and the app on the host stand-in; the app reads
# its commands from standard input and the server stops when the app ends.
set -euo pipefail
cd "$(dirname "$0")"
export VELVIVIO_SERVER_URL="${VELVIVIO_SERVER_URL:-http://127.0.0.1:5080}"
dotnet build stubs/Velvivio.Server/Velvivio.Server.csproj -v q -nologo >&2
dotnet build stubs/Velvivio.Host/Velvivio.Host.csproj -v q -nologo >&2
dotnet stubs/Velvivio.Server/bin/Debug/net10.0/Velvivio.Server.dll --urls "$VELVIVIO_SERVER_URL" \
  stubs/Velvivio.Server/data/example.json >"${TMPDIR:-/tmp}/velvivio-server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for _ in $(seq 50); do curl -s -o /dev/null "$VELVIVIO_SERVER_URL" && break; sleep 0.2; done
dotnet stubs/Velvivio.Host/bin/Debug/net10.0/Velvivio.Host.dll
