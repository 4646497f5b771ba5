#!/usr/bin/env bash
# The project's own MariaDB: a private server on 127.0.0.1, port 3407, with its data in .db/ of
# this checkout, and the database "bancos" loaded from src/schema.sql.
#   bash scripts/db.sh start   installs mariadb-server when mariadbd is missing, starts the server
#                              (when it is not running yet), creates the database and its user and
#                              loads the schema
#   bash scripts/db.sh stop    stops the server
# The default of the connection setting BANCOS_CONEXION points at this server.
set -euo pipefail
top=$(cd "$(dirname "$0")/.." && pwd)
dir=$top/.db
sock=$dir/mariadb.sock
port=3407
client=(mariadb --no-defaults -uroot --socket="$sock")
export PATH=$PATH:/usr/sbin
listo() { "${client[@]}" -e 'SELECT 1' >/dev/null 2>&1; }

case "${1:-}" in
  start)
    if ! command -v mariadbd >/dev/null 2>&1; then
      apt-get update
      DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
    fi
    if ! listo; then
      if [ ! -d "$dir/data/mysql" ]; then
        mkdir -p "$dir"
        mariadb-install-db --no-defaults --datadir="$dir/data" --user="$(id -un)" \
          --auth-root-authentication-method=normal >"$dir/install.log" 2>&1 \
          || { cat "$dir/install.log"; exit 1; }
      fi
      setsid mariadbd --no-defaults --datadir="$dir/data" --socket="$sock" --port="$port" \
        --bind-address=127.0.0.1 --skip-name-resolve --pid-file="$dir/mariadb.pid" \
        --log-error="$dir/mariadb.err" --user="$(id -un)" </dev/null >/dev/null 2>&1 &
      for _ in $(seq 60); do
        listo && break
        sleep 1
      done
      listo || { cat "$dir/mariadb.err"; exit 1; }
    fi
    "${client[@]}" -e "CREATE DATABASE IF NOT EXISTS bancos;
      CREATE USER IF NOT EXISTS 'bancos'@'127.0.0.1' IDENTIFIED BY 'bancos';
      GRANT ALL ON bancos.* TO 'bancos'@'127.0.0.1';"
    "${client[@]}" bancos < "$top/src/schema.sql"
    echo "MariaDB listening on 127.0.0.1:$port, database bancos loaded"
    ;;
  stop)
    mariadb-admin --no-defaults -uroot --socket="$sock" shutdown 2>/dev/null || true
    ;;
  *)
    echo "usage: bash scripts/db.sh start|stop" >&2
    exit 2
    ;;
esac
