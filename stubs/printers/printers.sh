#!/usr/bin/env bash
# Printer stand-ins (not real devices): one snmpd per printer on its own loopback address, port 161.
# colour.conf answers on 127.0.0.2, mono.conf on 127.0.0.3, label.conf on 127.0.0.5; 127.0.0.4 has no agent.
# Usage: printers.sh start|stop   (as root, for port 161)
set -e
here=$(cd "$(dirname "$0")" && pwd)
run=${TMPDIR:-/tmp}

stop()
{
    for name in colour mono label; do
        if [ -f "$run/printer-$name.pid" ]; then
            kill "$(cat "$run/printer-$name.pid")" 2>/dev/null || true
            rm -f "$run/printer-$name.pid"
        fi
    done
}

case "$1" in
    start)
        stop
        for printer in colour:127.0.0.2 mono:127.0.0.3 label:127.0.0.5; do
            name=${printer%%:*}
            MIBS= snmpd -Ln -C -c "$here/$name.conf" -p "$run/printer-$name.pid" "udp:${printer#*:}:161"
        done
        ;;
    stop)
        stop
        ;;
    *)
        echo "usage: $0 start|stop" >&2
        exit 1
        ;;
esac
