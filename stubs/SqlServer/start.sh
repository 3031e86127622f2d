#!/usr/bin/env bash
# Starts the SQL Server stand-in (TDS on 127.0.0.1,PORT; SQL Browser on UDP 1434) over the local
# PostgreSQL. Installs PostgreSQL when missing, starts its cluster when down, creates the roles and
# database when missing. Stops nothing. Usage: start.sh [PORT]  (default $LANSAREL_SQL_PORT or 1433)
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
port="${1:-${LANSAREL_SQL_PORT:-1433}}"

if ! command -v pg_lsclusters >/dev/null; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi
[ -n "$(pg_lsclusters -h)" ] || pg_createcluster "$(ls /usr/lib/postgresql | sort -n | tail -1)" main
read -r ver cluster pgport status _ < <(pg_lsclusters -h | head -1)
if [ "$status" != "online" ]; then
  pg_ctlcluster "$ver" "$cluster" start
fi
psql_() { runuser -u postgres -- psql -p "$pgport" -tAc "$1"; }
[ "$(psql_ "SELECT 1 FROM pg_roles WHERE rolname = 'lansarel'")" = 1 ] ||
  psql_ "CREATE ROLE lansarel LOGIN CREATEDB PASSWORD 'LansaRel'"
# The SQL Server login the project uses: the stand-in opens PostgreSQL as the login's user and
# password; sa acts as lansarel, which owns the databases.
[ "$(psql_ "SELECT 1 FROM pg_roles WHERE rolname = 'sa'")" = 1 ] ||
  psql_ "CREATE ROLE sa LOGIN PASSWORD 'LansaRel' IN ROLE lansarel; ALTER ROLE sa SET role = 'lansarel'"
[ "$(psql_ "SELECT 1 FROM pg_database WHERE datname = 'lansarel'")" = 1 ] ||
  psql_ "CREATE DATABASE lansarel OWNER lansarel"

listening() { (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; }
if ! listening; then
  dotnet build "$here/SqlServer.csproj" -nologo -v q -o "$here/bin/out" >/dev/null
  nohup dotnet "$here/bin/out/SqlServer.dll" "$port" \
    "Host=127.0.0.1;Port=$pgport;Username=lansarel;Password=LansaRel;Database=lansarel" \
    >"${TMPDIR:-/tmp}/sqlserver-standin.log" 2>&1 &
  for _ in $(seq 60); do listening && break; sleep 0.5; done
  listening || { cat "${TMPDIR:-/tmp}/sqlserver-standin.log"; exit 1; }
fi
echo "SQL Server stand-in on 127.0.0.1,$port"
