using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Text;

namespace PdmsVersionControl
{
    public class VersionList
    {
        public VersionList()
        {
            versionLists = new List<string>();
        }


        private string versionListFile;
        private List<string> versionLists;
        public string GetVersionListFile
        {
            get { return versionListFile; }
            set { versionListFile = value; }
        }

        public List<string> GetVersionLists
        {
            get { return versionLists; }
            set { versionLists = value; }
        }

        public object ReadVersions()
        {
            // Each line in the version list file is one version name. The list feeds the version
            // list box in the order the lines appear.
            versionLists = File.ReadAllLines(versionListFile, Encoding.Default).ToList();
            return null;
        }
    }
}
