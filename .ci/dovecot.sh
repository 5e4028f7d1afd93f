#!/bin/bash
# Starts a local Dovecot IMAP server for tests: 127.0.0.1:10143, plain text (no TLS),
# user test@example.com / secret, maildir under $WLM_DOVECOT_DIR (default /tmp/wlm-dovecot).
# Run as root. A rerun stops the earlier instance and starts again with an empty mailbox.
set -e
D=${WLM_DOVECOT_DIR:-/tmp/wlm-dovecot}
command -v dovecot >/dev/null || { apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y dovecot-imapd; }
if [ -f "$D/run/master.pid" ]; then
  kill "$(cat "$D/run/master.pid")" 2>/dev/null || true
  for i in $(seq 50); do [ -f "$D/run/master.pid" ] || break; sleep 0.1; done
fi
rm -rf "$D"; mkdir -p "$D/run" "$D/state" "$D/mail"
chown mail:mail "$D/mail"
echo 'test@example.com:{PLAIN}secret' > "$D/users"
cat > "$D/dovecot.conf" <<EOF
base_dir = $D/run
state_dir = $D/state
log_path = $D/dovecot.log
protocols = imap
listen = 127.0.0.1
ssl = no
disable_plaintext_auth = no
auth_mechanisms = plain login
first_valid_uid = 1
mail_location = maildir:$D/mail/%u
namespace inbox {
  inbox = yes
  separator = /
}
passdb {
  driver = passwd-file
  args = scheme=PLAIN $D/users
}
userdb {
  driver = static
  args = uid=mail gid=mail home=$D/mail/%u
}
service imap-login {
  inet_listener imap {
    address = 127.0.0.1
    port = 10143
  }
  inet_listener imaps {
    port = 0
  }
}
EOF
dovecot -c "$D/dovecot.conf"
for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/10143) 2>/dev/null && exit 0; sleep 0.1; done
echo "dovecot did not start; see $D/dovecot.log" >&2; exit 1
