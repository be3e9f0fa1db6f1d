#!/usr/bin/env bash
# Starts the server under Mono: builds the host, brings up a MariaDB for it in $ALROVEL_DATA (default
# ~/.alrovel-server; the first run creates the database and loads 009's schema and seed), loads the procedures,
# brings up the Redis of the cache layer (TLS only, as RedisConnection asks; its certificate made there once for the
# setting's host name, trusted by this user's Mono), makes this machine's certificate for the host's HTTPS port
# (makecert + httpcfg), then runs the host.
# Ports, database and account come from the host's App.config (hostUrl, DBConnection, the first of redisInstances).
set -euo pipefail
root="$(cd "$(dirname "$0")/../.." && pwd)"
data="${ALROVEL_DATA:-$HOME/.alrovel-server}"
dotnet build "$root/stubs/OwinHost/OwinHost.csproj" -nologo -v q >/dev/null
bin="$root/stubs/OwinHost/bin/Debug"
cfg="$bin/OwinHost.exe.config"
url=$(grep -o 'key="hostUrl" value="[^"]*' "$cfg" | sed 's/.*value="//')
conn=$(grep -o 'connectionString="[^"]*' "$cfg" | sed 's/connectionString="//')
get() { echo "$conn" | tr ';' '\n' | sed -n "s/^$1=//p"; }
sock="$data/mariadb.sock"
sql() { mariadb --no-defaults -uroot --socket="$sock" "$@"; }
mkdir -p "$data"
if [ ! -d "$data/db" ]; then
  mariadb-install-db --no-defaults --datadir="$data/db" --user="$(whoami)" --auth-root-authentication-method=normal --skip-test-db >/dev/null
  fresh=1
fi
if ! mariadb-admin --no-defaults -uroot --socket="$sock" ping >/dev/null 2>&1; then
  mariadbd --no-defaults --datadir="$data/db" --socket="$sock" --port="$(get Port)" --bind-address=127.0.0.1 \
    --user="$(whoami)" --skip-log-bin --log-error="$data/mariadb.log" &
  for _ in $(seq 100); do mariadb-admin --no-defaults -uroot --socket="$sock" ping >/dev/null 2>&1 && break; sleep 0.2; done
fi
if [ -n "${fresh:-}" ]; then
  db=$(get Database); user=$(get Uid); pwd=$(get Pwd)
  sql -e "CREATE DATABASE \`$db\`; CREATE USER '$user'@'%' IDENTIFIED BY '$pwd'; GRANT ALL ON \`$db\`.* TO '$user'@'%';"
  sql "$db" < "$root/009_IntelAlrovelServerDA/sql/01_schema.sql"
  sql "$db" < "$root/009_IntelAlrovelServerDA/sql/02_seed.sql"
fi
# The procedures (03_procedures.sql and the files after it, which load again over an existing database).
for f in "$root"/009_IntelAlrovelServerDA/sql/*.sql; do
  case "$(basename "$f")" in 01_*|02_*) ;; *) sql "$(get Database)" < "$f" ;; esac
done
redis=$(grep -o 'key="redisInstances" value="[^",]*' "$cfg" | sed 's/.*value="//')
# A subject of its own: Mono's store names its files by subject hash, and cert-sync drops one whose subject it holds.
if [ ! -f "$data/redis.pem" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=${redis%:*}/O=alrovel-server-$(date +%s%N)" \
    -addext "subjectAltName=DNS:${redis%:*}" -keyout "$data/redis.key" -out "$data/redis.pem" 2>/dev/null
  cert-sync --quiet --user "$data/redis.pem" >/dev/null
fi
rping() { redis-cli --tls --cacert "$data/redis.pem" -h "${redis%:*}" -p "${redis##*:}" ping >/dev/null 2>&1; }
if ! rping; then
  redis-server --port 0 --tls-port "${redis##*:}" --bind 127.0.0.1 ::1 --tls-cert-file "$data/redis.pem" --tls-key-file "$data/redis.key" \
    --tls-ca-cert-file "$data/redis.pem" --tls-auth-clients no --dir "$data" --logfile "$data/redis.log" &
  for _ in $(seq 100); do rping && break; sleep 0.2; done
fi
port=$(echo "$url" | sed -n 's|.*:\([0-9][0-9]*\)/.*|\1|p')
# Only a certificate that OpenSSL reads: makecert's random serial can start with a zero byte, which OpenSSL refuses.
cer="$HOME/.config/.mono/httplistener/$port.cer"
if [[ "$url" == https* ]] && ! openssl x509 -inform der -in "$cer" -noout 2>/dev/null; then
  [ -f "$cer" ] && httpcfg -del -port "$port" >/dev/null
  tmp=$(mktemp -d)
  for _ in $(seq 10); do
    makecert -r -n "CN=$(hostname -f)" -sv "$tmp/key.pvk" "$tmp/cert.cer" >/dev/null &&
      openssl x509 -inform der -in "$tmp/cert.cer" -noout 2>/dev/null && break
  done
  httpcfg -add -port "$port" -pvk "$tmp/key.pvk" -cert "$tmp/cert.cer" >/dev/null
  rm -rf "$tmp"
fi
export MONO_IOMAP=all
exec mono "$bin/OwinHost.exe"
