#!/usr/bin/env bash
# Stand-in for the housing (a Raspberry Pi reached over SSH as user pi): this machine's own
# OpenSSH server on 127.0.0.1:22 with user pi, password raspberry and passwordless sudo.
# Run as root; safe to run twice.
set -euo pipefail
missing=""
for package in openssh-server sudo python3; do
	dpkg -s "$package" >/dev/null 2>&1 || missing="$missing $package"
done
if [ -n "$missing" ]; then
	apt-get update
	DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi
id pi >/dev/null 2>&1 || useradd -m -s /bin/bash pi
echo pi:raspberry | chpasswd
echo 'pi ALL=(ALL) NOPASSWD: ALL' >/etc/sudoers.d/010_pi-nopasswd
chmod 440 /etc/sudoers.d/010_pi-nopasswd
ssh-keygen -A
mkdir -p /run/sshd
if ! (exec 3<>/dev/tcp/127.0.0.1/22) 2>/dev/null; then
	/usr/sbin/sshd -o ListenAddress=127.0.0.1 -o Port=22 -o PasswordAuthentication=yes
fi
