#!/usr/bin/env bash
# Stands in for the certificates that the payroll program ships in the Cert folder beside
# ELMStart.exe: a test CA, the distributor certificate and the client .p12, made with openssl
# for the stand-in distributor (stubs/Distributor). The subjects and file names are taken from
# CertificatesHandler.cs, the .p12 password is the string the code passes.
# Usage: make-certs.sh <Cert folder>
set -e
out=${1:?Cert folder}
src="$(cd "$(dirname "$0")/../.." && pwd)/002_ELMStart/src/ELM/CertificatesHandler.cs"
client=$(grep -o 'CompareString = "CN=[^"]*' "$src" | sed 's/.*CN=//')
ca_ou=$(grep -o 'CompareString = "OU=[^"]*' "$src" | sed 's/.*OU=//')
p12=$(grep -o 'Cert\\\\[^"]*\.p12' "$src" | sed 's/.*\\//')
cacrt=$(grep -o 'Cert\\\\[^"]*CA\.crt' "$src" | sed 's/.*\\//')
pwd12=$(grep -o 'swissdecPwdP12 = { "[^"]*' "$src" | sed 's/.*"//')
mkdir -p "$out"
tmp=$(mktemp -d)
openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -keyout "$tmp/ca.key" -out "$out/$cacrt" \
    -subj "/CN=Test CA/OU=$ca_ou/O=Swissdec/C=CH" >/dev/null 2>&1
# Mono hands a key on to its store's certificates with D and the prime parts padded to full length,
# which its TLS library refuses where one of them has a leading zero byte: such a key is made anew.
full_length() { # key
    openssl rsa -in "$1" -traditional -outform DER 2>/dev/null | openssl asn1parse -inform DER |
        awk '/INTEGER/ { n++; sub(/.* l= */, ""); if (n > 3 && $1 < (n == 4 ? 256 : 128)) short = 1 } END { exit short }'
}
sign() { # name subject
    while openssl req -newkey rsa:2048 -nodes -keyout "$tmp/$1.key" -out "$tmp/$1.csr" -subj "$2" >/dev/null 2>&1 && ! full_length "$tmp/$1.key"; do :; done
    openssl x509 -req -in "$tmp/$1.csr" -CA "$out/$cacrt" -CAkey "$tmp/ca.key" -CAcreateserial -CAserial "$tmp/ca.srl" -days 3650 -out "$tmp/$1.crt" >/dev/null 2>&1
}
sign distributor "/CN=Distributor/O=Swissdec/C=CH"
cp "$tmp/distributor.crt" "$out/Distributor.crt"
sign client "/CN=$client/O=Test/C=CH"
openssl pkcs12 -export -in "$tmp/client.crt" -inkey "$tmp/client.key" -out "$out/$p12" -passout "pass:$pwd12" \
    -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1
rm -rf "$tmp"
