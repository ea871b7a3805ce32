#!/usr/bin/env bash
# Starts (start) or stops (stop) the tests' Dovecot as a plain process; see dovecot.conf.
set -e
here=$(cd "$(dirname "$0")" && pwd)
dir=/tmp/pstcw-dovecot
if [ "$1" = stop ]; then
  [ -f $dir/run/master.pid ] && dovecot -c "$here/dovecot.conf" stop || true
  exit 0
fi
"$0" stop
rm -rf $dir && mkdir -p $dir/run $dir/state $dir/mail
cp "$here/dovecot.users" $dir/users
chown -R nobody:nogroup $dir/mail
dovecot -c "$here/dovecot.conf"
for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/10143) 2>/dev/null && exit 0; sleep 0.2; done
cat $dir/dovecot.log; exit 1
