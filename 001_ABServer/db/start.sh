#!/usr/bin/env bash
# Starts MariaDB (127.0.0.1:3306) and Redis (127.0.0.1:6379) for the server and loads the schema files beside this
# script: enterprise.sql, support.sql, absupport.sql into their databases, company.sql into the company databases
# that company creation names (ab038; ab_partner for partners), which every company shares by its ids, and
# demo, the company database the sync and table-list operations name, and bdump006, the sample grocery store that
# CreateGroceryStore copies (the company schema with bdump006.sample.sql).
# Idempotent: a server already answering is left as it is; the databases are loaded afresh.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
data=${AB_DB_DIR:-/tmp/abserver-db}
mkdir -p "$data"
if ! redis-cli -h 127.0.0.1 -p 6379 ping >/dev/null 2>&1; then
  redis-server --bind 127.0.0.1 --port 6379 --daemonize yes --save '' --appendonly no --dir "$data" >/dev/null
fi
if ! mariadb-admin --protocol=tcp -h 127.0.0.1 -P 3306 -uroot status >/dev/null 2>&1; then
  # A server the package may have started (its root logs in by socket only) gives way to this one.
  timeout 30 mariadb-admin -uroot shutdown >/dev/null 2>&1 || timeout 30 service mariadb stop >/dev/null 2>&1 || true
  if [ ! -d "$data/mysql/mysql" ]; then
    mariadb-install-db --user="$(id -un)" --datadir="$data/mysql" --auth-root-authentication-method=normal >/dev/null
  fi
  (mariadbd --user="$(id -un)" --datadir="$data/mysql" --bind-address=127.0.0.1 --port=3306 \
     --socket="$data/mysqld.sock" --pid-file="$data/mysqld.pid" --skip-name-resolve \
     --lower-case-table-names=1 --sql-mode=NO_ENGINE_SUBSTITUTION --max-allowed-packet=256M \
     --log-error="$data/mysqld.err" >/dev/null 2>&1 &)
  for _ in $(seq 60); do
    mariadb-admin --protocol=tcp -h 127.0.0.1 -P 3306 -uroot status >/dev/null 2>&1 && break; sleep 1
  done
fi
sql() { mariadb --protocol=tcp -h 127.0.0.1 -P 3306 -uroot "$@"; }
sql -e "CREATE USER IF NOT EXISTS 'abserver'@'127.0.0.1' IDENTIFIED BY 'abserver';
        CREATE USER IF NOT EXISTS 'abserver'@'localhost' IDENTIFIED BY 'abserver';
        GRANT ALL PRIVILEGES ON *.* TO 'abserver'@'127.0.0.1' WITH GRANT OPTION;
        GRANT ALL PRIVILEGES ON *.* TO 'abserver'@'localhost' WITH GRANT OPTION;
        CREATE USER IF NOT EXISTS 'abuser'@'127.0.0.1' IDENTIFIED BY '<DB_PASSWORD>';
        GRANT ALL PRIVILEGES ON *.* TO 'abuser'@'127.0.0.1';
        CREATE USER IF NOT EXISTS '<db_user>'@'127.0.0.1' IDENTIFIED BY '<db_password>';
        GRANT ALL PRIVILEGES ON *.* TO '<db_user>'@'127.0.0.1';
        SET GLOBAL log_bin_trust_function_creators = 1;"
# A database's schema is <file>.sql followed by <file>.<area>.sql, in name order.
for name in enterprise support absupport ab038 ab_partner demo bdump006; do
  file=$name; case $name in ab038|ab_partner|demo|bdump006) file=company;; esac
  if [ -f "$here/$file.sql" ]; then
    sql -e "DROP DATABASE IF EXISTS \`$name\`; CREATE DATABASE \`$name\` CHARACTER SET utf8mb4;"
    cat "$here/$file.sql" $(ls "$here/$file".*.sql 2>/dev/null | sort) $(ls "$here/$name".sample.sql 2>/dev/null) | sql "$name"
  fi
done
echo "MariaDB on 127.0.0.1:3306, Redis on 127.0.0.1:6379"
