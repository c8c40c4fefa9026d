#!/bin/bash
# Stand-in for the PDMS installation's start script (the design host, which is not rebuilt here).
echo "PDMS stand-in: the design host is not part of this project."
