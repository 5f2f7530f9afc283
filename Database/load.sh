#!/bin/bash
# Creates the database zenreno from schema.sql, procedures.sql and seed.sql, unless it already
# holds this version of the scripts (FORCE=1 reloads). CRM_HOST and CRM_PORT (default 127.0.0.1
# and 8080) name where the CRM stand-in answers; they go into the seeded CRM server record.
# Runs as a MariaDB admin (root over the unix socket).
set -e
dir=$(cd "$(dirname "$0")" && pwd)
crm_host=${CRM_HOST:-127.0.0.1}
crm_port=${CRM_PORT:-8080}
[[ $crm_host =~ ^[A-Za-z0-9.-]+$ && $crm_port =~ ^[0-9]+$ ]] || { echo "bad CRM_HOST/CRM_PORT" >&2; exit 1; }
stamp="$(cat "$dir/schema.sql" "$dir/procedures.sql" "$dir/seed.sql" | md5sum | cut -c1-32) $crm_host:$crm_port"
have=$(mysql -N -e "SELECT SCHEMA_COMMENT FROM information_schema.SCHEMATA WHERE SCHEMA_NAME = 'zenreno'")
[ "$have" = "$stamp" ] && [ -z "$FORCE" ] && exit 0
mysql -e "DROP DATABASE IF EXISTS zenreno; CREATE DATABASE zenreno CHARACTER SET utf8mb4"
mysql zenreno < "$dir/schema.sql"
mysql zenreno < "$dir/procedures.sql"
{ echo "SET @crm_host = '$crm_host', @crm_port = $crm_port;"; cat "$dir/seed.sql"; } | mysql zenreno
mysql -e "ALTER DATABASE zenreno COMMENT '$stamp'"
echo "Database zenreno loaded."
