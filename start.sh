#!/bin/sh
# Installs what the site needs, loads db/ into PostgreSQL, builds, and serves web/ through
# mod-mono-server4 and Apache at http://127.0.0.1:8080/. "./start.sh test" then runs the tests.
set -e
cd "$(dirname "$0")"
PKGS="curl mono-devel apache2 libapache2-mod-mono mono-apache-server4 postgresql"
dpkg -s $PKGS >/dev/null 2>&1 || { apt-get update -q; DEBIAN_FRONTEND=noninteractive apt-get install -y -q $PKGS; }
cfg() { sed -n "s/.*key=\"$1\" value=\"\([^\"]*\)\".*/\1/p" web/Web.config; }
pg() { (cd / && su postgres -c "psql -tAc \"$1\""); }
DB=$(cfg DbName) USR=$(cfg DbUser) PW=$(cfg DbPassword)
service postgresql start
until pg_isready -q; do sleep 1; done
pg "SELECT 1 FROM pg_roles WHERE rolname='$USR'" | grep -q 1 || pg "CREATE ROLE $USR LOGIN PASSWORD '$PW'"
pg "SELECT 1 FROM pg_database WHERE datname='$DB'" | grep -q 1 || pg "CREATE DATABASE $DB OWNER $USR"
PGPASSWORD=$PW PGOPTIONS="-c client_min_messages=warning" psql -q -h "$(cfg DbServer)" -U "$USR" -d "$DB" \
  -v ON_ERROR_STOP=1 -f db/schema.sql -f db/seed.sql
for p in stubs/LLDocument/LLDocument.csproj extensions/XlsDocument/XlsDocument.csproj; do dotnet build -nologo -v q "$p"; done
mkdir -p web/Temp
apache2 -f "$PWD/apache.conf" -k stop >/dev/null 2>&1 || true
pkill -f mod-mono-server4.exe && sleep 2 || true
MONO_IOMAP=all nohup mod-mono-server4 --applications "/:$PWD/web" --address 127.0.0.1 --port 9000 --nonstop \
  >/tmp/ixlelin-mono.log 2>&1 &
sleep 2
apache2 -f "$PWD/apache.conf" -k start
URL=http://127.0.0.1:8080/UPl/UID22010A.ashx?ZZLiveBlock=
until curl -sf -o /dev/null "${URL}LB-ADMIN"; do sleep 2; done
if [ "$1" = test ]; then
  dotnet test tests/Ixlelin.Tests.csproj
else
  echo "${URL}LB-ADMIN   (user with the ACCESS right)"
  echo "${URL}LB-GUEST   (user without the ACCESS right)"
  echo "${URL}LB-REMOTE  (opened from another address)"
fi
