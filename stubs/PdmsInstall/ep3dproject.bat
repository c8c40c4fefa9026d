#!/bin/bash
# Stand-in placeholder in the PDMS folder for the ep3dproject.bat that PdmsImport writes from ProjectCreation.bat: it ships executable so that the rewritten file runs here.
