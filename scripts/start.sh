#!/bin/bash
# Builds the site, prepares and starts its PostgreSQL cluster, the stand-ins, fastcgi-mono-server4 and nginx,
# all on 127.0.0.1, and prints the address. scripts/stop.sh stops them all.
set -e
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
RUN="$ROOT/.run"
PG_PORT=${PG_PORT:-55432}; FCGI_PORT=${FCGI_PORT:-9123}; WEB_PORT=${WEB_PORT:-8080}
GATEWAY_PORT=${GATEWAY_PORT:-8091}; LICENCE_PORT=${LICENCE_PORT:-8092}
export MONO_IOMAP=all
MAIL="$ROOT/site/App_Data/mail"
mkdir -p "$RUN" "$MAIL" "$ROOT/site/upload/tasks"
cat >"$ROOT/site/App_Data/smtp.config" <<CONF
<smtp deliveryMethod="SpecifiedPickupDirectory" from="noreply@example.com"><specifiedPickupDirectory pickupDirectoryLocation="$MAIL" /></smtp>
CONF
"$ROOT/scripts/stop.sh" >/dev/null 2>&1 || true

echo "building..."
dotnet build "$ROOT/site/site.csproj" -nologo -v q -clp:ErrorsOnly
dotnet build "$ROOT/stubs/MediswitchGateway/MediswitchGateway.csproj" -nologo -v q -clp:ErrorsOnly -o "$RUN/gateway"

# The browser libraries that the pages' scripts call ($(...).modal, .datepicker): jQuery, Bootstrap's JavaScript
# bootstrap-datepicker and html2canvas (Add Task's picture of the page), from the npm registry into site/lib.
LIB="$ROOT/site/lib"
if [ ! -f "$LIB/html2canvas.min.js" ]; then
    npm install --silent --no-save --no-package-lock --prefix "$RUN/npm" jquery@2.2.4 bootstrap@3.3.6 bootstrap-datepicker@1.10.1 html2canvas@1.4.1
    mkdir -p "$LIB"
    cp "$RUN/npm/node_modules/jquery/dist/jquery.min.js" "$RUN/npm/node_modules/bootstrap/dist/js/bootstrap.min.js" \
       "$RUN/npm/node_modules/bootstrap-datepicker/dist/js/bootstrap-datepicker.min.js" \
       "$RUN/npm/node_modules/html2canvas/dist/html2canvas.min.js" \
       "$RUN/npm/node_modules/bootstrap-datepicker/dist/css/bootstrap-datepicker3.min.css" "$LIB/"
fi

# PostgreSQL: the project's own cluster, run as the postgres user (root can't run it).
PG_BIN=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)
PGDATA="$RUN/pg"; PGSOCK="$RUN/pgsock"
mkdir -p "$PGSOCK"; chown postgres "$RUN" "$PGSOCK"; chmod 755 "$RUN"
if [ ! -f "$PGDATA/PG_VERSION" ]; then
    mkdir -p "$PGDATA"; chown postgres "$PGDATA"
    su postgres -c "$PG_BIN/initdb -D '$PGDATA' -A trust -U postgres" >/dev/null
fi
su postgres -c "$PG_BIN/pg_ctl -D '$PGDATA' -l '$RUN/pg.log' -o \"-k '$PGSOCK' -h 127.0.0.1 -p $PG_PORT\" -w start" >/dev/null
PSQL="psql -h 127.0.0.1 -p $PG_PORT -U postgres -v ON_ERROR_STOP=1 -q"
if ! $PSQL -tAc "select 1 from pg_database where datname='pal'" | grep -q 1; then
    "$ROOT/scripts/load_db.sh" pal
fi

# Stand-ins: the MediSwitch gateway and the licence server.
(cd "$RUN"; nohup mono "$RUN/gateway/MediswitchGateway.exe" "$GATEWAY_PORT" >"$RUN/gateway.log" 2>&1 & echo $! >"$RUN/gateway.pid")
(nohup python3 "$ROOT/stubs/licence_server.py" "$LICENCE_PORT" >"$RUN/licence.log" 2>&1 & echo $! >"$RUN/licence.pid")

# The site: fastcgi-mono-server4 behind nginx.
(cd "$ROOT/site"; nohup fastcgi-mono-server4 /applications=/:"$ROOT/site" /socket=tcp:127.0.0.1:$FCGI_PORT \
    /logfile="$RUN/fastcgi.log" /loglevels=Standard >"$RUN/fastcgi.out" 2>&1 & echo $! >"$RUN/fastcgi.pid")
cat >"$RUN/nginx.conf" <<CONF
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx.error.log;
events { worker_connections 64; }
http {
    access_log $RUN/nginx.access.log;
    client_body_temp_path $RUN/nginx-body; fastcgi_temp_path $RUN/nginx-fastcgi;
    proxy_temp_path $RUN/nginx-proxy; uwsgi_temp_path $RUN/nginx-uwsgi; scgi_temp_path $RUN/nginx-scgi;
    client_max_body_size 20m;
    server {
        listen 127.0.0.1:$WEB_PORT;
        root $ROOT/site;
        location / {
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
nginx -c "$RUN/nginx.conf"

# Wait for the first page: the first request compiles the markup.
for i in $(seq 1 120); do
    code=$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$WEB_PORT/home" || true)
    [ "$code" != "000" ] && [ "$code" != "502" ] && break
    sleep 1
done
echo "site running at http://127.0.0.1:$WEB_PORT/home (stop with scripts/stop.sh)"
