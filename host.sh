#!/bin/bash
# Starts or stops the web app (003_DalvoNia) on http://127.0.0.1:${PORT:-8090}:
# Debian's mono-fastcgi-server4 serves the app, nginx-light passes HTTP to it.
#   bash host.sh start   builds the app, starts both, waits until it answers
#   bash host.sh stop    stops both by their process ids
set -e
cd "$(dirname "$0")"
ROOT=$(pwd)
RUN=$ROOT/run
PORT=${PORT:-8090}
FCGI_PORT=${FCGI_PORT:-9090}

stop() {
    for name in nginx fastcgi; do
        if [ -f "$RUN/$name.pid" ]; then
            kill "$(cat "$RUN/$name.pid")" 2>/dev/null || true
            rm -f "$RUN/$name.pid"
        fi
    done
}

start() {
    stop
    dotnet build 003_DalvoNia/DalvoNia.csproj -nologo -v q
    mkdir -p "$RUN" 003_DalvoNia/App_Data
    cat > "$RUN/nginx.conf" <<CONF
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 64; }
http {
    access_log off;
    client_body_temp_path $RUN/body;
    fastcgi_temp_path $RUN/fastcgi;
    proxy_temp_path $RUN/proxy;
    uwsgi_temp_path $RUN/uwsgi;
    scgi_temp_path $RUN/scgi;
    underscores_in_headers on;
    server {
        listen 127.0.0.1:$PORT;
        root $ROOT/003_DalvoNia;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
CONF
    MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$ROOT/003_DalvoNia" /socket=tcp:127.0.0.1:$FCGI_PORT \
        > "$RUN/fastcgi.log" 2>&1 &
    echo $! > "$RUN/fastcgi.pid"
    nginx -c "$RUN/nginx.conf"
    for i in $(seq 1 60); do
        if curl -sf "http://127.0.0.1:$PORT/api/Account/GetVer" > /dev/null; then
            echo "listening on http://127.0.0.1:$PORT"
            return 0
        fi
        sleep 1
    done
    echo "the app did not answer; see $RUN/fastcgi.log" >&2
    return 1
}

case "$1" in
    start) start ;;
    stop) stop ;;
    *) echo "usage: bash host.sh start|stop" >&2; exit 2 ;;
esac
