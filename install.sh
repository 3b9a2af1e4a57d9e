#!/usr/bin/env bash
# Installs the Debian packages that building, testing and running the project need.
set -e
apt-get update
apt-get install -y --no-install-recommends mono-devel libmono-system-windows-forms4.0-cil \
  libmono-system-data4.0-cil libgdiplus xvfb xauth \
  nunit-console firebird3.0-server-core libfbclient2 gcc
