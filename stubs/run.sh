#!/usr/bin/env bash
# Starts the game server and Ollama stand-ins in the background, then the app in the MAUI host
# stand-in, pointed at them. The first argument names the app-data folder (default: ./.appdata);
# the host reads its commands from standard input. Both servers stop when the host ends.
set -euo pipefail
cd "$(dirname "$0")/.."
app_data="${1:-.appdata}"
dotnet build CryptoGame.Maui.slnx -v q -nologo >&2
dotnet run --no-build --project stubs/GameServer < /dev/null > "${TMPDIR:-/tmp}/nexussea-gameserver.log" 2>&1 &
server=$!
dotnet run --no-build --project stubs/Ollama < /dev/null > "${TMPDIR:-/tmp}/nexussea-ollama.log" 2>&1 &
ollama=$!
trap 'kill $server $ollama 2>/dev/null || true' EXIT
for port in 5041 11434; do
  for _ in $(seq 50); do (echo > /dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.2; done
done
dotnet run --no-build --project stubs/MauiHost -- --app-data "$app_data" \
  server_url=http://127.0.0.1:5041 ollama_url=http://127.0.0.1:11434
