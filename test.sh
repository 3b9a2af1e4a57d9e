#!/usr/bin/env bash
# Builds every part, then runs the tests of each part's assembly with NUnit 2.6 under Xvfb, one
# process a part.
set -e
cd "$(dirname "$0")"
dotnet build Ixvedor.slnx
for part in $(sed -n 's|.*Project Path="\(0[^/]*\)/\([^"]*\)\.csproj".*|\1/bin/\2.dll|p' Ixvedor.slnx); do
	echo "== $part"
	MONO_IOMAP=all xvfb-run -a nunit-console -nologo -noresult "$part"
done
