#!/bin/bash
# Builds the solution and starts what the portal needs on 127.0.0.1: MariaDB with the database,
# fastcgi-mono-server4 serving ZenreNo.Site/src, behind nginx on port ${PORT:-8080}.
set -e
root=$(cd "$(dirname "$0")" && pwd)
port=${PORT:-8080}
run=${RUN_DIR:-/tmp/zenreno-run}
mkdir -p "$run"
export MONO_IOMAP=all
dotnet build "$root/ZenreNo.sln" -nologo -v q
# MariaDB, with the portal's database zenreno (Database/load.sh reloads it when its scripts changed).
mysqladmin ping >/dev/null 2>&1 || /etc/init.d/mariadb start >/dev/null
CRM_PORT=$port "$root/Database/load.sh"
# The SQL Server stand-in (stubs/SqlServer) on 127.0.0.1:1433, handing each call on to MariaDB.
# stop(pid file): ends an earlier copy and waits until it has let go of its port
stop() { local p; p=$(cat "$1" 2>/dev/null) || return 0; kill "$p" 2>/dev/null || return 0; for i in $(seq 1 50); do kill -0 "$p" 2>/dev/null || return 0; sleep 0.2; done; }
stop "$run/sqlserver.pid"
nohup mono "$root/stubs/SqlServer/bin/Debug/net48/SqlServerStandIn.exe" 1433 > "$run/sqlserver.log" 2>&1 &
echo $! > "$run/sqlserver.pid"
for i in $(seq 1 30); do (echo > /dev/tcp/127.0.0.1/1433) 2>/dev/null && break; sleep 0.5; done
stop "$run/fastcgi.pid"
stop "$run/nginx.pid"
# The CRM 4 stand-in (stubs/CrmServer) is a second application under /mscrmservices/, the path the wrapper builds.
nohup fastcgi-mono-server4 /applications=/:"$root/ZenreNo.Site/src",/mscrmservices/:"$root/stubs/CrmServer" /socket=tcp:127.0.0.1:9000 \
  /logfile="$run/fastcgi.log" > "$run/fastcgi.out" 2>&1 &
echo $! > "$run/fastcgi.pid"
sed -e "s|@PORT@|$port|g" -e "s|@RUN@|$run|g" "$root/nginx.conf" > "$run/nginx.conf"
nginx -c "$run/nginx.conf"
for i in $(seq 1 60); do curl -sf -o /dev/null "http://127.0.0.1:$port/" && break; sleep 1; done
echo "The portal is at http://127.0.0.1:$port/"
