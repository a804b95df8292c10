#!/bin/bash
# Démarre IDV Rapide 2026 ici : construit le programme, dispose le dossier de travail pour ses chemins
# Windows, démarre l'imprimante PDF, le remplaçant SQL Server et, sans écran, Xvfb, puis lance le
# programme sous Mono.
#   IDV_DOSSIER : dossier de travail (./travail par défaut) ; IDV_PORT : port du remplaçant (14330).
set -e
racine=$(cd "$(dirname "$0")" && pwd)
dossier=${IDV_DOSSIER:-$racine/travail}
port=${IDV_PORT:-14330}

dotnet build "$racine/src/idvrapide2026.csproj" -v q -nologo >/dev/null
dotnet build "$racine/stubs/SqlServer/SqlServer.csproj" -v q -nologo >/dev/null

# c:\IDVRAPIDE2026\ est un dossier du dossier de travail, C:\IDVRAPIDE2026\idvrapide.ini un fichier :
# le programme écrit l'un et lit l'autre, qui sous Windows ne font qu'un.
ini=$(printf '[SQL]\r\nDataSource=localhost,%s\r\nInitialCatalog=MABASE\r\nUserID=sa' "$port")
mkdir -p "$dossier/c:\\IDVRAPIDE2026\\"
printf '%s' "$ini" > "$dossier/c:\\IDVRAPIDE2026\\/idvrapide.ini"
printf '%s' "$ini" > "$dossier/C:\\IDVRAPIDE2026\\idvrapide.ini"

"$racine/imprimante.sh"

dotnet "$racine/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll" "$port" &
serveur=$!
trap 'kill $serveur $xvfb 2>/dev/null' EXIT
if [ -z "$DISPLAY" ]; then
    Xvfb :99 -screen 0 1600x1000x24 >/dev/null 2>&1 &
    xvfb=$!
    export DISPLAY=:99
fi
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done

cd "$dossier"
mono "$racine/src/bin/Debug/net48/idvrapide2026.exe"
