#!/usr/bin/env bash
# Serves the site on http://127.0.0.1:PORT/ (the first argument, or $PORT, or 8080) through
# fastcgi-mono-server4 behind nginx, in the foreground; Ctrl+C or a signal ends both.
set -euo pipefail
SITE=$(cd "$(dirname "$0")" && pwd)
PORT=${1:-${PORT:-8080}}
FASTCGI_PORT=${FASTCGI_PORT:-$((PORT + 1))}
RUN=$(mktemp -d)
cd "$SITE"
export MONO_IOMAP=all

sed -e "s|@RUN@|$RUN|g" -e "s|@SITE@|$SITE|g" -e "s|@PORT@|$PORT|g" \
    -e "s|@FASTCGI_PORT@|$FASTCGI_PORT|g" nginx.conf > "$RUN/nginx.conf"

fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:"$FASTCGI_PORT" &
FASTCGI_PID=$!
nginx -c "$RUN/nginx.conf" &
NGINX_PID=$!
trap 'kill $FASTCGI_PID $NGINX_PID 2>/dev/null; wait; rm -rf "$RUN"' EXIT
trap 'exit 0' INT TERM
echo "Serving $SITE on http://127.0.0.1:$PORT/Contents.aspx"
wait
