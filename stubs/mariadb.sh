#!/usr/bin/env bash
# Stand-in host for the psa database: installs MariaDB from Debian's packages when missing, starts it and creates
# the user psa (password psa) that the tests and the example connect with.
set -e
if [ ! -x /usr/sbin/mariadbd ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi
if ! mariadb-admin ping --silent 2>/dev/null; then
    service mariadb start >/dev/null
fi
mariadb -e "CREATE USER IF NOT EXISTS 'psa'@'localhost' IDENTIFIED BY 'psa'; GRANT ALL ON *.* TO 'psa'@'localhost';"
