#!/bin/bash
# Stops what scripts/start.sh started.
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
RUN="$ROOT/.run"
[ -f "$RUN/nginx.pid" ] && nginx -c "$RUN/nginx.conf" -s stop 2>/dev/null
for p in fastcgi gateway licence; do
    [ -f "$RUN/$p.pid" ] && kill "$(cat "$RUN/$p.pid")" 2>/dev/null && rm -f "$RUN/$p.pid"
done
pkill -f "fastcgi-mono-server4.exe /applications=/:$ROOT/site" 2>/dev/null
PG_BIN=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)
[ -f "$RUN/pg/postmaster.pid" ] && su postgres -c "$PG_BIN/pg_ctl -D '$RUN/pg' -m fast -w stop" >/dev/null
exit 0
