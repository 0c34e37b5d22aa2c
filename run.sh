#!/usr/bin/env bash
# Starts the site on http://127.0.0.1:8080/: the SQL Server stand-in, fastcgi-mono-server4 and nginx.
# Ctrl-C (or ending this script) stops all three. Argument: the SQLite file (default src/App_Data/shop.db),
# made from src/App_Data/shop.sql when it is missing.
cd "$(dirname "$0")"
trap 'kill $(jobs -p) 2>/dev/null' EXIT
trap 'exit 0' INT TERM
mono stubs/bin/TdsServer.exe 14330 "${1:-src/App_Data/shop.db}" src/App_Data/shop.sql &
fastcgi-mono-server4 /applications=/:src /socket=tcp:127.0.0.1:9000 &
nginx -p "$PWD" -c nginx.conf &
wait
