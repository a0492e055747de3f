#!/usr/bin/env bash
# Installs MariaDB when it is missing, starts it, and creates the program's database, the tests'
# database and the user that src/appsettings.json connects with.
set -euo pipefail
if ! command -v mariadbd >/dev/null 2>&1; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q mariadb-server
fi
if ! mariadb-admin ping --silent >/dev/null 2>&1; then
    service mariadb start
fi
mariadb <<'SQL'
CREATE DATABASE IF NOT EXISTS welrivex CHARACTER SET utf8mb4;
CREATE DATABASE IF NOT EXISTS welrivex_test CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'welrivex'@'localhost' IDENTIFIED BY 'welrivex';
CREATE USER IF NOT EXISTS 'welrivex'@'127.0.0.1' IDENTIFIED BY 'welrivex';
GRANT ALL ON welrivex.* TO 'welrivex'@'localhost', 'welrivex'@'127.0.0.1';
GRANT ALL ON welrivex_test.* TO 'welrivex'@'localhost', 'welrivex'@'127.0.0.1';
SQL
