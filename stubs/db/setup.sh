#!/usr/bin/env bash
# Catalogue database for SqlRequest: installs MariaDB from Debian's packages when missing, starts
# it on loopback with a data dir of its own (as the current user), creates the database and its
# user afresh and loads src/catalogue.sql. Quick when the server already runs.
# Matches CATALOGUE_DB=Server=127.0.0.1;Port=3306;User ID=catalogue;Password=catalogue;Database=catalogue
set -u
cd "$(dirname "$0")/../.."
port=3306
dir="${HOME:-$PWD}/.local/state/catalogue-db"
sock="$dir/mysqld.sock"
export PATH="$PATH:/usr/sbin"

if ! command -v mariadbd >/dev/null; then
    sudo=""
    [ "$(id -u)" -ne 0 ] && sudo=sudo
    echo "Installing MariaDB..."
    $sudo apt-get update -q >/dev/null
    DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y -q --no-install-recommends mariadb-server >/dev/null || exit 1
fi

if ! mariadb-admin --no-defaults --socket="$sock" -u root ping >/dev/null 2>&1; then
    if [ ! -d "$dir/mysql" ]; then
        mkdir -p "$dir"
        mariadb-install-db --no-defaults --datadir="$dir" --user="$(id -un)" \
            --auth-root-authentication-method=normal --skip-test-db >"$dir/install.log" 2>&1 \
            || { cat "$dir/install.log"; exit 1; }
    fi
    setsid mariadbd --no-defaults --datadir="$dir" --socket="$sock" --pid-file="$dir/mysqld.pid" \
        --bind-address=127.0.0.1 --port="$port" --user="$(id -un)" --log-error="$dir/error.log" \
        </dev/null >/dev/null 2>&1 &
    for _ in $(seq 60); do
        mariadb-admin --no-defaults --socket="$sock" -u root ping >/dev/null 2>&1 && break
        sleep 0.5
    done
fi

mariadb --no-defaults --socket="$sock" -u root <<'SQL' || { tail -n 20 "$dir/error.log"; exit 1; }
DROP DATABASE IF EXISTS catalogue;
CREATE DATABASE catalogue CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'catalogue'@'127.0.0.1' IDENTIFIED BY 'catalogue';
CREATE USER IF NOT EXISTS 'catalogue'@'localhost' IDENTIFIED BY 'catalogue';
GRANT ALL ON catalogue.* TO 'catalogue'@'127.0.0.1', 'catalogue'@'localhost';
SQL
mariadb --no-defaults --socket="$sock" -u root catalogue <src/catalogue.sql || exit 1
echo "Catalogue database ready on 127.0.0.1:$port"
