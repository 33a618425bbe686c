#!/bin/bash
# Starts or stops the web app (003_DalvoNia) on http://127.0.0.1:${PORT:-8090}:
# Debian's mod-mono-server4 serves the app, Apache (apache2 with mod_mono) passes HTTP to it.
# (mono-fastcgi-server4 turns the client's "public_test" header into "Public-Test", which the
# security filter does not find; mod_mono keeps header names as sent.)
#   bash host.sh start   builds the app, starts both, waits until it answers
#   bash host.sh stop    stops both by their process ids
set -e
cd "$(dirname "$0")"
ROOT=$(pwd)
RUN=$ROOT/run
PORT=${PORT:-8090}
MONO_PORT=$((PORT + 1000))

stop() {
    if [ -f "$RUN/apache.pid" ]; then
        kill "$(cat "$RUN/apache.pid")" 2>/dev/null || true
        rm -f "$RUN/apache.pid"
    fi
    if [ -f "$RUN/mono.pid" ]; then
        kill "$(cat "$RUN/mono.pid")" 2>/dev/null || true
        rm -f "$RUN/mono.pid"
    fi
}

start() {
    stop
    dotnet build 003_DalvoNia/DalvoNia.csproj -nologo -v q
    mkdir -p "$RUN" 003_DalvoNia/App_Data
    cat > "$RUN/apache.conf" <<CONF
ServerRoot $RUN
ServerName localhost
PidFile $RUN/apache.pid
DefaultRuntimeDir $RUN
ErrorLog $RUN/apache-error.log
Listen 127.0.0.1:$PORT
LoadModule mpm_prefork_module /usr/lib/apache2/modules/mod_mpm_prefork.so
LoadModule authz_core_module /usr/lib/apache2/modules/mod_authz_core.so
LoadModule mono_module /usr/lib/apache2/modules/mod_mono.so
User www-data
Group www-data
DocumentRoot /tmp
MonoRunXSP False
MonoListenPort default $MONO_PORT
<Location />
    Require all granted
    SetHandler mono
</Location>
CONF
    MONO_IOMAP=all nohup mod-mono-server4 --address 127.0.0.1 --port $MONO_PORT \
        --applications "/:$ROOT/003_DalvoNia" --nonstop > "$RUN/mono.log" 2>&1 &
    echo $! > "$RUN/mono.pid"
    apache2 -f "$RUN/apache.conf" -k start
    for i in $(seq 1 60); do
        if curl -sf "http://127.0.0.1:$PORT/api/Account/GetVer" > /dev/null; then
            echo "listening on http://127.0.0.1:$PORT"
            return 0
        fi
        sleep 1
    done
    echo "the app did not answer; see $RUN/mono.log" >&2
    return 1
}

case "$1" in
    start) start ;;
    stop) stop ;;
    *) echo "usage: bash host.sh start|stop" >&2; exit 2 ;;
esac
