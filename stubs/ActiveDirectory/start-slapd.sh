#!/bin/sh
# Stands in for an Active Directory domain controller: starts a private slapd (Debian's OpenLDAP) on 127.0.0.1
# from ad.schema + directory.ldif in a temp dir. Usage: start-slapd.sh [port] [lifetime-seconds]
# Prints "<port> <pid>" and leaves the server running; it stops by itself after the lifetime (default 1800 s).
# Package: slapd, ldap-utils (DEBIAN_FRONTEND=noninteractive apt-get install -y slapd ldap-utils).
set -e
HERE=$(cd "$(dirname "$0")" && pwd)
PORT=${1:-3890}
LIFETIME=${2:-1800}
SLAPD=$(command -v slapd || echo /usr/sbin/slapd)
DIR=$(mktemp -d /tmp/evtalor-slapd.XXXXXX)
mkdir -p "$DIR/db"
cat > "$DIR/slapd.conf" <<CONF
include /etc/ldap/schema/core.schema
include /etc/ldap/schema/cosine.schema
include /etc/ldap/schema/inetorgperson.schema
include $HERE/ad.schema
pidfile $DIR/slapd.pid
modulepath /usr/lib/ldap
moduleload back_mdb
moduleload memberof
moduleload rwm
rootDSE $HERE/rootdse.ldif
sizelimit unlimited
allow update_anon
database mdb
suffix "DC=evtalor,DC=test"
rootdn "CN=admin,DC=evtalor,DC=test"
rootpw secret
directory $DIR/db
maxsize 67108864
access to * by * write
overlay memberof
memberof-group-oc group
memberof-member-ad member
memberof-memberof-ad memberOf
overlay rwm
rwm-map attribute distinguishedName entryDN
rwm-map attribute name adName
CONF
timeout "$LIFETIME" "$SLAPD" -d 0 -f "$DIR/slapd.conf" -h "ldap://127.0.0.1:$PORT/" > "$DIR/slapd.log" 2>&1 &
PID=$!
# The temp dir goes when the server stops.
( while kill -0 $PID 2>/dev/null; do sleep 5; done; rm -rf "$DIR" ) > /dev/null 2>&1 &
i=0
while ! ldapsearch -x -H "ldap://127.0.0.1:$PORT" -s base -b "" "(objectClass=*)" >/dev/null 2>&1; do
  i=$((i+1)); if [ $i -gt 50 ]; then cat "$DIR/slapd.log" >&2; kill $PID 2>/dev/null; exit 1; fi
  sleep 0.2
done
# Loaded through the server (not slapadd) so the memberof overlay fills memberOf.
# This machine's computer account, as joining the domain makes it (ADComputer.GetCurrentComputer looks it up by name).
HOST=$(hostname -s)
{ cat "$HERE/directory.ldif"; cat <<LDIF

dn: CN=$HOST,OU=Servers,DC=evtalor,DC=test
objectClass: top
objectClass: person
objectClass: organizationalPerson
objectClass: user
objectClass: computer
objectClass: adObject
objectGUID:: Pg0fawAAAECAAAAAAAAACg==
whenCreated: 20240102030405Z
cn: $HOST
sn: $HOST
sAMAccountName: $HOST\$
dNSHostName: $(echo "$HOST" | tr A-Z a-z).evtalor.test
operatingSystem: $(uname -s)
objectCategory: computer
userAccountControl: 4096
primaryGroupID: 515
objectSid:: AQUAAAAAAAUVAAAAVwQAAK4IAAAFDQAAVAQAAA==
adName: $HOST
LDIF
} | ldapadd -x -H "ldap://127.0.0.1:$PORT" -D "CN=admin,DC=evtalor,DC=test" -w secret > "$DIR/ldapadd.log" 2>&1 || { cat "$DIR/ldapadd.log" >&2; kill $PID; exit 1; }
echo "$PORT $PID"
