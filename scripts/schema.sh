# Loads the schema shipped beside 005 (JaltaLio.DataAccess.Database/sql) into the MariaDB that scripts/mariadb.sh
# started (source this file after it).
# schema_load [PRACTICES SHARED PRACTICE]: creates the three databases anew (default jaltalio_practices,
# jaltalio_sharedtables, jaltalio_demo) and loads practices.sql, sharedtables.sql and practice.sql into them (and the
# value sets of the quality measures, listumlsvaluesets.sql, into the shared tables after sharedtables.sql), and
# membership.sql, sms.sql, hl7.sql, prescribeservice.sql, ramp.sql, myjaltaliomessage.sql, reminder.sql, calendar.sql,
# carecredit.sql, walnut.sql and booker.sql into the databases of those names, and
# practices.sql also into the database practices, the name some of the given SQL uses.
# The practices file holds the practice "demo", so PRACTICE must be PRACTICES with "practices" replaced by "demo":
# that is where a connection string base "...;Database=<prefix>{practice};" finds it.
schema_load() {
    local dir client db file i
    dir="$(cd "$(dirname "${BASH_SOURCE[0]}")/../JaltaLio.DataAccess.Database/sql" && pwd)"
    client=(mariadb --no-defaults -h127.0.0.1 -P"${JALTALIO_DB_PORT:-3307}" -ujaltalio -pjaltalio)
    local names=("${1:-jaltalio_practices}" "${2:-jaltalio_sharedtables}" "${3:-jaltalio_demo}")
    local files=(practices.sql sharedtables.sql practice.sql)
    for i in 0 1 2; do
        db=${names[$i]}; file=${files[$i]}
        "${client[@]}" -e "DROP DATABASE IF EXISTS \`$db\`; CREATE DATABASE \`$db\`;" || return 1
        "${client[@]}" "$db" < "$dir/$file" || return 1
    done
    "${client[@]}" "${names[1]}" < "$dir/listumlsvaluesets.sql" || return 1
    # The service databases keep the fixed names the code gives them; some given SQL names the practices database
    # by its fixed name "practices" as well.
    for db in membership sms hl7 prescribeservice ramp myjaltaliomessage reminder calendar carecredit walnut booker; do
        "${client[@]}" -e "DROP DATABASE IF EXISTS $db; CREATE DATABASE $db;" || return 1
        "${client[@]}" "$db" < "$dir/$db.sql" || return 1
    done
    "${client[@]}" -e "DROP DATABASE IF EXISTS practices; CREATE DATABASE practices;" || return 1
    "${client[@]}" practices < "$dir/practices.sql" || return 1
}
