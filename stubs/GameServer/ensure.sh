#!/usr/bin/env bash
# Starts the game server stand-in when nothing answers on its port: maps the game's Local host names
# and the event log's collector to this machine, installs the server's packages, starts it in the background and waits for it.
set -euo pipefail
cd "$(dirname "$0")"
for names in "app.local static.local node.local" "event-log.example"; do
    if ! grep -q "${names%% *}" /etc/hosts; then
        echo "127.0.0.1 $names" | { [ -w /etc/hosts ] && tee -a /etc/hosts || sudo tee -a /etc/hosts; } > /dev/null
    fi
done
if curl -s -o /dev/null "http://static.local:8081/checksum.json"; then
    exit 0
fi
[ -d node_modules ] || npm ci --silent
nohup node server.js > server.log 2>&1 &
echo $! > server.pid
for _ in $(seq 1 50); do
    curl -s -o /dev/null "http://static.local:8081/checksum.json" && exit 0
    sleep 0.2
done
echo "the game server stand-in did not start; see stubs/GameServer/server.log" >&2
exit 1
