#!/bin/bash
# Part of the stand-in for Team Foundation Server 2005 (its client assemblies and the server
# behind them), kept in stubs/: posts an event to a subscriber as TFS's notification service does.
#
# usage: post-event.sh <notification-url> <event-xml-file>
#
# Sends a SOAP 1.1 Notify(eventXml, tfsIdentityXml) request whose eventXml is the file's XML
# (its leading <?xml ...?> declaration removed) escaped as text; tfsIdentityXml is empty.
# Exits non-zero when curl fails or the HTTP status is not 2xx.
set -u

if [ $# -ne 2 ]; then
    echo "usage: $0 <notification-url> <event-xml-file>" >&2
    exit 2
fi
url=$1
event_file=$2
if [ ! -r "$event_file" ]; then
    echo "$0: cannot read $event_file" >&2
    exit 2
fi

body=$(mktemp) || exit 1
response=$(mktemp) || exit 1
trap 'rm -f "$body" "$response"' EXIT

# The event as text: drop a byte order mark and the XML declaration at the start of the first
# line (and that line when nothing is left of it), then escape &, < and >.
escaped=$(sed -e '1s/^\xEF\xBB\xBF//' \
              -e '1s/^[[:space:]]*<?xml[[:space:]][^>]*?>//' \
              -e '1{/^[[:space:]]*$/d}' \
              -e 's/&/\&amp;/g' -e 's/</\&lt;/g' -e 's/>/\&gt;/g' "$event_file") || exit 1

{
    printf '%s' '<?xml version="1.0" encoding="utf-8"?>'
    printf '%s' '<soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/"><soap:Body>'
    printf '%s' '<Notify xmlns="http://schemas.microsoft.com/TeamFoundation/2005/06/Services/Notification/03">'
    printf '<eventXml>%s</eventXml>' "$escaped"
    printf '%s' '<tfsIdentityXml></tfsIdentityXml>'
    printf '%s' '</Notify></soap:Body></soap:Envelope>'
} > "$body"

status=$(curl -sS -o "$response" -w '%{http_code}' \
    -H 'Content-Type: text/xml; charset=utf-8' \
    -H 'SOAPAction: "http://schemas.microsoft.com/TeamFoundation/2005/06/Services/Notification/03/Notify"' \
    --data-binary @"$body" "$url")
rc=$?
if [ $rc -ne 0 ]; then
    echo "$0: posting to $url failed (curl exit code $rc)" >&2
    exit $rc
fi
case "$status" in
    2??)
        exit 0
        ;;
    *)
        echo "$0: $url answered HTTP $status" >&2
        cat "$response" >&2
        echo >&2
        exit 1
        ;;
esac
