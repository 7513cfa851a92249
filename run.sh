#!/usr/bin/env bash
# ./run.sh test | stubs | service | stop-service | tray | example   (see README.md)
set -euo pipefail
ROOT="$(cd "$(dirname "$0")" && pwd)"
export MONO_IOMAP=all
export PATH="$ROOT/stubs:$PATH"
export NORSALIO_SERVICE_EXE="$ROOT/Norsalio.AlertPorterService/bin/Debug/Norsalio.AlertPorterService.exe"
LOCK="${TMPDIR:-/tmp}/Norsalio_AlertPorter_Service.lock"
# ProgramData folders that an installer makes on Windows (CommonApplicationData is /usr/share under Mono).
mkdir -p /usr/share/Norsalio/AlertPorter/Images /usr/share/Norsalio/RestServer

gui() { if [ -n "${DISPLAY:-}" ]; then "$@"; else xvfb-run -a -s "-screen 0 1280x800x24" "$@"; fi; }

case "${1:-}" in
  test)
    for tool in mono-service xvfb-run xauth xmessage python3 openssl; do
      command -v $tool >/dev/null || missing=1
    done
    ldconfig -p | grep -q libsqlite3.so.0 || missing=1
    if [ -n "${missing:-}" ]; then
      apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete xvfb xauth x11-utils libsqlite3-0 python3 openssl
    fi
    dotnet build "$ROOT/Norsalio.slnx"
    gui dotnet test "$ROOT/tests/Norsalio.Tests/Norsalio.Tests.csproj" ;;
  stubs)
    exec python3 "$ROOT/stubs/gcore_stub.py" --record "${2:-/tmp/gcore_record.jsonl}" ;;
  service)
    if [ -e "$LOCK" ] && ! kill -0 "$(cat "$LOCK")" 2>/dev/null; then rm -f "$LOCK"; fi
    mono-service -l:"$LOCK" -d:"$(dirname "$NORSALIO_SERVICE_EXE")" "$NORSALIO_SERVICE_EXE" ;;
  stop-service)
    kill -TERM "$(cat "$LOCK")" ;;
  tray)
    cd "$ROOT/Norsalio.AlertPorter/bin/Debug" && gui mono Norsalio.AlertPorter.exe ;;
  example)
    cd "$ROOT/Norsalio.RestServer/bin/Debug" && gui mono Norsalio.RestServer.exe ;;
  *) echo "usage: $0 test|stubs|service|stop-service|tray|example"; exit 2 ;;
esac
