#!/usr/bin/env bash
# Instala PostgreSQL (si falta), lo inicia, crea el rol y la base "mirolix" en localhost y carga el esquema.
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v pg_ctlcluster >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi
service postgresql start
until su postgres -c "pg_isready -q"; do sleep 1; done

sql() { su postgres -c "psql -v ON_ERROR_STOP=1 -tAc \"$1\""; }
[ "$(sql "SELECT 1 FROM pg_roles WHERE rolname = 'mirolix'")" = 1 ] || sql "CREATE ROLE mirolix LOGIN PASSWORD 'mirolix'"
[ "$(sql "SELECT 1 FROM pg_database WHERE datname = 'mirolix'")" = 1 ] || sql "CREATE DATABASE mirolix OWNER mirolix"

PGPASSWORD=mirolix PGOPTIONS="--client-min-messages=warning" psql -q -v ON_ERROR_STOP=1 -h localhost -U mirolix -d mirolix -f src/DataAccess/Schema.sql
