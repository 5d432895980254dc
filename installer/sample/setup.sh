#!/bin/sh
# The sample's setup program: records that it ran, and with which arguments.
echo "setup ran with: $*" > ../installed/setup.log
