#!/usr/bin/env bash
# SQL Server stand-in: starts a throwaway PostgreSQL cluster on a Unix socket, loads db/VMGold.sql
# into database vmgold, exports its connection string in VMGOLD_STANDIN, runs the given command,
# stops the server and exits with the command's status.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$here/../.." && pwd)
bin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
dir=$(mktemp -d /tmp/vmgold-standin.XXXXXX)
chmod 755 "$dir"
as_pg() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }
[ "$(id -u)" = 0 ] && chown postgres "$dir"
as_pg "$bin/initdb" -D "$dir/data" -A trust -U postgres --locale=C -E UTF8 --no-sync >"$dir/initdb.log" 2>&1
as_pg "$bin/pg_ctl" -D "$dir/data" -l "$dir/server.log" -w \
  -o "-k $dir -c listen_addresses='' -c fsync=off" start >/dev/null
stop() { as_pg "$bin/pg_ctl" -D "$dir/data" -m fast stop >/dev/null 2>&1 || true; rm -rf "$dir"; }
trap stop EXIT
"$bin/createdb" -h "$dir" -U postgres vmgold
"$bin/psql" -h "$dir" -U postgres -d vmgold -q -v ON_ERROR_STOP=1 -f "$root/db/VMGold.sql" >/dev/null
export VMGOLD_STANDIN="Host=$dir;Username=postgres;Database=vmgold;Pooling=false"
status=0
"$@" || status=$?
exit $status
