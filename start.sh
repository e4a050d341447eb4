#!/usr/bin/env bash
# Starts ElbeVel with its stand-ins on this machine:
#  - builds ElbeVel and the sync-service stand-in when a source is newer than the build;
#  - starts the sync-service stand-in (stubs/SyncService) on 127.0.0.1 with a user and password
#    generated on the first start (kept in $ELBEVEL_START_DIR/credentials) and prints them; its
#    account is kept across starts in $ELBEVEL_START_DIR/account;
#  - installs the feed-platform stand-in where ElbeVel looks for it (/msfeeds.dll, /msfeedssync.exe);
#  - points ElbeVel at the stand-in: NGClientConfig.xml beside ElbeVel.exe (BaseServicesUrl) and the
#    web service Urls in ElbeVel.exe.config;
#  - serves the example feeds (examples/feeds) on 127.0.0.1:$ELBEVEL_EXAMPLE_PORT (default 8765) with
#    python3 and gives a new stand-in account the example subscriptions (examples/subscriptions.opml);
#  - runs ElbeVel.exe under Mono with MONO_IOMAP=all on $DISPLAY (in xvfb-run when there is none),
#    with stubs/bin (browser stand-ins) first on PATH; stops the stand-in when ElbeVel ends.
# Arguments are passed to ElbeVel.exe (e.g. -d for a delayed start).
# Environment: ELBEVEL_START_DIR (default ~/.config/elbevel-start: credentials, service log),
#   ELBEVEL_SERVICE_PORT (default 0: any free port), ELBEVEL_BROWSER_LOG (URLs the browser
#   stand-ins were asked to open, default /tmp/elbevel-browser.log).
set -eu
cd "$(dirname "$0")"
root=$(pwd)
exe=ElbeVel/bin/Debug/net48/ElbeVel.exe
svc=stubs/SyncService/bin/Debug/net48/SyncService.exe

newer() { [ ! -f "$1" ] || [ -n "$(find "${@:2}" -newer "$1" -type f \( -name '*.cs' -o -name '*.csproj' -o -name '*.resx' -o -name '*.config' -o -name '*.ico' -o -name '*.asmx' \) -not -path '*/obj/*' -not -path '*/bin/*' -print -quit)" ]; }
if newer "$exe" GarbeBex.Data GarbeBex.SyncManager GarbeBex.WebFeedAPI ElbeVel stubs; then
	dotnet build ElbeVel/ElbeVel.csproj -nologo -v q
fi
if newer "$svc" stubs/SyncService; then
	dotnet build stubs/SyncService/SyncService.csproj -nologo -v q
fi
bash stubs/win32/build.sh
bash stubs/Microsoft.Feeds.Interop/install.sh

state="${ELBEVEL_START_DIR:-$HOME/.config/elbevel-start}"
mkdir -p "$state"
if [ ! -f "$state/credentials" ]; then
	gen() { tr -dc 'a-z0-9' < /dev/urandom | head -c "$1" || true; }
	printf 'user=user-%s\npassword=%s\n' "$(gen 6)" "$(gen 12)" > "$state/credentials"
	chmod 600 "$state/credentials"
fi
user=$(sed -n 's/^user=//p' "$state/credentials")
password=$(sed -n 's/^password=//p' "$state/credentials")

# The stand-in serves until its standard input closes: it reads from a pipe held open here.
fifo="$state/syncservice.stdin"
rm -f "$fifo"; mkfifo "$fifo"
newaccount=""
[ -f "$state/account" ] || newaccount=1
mono "$svc" --port "${ELBEVEL_SERVICE_PORT:-0}" --user "$user" --password "$password" --data "$state/account" < "$fifo" > "$state/syncservice.log" 2>&1 &
svcpid=$!
exec 3> "$fifo"
stop() {
	exec 3>&- || true
	kill "$svcpid" ${feedpid:-} 2> /dev/null || true
	wait "$svcpid" 2> /dev/null || true
	rm -f "$fifo"
}
trap stop EXIT

url=""
for _ in $(seq 600); do
	url=$(sed -n 's|^SyncService listening on \(http://[^ ]*/\).*$|\1|p' "$state/syncservice.log" | head -n 1)
	[ -n "$url" ] && break
	kill -0 "$svcpid" 2> /dev/null || break
	sleep 0.1
done
if [ -z "$url" ]; then
	echo "The sync-service stand-in did not start; its log:" >&2
	cat "$state/syncservice.log" >&2
	exit 1
fi

feedport="${ELBEVEL_EXAMPLE_PORT:-8765}"
python3 -m http.server "$feedport" --bind 127.0.0.1 --directory examples/feeds > "$state/examplefeeds.log" 2>&1 &
feedpid=$!
opml=$(sed "s/FEEDPORT/$feedport/g" examples/subscriptions.opml)
[ -z "$newaccount" ] || curl -sf -u "$user:$password" -H 'Content-Type: text/xml; charset=utf-8' \
	-H 'SOAPAction: "http://garbebex.com/webservices/MergeSubscriptions"' "${url}Subscription.asmx" --data-binary @- > /dev/null <<EOF
<soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/"><soap:Header><NGAPIToken xmlns="http://garbebex.com/webservices/"><Token>start</Token></NGAPIToken></soap:Header>
<soap:Body><MergeSubscriptions xmlns="http://garbebex.com/webservices/"><locationName/><opml>$opml</opml></MergeSubscriptions></soap:Body></soap:Envelope>
EOF

bindir=$(dirname "$exe")
printf '<?xml version="1.0" encoding="utf-8"?>\n<NGClientConfig>\n  <BaseServicesUrl>%s</BaseServicesUrl>\n</NGClientConfig>\n' "$url" > "$bindir/NGClientConfig.xml"
sed -i -E "s#value=\"[^\"]*/([A-Za-z]+\.asmx)\"#value=\"${url}\1\"#" "$exe.config"

export ELBEVEL_BROWSER_LOG="${ELBEVEL_BROWSER_LOG:-/tmp/elbevel-browser.log}"
echo "Sync-service stand-in: $url (log $state/syncservice.log)"
echo "  user:     $user"
echo "  password: $password"
echo "Browser stand-in log: $ELBEVEL_BROWSER_LOG"

export SIMPLEMAPI_OUTBOX="${SIMPLEMAPI_OUTBOX:-$state/outbox}"
mkdir -p "$SIMPLEMAPI_OUTBOX"
echo "Support mail outbox: $SIMPLEMAPI_OUTBOX"
export PATH="$root/stubs/bin:$PATH"
export MONO_IOMAP=all
xvfb=""
[ -n "${DISPLAY:-}" ] || xvfb="xvfb-run -a"
status=0
$xvfb mono "$exe" "$@" || status=$?
# ElbeVel ends by killing its own process (MainForm_Closing), which is its normal exit.
[ "$status" -eq 137 ] && status=0
exit $status
