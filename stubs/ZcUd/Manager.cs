// Stand-in for the product's CUIX library ZcUd. Its plain text form of a menu file: <Cuix><PartialCuix File="other.cuix"/>...</Cuix>; relative names are taken beside the file.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ZcUd
{
    public enum FilerStatus { eOk, eFileNotFound, eInvalidFile }

    /// <summary>One loaded menu file.</summary>
    public class Database
    {
        public string CuixFilePathName { get; private set; }

        /// <summary>Full paths of the partial menu files that it names.</summary>
        public List<string> PartialCuixFiles { get; private set; }

        public static FilerStatus Open(string file, out Database db)
        {
            db = null;
            if (!File.Exists(file)) return FilerStatus.eFileNotFound;
            XElement root;
            try { root = XDocument.Load(file).Root; }
            catch (System.Xml.XmlException) { return FilerStatus.eInvalidFile; }
            string dir = Path.GetDirectoryName(Path.GetFullPath(file));
            db = new Database
            {
                CuixFilePathName = Path.GetFullPath(file),
                PartialCuixFiles = root.Elements("PartialCuix").Select(e => (string)e.Attribute("File"))
                    .Where(f => !string.IsNullOrEmpty(f)).Select(f => Path.IsPathRooted(f) ? f : Path.Combine(dir, f)).ToList()
            };
            return FilerStatus.eOk;
        }
    }

    public class NamedDatabaseSet
    {
        public Dictionary<string, Database> NamedDicts { get; } = new Dictionary<string, Database>();
    }
}
