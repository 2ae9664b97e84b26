#!/usr/bin/env bash
# Sets up the example site: IxdeRio.Core.dll (and Unity) into bin/, a TrueType font from Debian's fonts-dejavu-core into Content/fonts/.
# Then serve it with:  xsp4 --address 127.0.0.1 --port 8090 --root 001_IxdeRioCore/example --nonstop
set -eu
here=$(cd "$(dirname "$0")" && pwd)
dotnet build "$here/../IxdeRio.Core.csproj" -nologo -v q >/dev/null
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
mkdir -p "$here/bin" "$here/Content/fonts"
cp "$here/../bin/Debug/net48/IxdeRio.Core.dll" "$here/bin/"
cp "$packages"/unity/5.11.10/lib/net48/Unity.*.dll "$here/bin/"
cp /usr/share/fonts/truetype/dejavu/DejaVuSans.ttf "$here/Content/fonts/"
