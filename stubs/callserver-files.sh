#!/usr/bin/env bash
# Stand-in for a call server's file access: Debian's vsftpd (FTP) and OpenSSH's sftp, listening on the
# stand-in's address only, for the user dba (password pw) whose home holds u/smp_db with data files
# named as the merge expects, plus dba.cdr and em.trf, which the clients must leave alone.
# Usage (as root): bash stubs/callserver-files.sh [ADDRESS]   (default 127.0.0.2)
set -euo pipefail
address=${1:-127.0.0.2}
run=/tmp/dba-callserver

need=()
[ -x /usr/sbin/vsftpd ] || need+=(vsftpd)
[ -x /usr/sbin/sshd ] || need+=(openssh-server)
if [ ${#need[@]} -gt 0 ]; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q "${need[@]}"
fi

id dba >/dev/null 2>&1 || useradd -m -s /bin/bash dba
echo 'dba:pw' | chpasswd
data=/home/dba/u/smp_db
mkdir -p "$data" "$run" /run/sshd /var/run/vsftpd/empty
stamp=$(date +%m%d%H%M)
printf 'restored cdr line 1\nrestored cdr line 2\n' > "$data/${stamp}.cdr"
printf 'restored trf line 1\n' > "$data/${stamp}.trf"
printf 'dba.cdr stays\n' > "$data/dba.cdr"
printf 'em.trf stays\n' > "$data/em.trf"
chown -R dba:dba /home/dba/u

cat > "$run/vsftpd.conf" <<CONF
listen=YES
listen_address=$address
anonymous_enable=NO
local_enable=YES
write_enable=YES
pam_service_name=vsftpd
secure_chroot_dir=/var/run/vsftpd/empty
pasv_enable=YES
pasv_address=$address
background=YES
CONF
pkill -f "vsftpd $run/vsftpd.conf" || true
/usr/sbin/vsftpd "$run/vsftpd.conf"

[ -f "$run/host_ed25519" ] || ssh-keygen -q -t ed25519 -N '' -f "$run/host_ed25519"
cat > "$run/sshd_config" <<CONF
ListenAddress $address
HostKey $run/host_ed25519
PasswordAuthentication yes
KbdInteractiveAuthentication yes
UsePAM yes
PidFile $run/sshd.pid
Subsystem sftp internal-sftp
CONF
[ -f "$run/sshd.pid" ] && kill "$(cat "$run/sshd.pid")" 2>/dev/null || true
/usr/sbin/sshd -f "$run/sshd_config"
echo "call server files at $address: ftp and sftp for dba, $data"
