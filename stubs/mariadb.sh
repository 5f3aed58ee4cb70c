#!/usr/bin/env bash
# Stand-in for the SQL Server the DALC code was written for: installs MariaDB when it is missing,
# starts it, recreates the database Workflow and loads src/Workflow.sql into it.
set -e
cd "$(dirname "$0")/.."
if ! command -v mariadbd >/dev/null 2>&1; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q mariadb-server
fi
service mariadb start
mariadb -e "DROP DATABASE IF EXISTS Workflow; CREATE DATABASE Workflow;"
mariadb Workflow < src/Workflow.sql
