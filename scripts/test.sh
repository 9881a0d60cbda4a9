#!/bin/bash
# Builds everything on a clean checkout, starts the site with scripts/start.sh, runs all tests, stops the site.
set -e
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
"$ROOT/scripts/start.sh"
trap '"$ROOT/scripts/stop.sh"' EXIT
dotnet test "$ROOT/tests/tests.csproj" -nologo
