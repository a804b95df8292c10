#!/bin/bash
# Imprimante de cette machine pour l'aperçu avant impression sous Mono (qui refuse un aperçu sans
# imprimante) : CUPS et son imprimante PDF, des paquets Debian, démarrés s'ils ne tournent pas.
set -e
en_marche() { LC_ALL=C lpstat -r 2>/dev/null | grep -qx "scheduler is running"; }
if ! lpstat -p PDF >/dev/null 2>&1; then
    en_marche || cupsd
    for i in $(seq 50); do en_marche && break; sleep 0.2; done
    lpadmin -p PDF -v cups-pdf:/ -E -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd
    lpadmin -d PDF
fi
