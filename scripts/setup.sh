#!/usr/bin/env bash
# Installs what a fresh Debian machine lacks (Mono, PostgreSQL, Azurite) and starts PostgreSQL and
# Azurite on 127.0.0.1 when they are not running. Running it twice is harmless.
set -euo pipefail
cd "$(dirname "$0")/.."

missing=()
command -v mono >/dev/null || missing+=(mono-complete)
command -v pg_ctlcluster >/dev/null || missing+=(postgresql)
if [ ${#missing[@]} -gt 0 ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}" >/dev/null
fi

[ -x node_modules/.bin/azurite ] || npm ci --no-audit --no-fund --loglevel=error

# PostgreSQL: the distribution's cluster, with the database and role the connection string names.
cluster=$(pg_lsclusters --no-header | awk 'NR==1 {print $1" "$2}')
if [ -z "$cluster" ]; then
    pg_createcluster "$(ls /usr/lib/postgresql | sort -n | tail -1)" main >/dev/null
    cluster=$(pg_lsclusters --no-header | awk 'NR==1 {print $1" "$2}')
fi
pg_lsclusters --no-header | awk 'NR==1 {print $4}' | grep -q online || pg_ctlcluster $cluster start
until pg_isready -q -h 127.0.0.1; do sleep 1; done
psql_admin() { su postgres -c "psql -v ON_ERROR_STOP=1 -qAt $*"; }
psql_admin "-c \"SELECT 1 FROM pg_roles WHERE rolname = 'melvanex'\"" | grep -q 1 \
    || psql_admin "-c \"CREATE ROLE melvanex LOGIN PASSWORD 'melvanex'\""
psql_admin "-c \"SELECT 1 FROM pg_database WHERE datname = 'melvanex'\"" | grep -q 1 \
    || psql_admin "-c \"CREATE DATABASE melvanex OWNER melvanex\""
for sql in Melvanex.DataAccess/Database/schema.sql Melvanex.DataAccess/Database/seed.sql; do
    if [ -f "$sql" ]; then
        PGOPTIONS="-c client_min_messages=warning" PGPASSWORD=melvanex psql -v ON_ERROR_STOP=1 -q -h 127.0.0.1 -U melvanex -d melvanex -f "$sql"
    fi
done

# Azurite: blobs and queues for UseDevelopmentStorage=true.
if ! (exec 3<>/dev/tcp/127.0.0.1/10001) 2>/dev/null; then
    mkdir -p /tmp/melvanex-azurite
    nohup node_modules/.bin/azurite --silent --skipApiVersionCheck --loose \
        --blobHost 127.0.0.1 --queueHost 127.0.0.1 --tableHost 127.0.0.1 \
        --location /tmp/melvanex-azurite > /tmp/melvanex-azurite.log 2>&1 &
    until (exec 3<>/dev/tcp/127.0.0.1/10001) 2>/dev/null; do sleep 1; done
fi
# The pickup folder the WebJob's App.config mails to.
mkdir -p /tmp/melvanex-mail
echo "setup: PostgreSQL and Azurite are running on 127.0.0.1"
