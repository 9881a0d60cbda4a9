#!/bin/bash
# Creates the database named $1 on the project's cluster from db/: the schema (tables, views, functions), the seed rows.
set -e
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
PSQL="psql -h 127.0.0.1 -p ${PG_PORT:-55432} -U postgres -v ON_ERROR_STOP=1 -q"
$PSQL -c "drop database if exists $1" -c "create database $1"
$PSQL -d "$1" -f "$ROOT/db/schema.sql" -f "$ROOT/db/seed.sql"
