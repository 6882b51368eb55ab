#!/usr/bin/env bash
# Builds the site (incrementally) and serves it on http://127.0.0.1:8080/ through nginx and
# fastcgi-mono-server4; stops both when it ends.
set -eu
cd "$(dirname "$0")"
web=$PWD/src/LORVAFEN/Web
dotnet build -nologo -v q "$web/LORVAFEN.Web.csproj"
mkdir -p .run
fastcgi-mono-server4 /applications=/:"$web" /socket=tcp:127.0.0.1:9000 > .run/mono.log 2>&1 &
mono=$!
trap 'kill $mono $(cat .run/nginx.pid 2>/dev/null) 2>/dev/null || true' EXIT
trap 'exit 0' INT TERM
nginx -p "$PWD" -c "$PWD/host/nginx.conf" -g "pid .run/nginx.pid; error_log .run/nginx.log; daemon off;" &
echo "Serving http://127.0.0.1:8080/ (Ctrl+C stops it)"
wait
