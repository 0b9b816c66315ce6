#!/usr/bin/env bash
# Starts MariaDB and makes what the reader's default settings reach: the database superticker
# (and superticker_test for the tests) with src/schema.sql, and the user Updater. Run as root.
set -e
cd "$(dirname "$0")"
service mariadb start >/dev/null
for db in superticker superticker_test; do
  mysql -e "CREATE DATABASE IF NOT EXISTS $db CHARACTER SET utf8mb4"
  mysql "$db" < src/schema.sql
done
mysql -e "CREATE USER IF NOT EXISTS 'Updater'@'localhost' IDENTIFIED BY '<db-password>';
  GRANT ALL ON superticker.* TO 'Updater'@'localhost'; GRANT ALL ON superticker_test.* TO 'Updater'@'localhost'"
