# Starts and stops a private MariaDB for the tests and the example (source this file).
# mariadb_start: a server under a temporary folder on 127.0.0.1:${JALTALIO_DB_PORT:-3307} with the user jaltalio/jaltalio,
# and exports JALTALIO_DB, the connection string without a database. mariadb_stop ends it by its pid.
# derived_merge=off: the given SQL relies on a sorted subquery keeping its order (the quality measures number each
# patient's visits over one), as MySQL's materialized derived tables keep it.
mariadb_start() {
    local port=${JALTALIO_DB_PORT:-3307}
    MARIADB_DIR=$(mktemp -d /tmp/jaltalio-db.XXXXXX)
    mariadb-install-db --no-defaults --user=root --datadir="$MARIADB_DIR/data" --auth-root-authentication-method=normal >"$MARIADB_DIR/install.log" 2>&1
    mariadbd --no-defaults --user=root --datadir="$MARIADB_DIR/data" --socket="$MARIADB_DIR/sock" --port="$port" \
        --bind-address=127.0.0.1 --pid-file="$MARIADB_DIR/pid" --log-error="$MARIADB_DIR/error.log" \
        --lower-case-table-names=1 --sql-mode=NO_ENGINE_SUBSTITUTION --optimizer-switch=derived_merge=off &
    MARIADB_PID=$!
    for i in $(seq 1 60); do
        mariadb --no-defaults -uroot --socket="$MARIADB_DIR/sock" -e "SELECT 1" >/dev/null 2>&1 && break
        sleep 0.5
    done
    mariadb --no-defaults -uroot --socket="$MARIADB_DIR/sock" -e "CREATE USER IF NOT EXISTS 'jaltalio'@'%' IDENTIFIED BY 'jaltalio'; GRANT ALL ON *.* TO 'jaltalio'@'%' WITH GRANT OPTION; CREATE USER IF NOT EXISTS 'jaltalio'@'localhost' IDENTIFIED BY 'jaltalio'; GRANT ALL ON *.* TO 'jaltalio'@'localhost' WITH GRANT OPTION;"
    export JALTALIO_DB="Server=127.0.0.1;Port=$port;Uid=jaltalio;Pwd=jaltalio;"
    export MARIADB_DIR MARIADB_PID
}

mariadb_stop() {
    if [ -n "${MARIADB_PID:-}" ]; then
        kill "$MARIADB_PID" 2>/dev/null || true
        wait "$MARIADB_PID" 2>/dev/null || true
        rm -rf "$MARIADB_DIR"
    fi
}
