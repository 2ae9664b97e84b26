#!/usr/bin/env bash
# Sets up the example site: IxdeRio.Core.dll (and Unity) into bin/, a TrueType font from Debian's fonts-dejavu-core into Content/fonts/.
# Then serve it (from the repository's root, after dotnet build IxdeRio.sln) with the xsp4 stand-in:
#   mono stubs/AspNetHost/bin/Debug/net48/AspNetHost.exe 8090 001_IxdeRioCore/example
set -eu
here=$(cd "$(dirname "$0")" && pwd)
dotnet build "$here/../IxdeRio.Core.csproj" -nologo -v q >/dev/null
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
mkdir -p "$here/bin" "$here/Content/fonts"
cp "$here/../bin/Debug/net48/IxdeRio.Core.dll" "$here/bin/"
cp "$packages"/unity/5.11.10/lib/net48/Unity.*.dll "$here/bin/"
cp /usr/share/fonts/truetype/dejavu/DejaVuSans.ttf "$here/Content/fonts/"
