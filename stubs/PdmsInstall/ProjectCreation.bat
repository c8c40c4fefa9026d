#!/bin/bash
# Stand-in for the PDMS installation's ProjectCreation.bat, whose last line starts the project creation tool.
# The project register: <melnovo_Projects_list>/PDMS/ProjectInfo.xml, here the register beside this file.
export melnovo_Projects_list="${melnovo_Projects_list:-$(cd "$(dirname "$0")" && pwd)}"
# cmd starts an .exe named without a path from the current folder; here Mono runs it.
command_not_found_handle() { if [ -f "$1" ]; then mono "$@"; else echo "$1: not found" >&2; return 127; fi; }
ProjectCreation.exe
