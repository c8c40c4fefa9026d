/*
 * Writes the current profile as a zip package and reads the fingerprint back from one. `Pack`
 * reads the profile's registry key into a manifest document. For each module of the migration XML
 * that has a Files attribute, it lists the folders or files named in the module's registry value
 * under that value and stores each file once. It then writes the manifest, the directory
 * information and a SHA-1 fingerprint. The fingerprint covers each stored file's content hash and
 * every registry value, so equal profiles give equal fingerprints whatever their order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using ZwXML;
using ZwXMLWin;

namespace WelroVex.Packers
{
    public class ZwSourceFileNotFoundException : ZwBase.FileNotExistsException
    {
        public ZwSourceFileNotFoundException(string file) : base("WelroVex.Packers", "Compress", file) { }
    }

    /// <summary>Adds one file to a zip stream as it is.</summary>
    public class DirectBinaryFileZipCompresser
    {
        private readonly ZipOutputStream m_zip;
        private readonly string m_entry;
        private readonly string m_file;
        private readonly int m_bufSize;

        public DirectBinaryFileZipCompresser(ZipOutputStream zip, string entry, string file, int bufSize)
        {
            m_zip = zip; m_entry = entry; m_file = file; m_bufSize = bufSize;
        }

        public void Compress()
        {
            // `CleanName` makes the entry name zip-style (forward slashes, no drive); the entry
            // keeps the file's last write time.
            m_zip.PutNextEntry(new ZipEntry(ZipEntry.CleanName(m_entry)) { DateTime = File.GetLastWriteTime(m_file) });
            using (FileStream fs = File.OpenRead(m_file))
                StreamUtils.Copy(fs, m_zip, new byte[m_bufSize]);
            m_zip.CloseEntry();
        }
    }

    public abstract class ZwAppConfigZipFilePackerBase
    {
        public Document DirectoryInfo { get; } = new Document(new ValidatorFactory());
        /// <summary>
        /// Read from the application on each access, so a change of the current version or language
        /// takes effect in the next use.
        /// </summary>
        public ZaldeLixMigrateContext MigrateContext { get { return WelroVexApp.GetMigApp().MigrateContext; } }
        public ZaldeLixVer Version { get { return MigrateContext.CurrentVersion; } }
        public AppLanguage Language { get { return MigrateContext.CurrentLanguage; } }
    }

    /// <summary>
    /// Packs the current profile: its registry key as the manifest, with the files that the modules of the
    /// migration XML marked Files="Folder" or "File" point to listed under their value and stored in the zip,
    /// plus the directory information (018's PackLogic) and the package's fingerprint.
    /// </summary>
    public class ZwAppConfigZipFilePacker : ZwAppConfigZipFilePackerBase
    {
        private const int sBufSize = 4096;

        /// <summary>Writes the package to the stream and returns its fingerprint.</summary>
        public string Pack(Stream output)
        {
            Document manifest = ReadProfile();
            var lines = new List<string>();
            var packed = new HashSet<string>();
            // `IsStreamOwner` false: disposing the zip writes its directory but leaves `output`
            // open for the caller.
            using (var zip = new ZipOutputStream(output) { IsStreamOwner = false })
            {
                EvviBex.PackLogic.BuildDirectoryRoot(this);
                foreach (XmlElement module in QualeVio.CurrentZwMigrateXML.SelectNodes("/Migration/Module[@Files]"))
                {
                    // The module's value is found by path below the profile name, ignoring case.
                    Element value = Find(manifest.Root, QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, module.GetAttribute("name")));
                    if (value == null || string.IsNullOrEmpty(value.Value)) continue;
                    // Entries are split on ';' and blank ones dropped: "a;;b " gives "a" and "b ".
                    foreach (string entry in value.Value.Split(';').Where(s => s.Trim().Length > 0))
                    {
                        Element dir = manifest.AddElement("Path", null, "Path",
                            new Dictionary<string, string> { { EvviBex.DistributLogic.sSubValueAttName, entry } }, value, null);
                        // "Folder" takes only the folder's top-level files; any other value takes
                        // the entry as one file. A missing folder or file gives no files, but its
                        // Path element stays in the manifest.
                        string[] files = module.GetAttribute("Files") == "Folder"
                            ? (Directory.Exists(entry) ? Directory.GetFiles(entry) : new string[0])
                            : (File.Exists(entry) ? new[] { entry } : new string[0]);
                        // Ordinal order keeps the manifest independent of the order in which the
                        // file system lists files.
                        foreach (string file in files.OrderBy(f => f, StringComparer.Ordinal))
                        {
                            manifest.AddElement("File", null, Path.GetFileName(file), null, dir, file);
                            // A file named by two entries is listed under both but stored and
                            // hashed once.
                            if (!packed.Add(file)) continue;
                            EvviBex.PackLogic.CompressFileDirectly(zip, SharpZipPathHelper.ConvertToSharpZipPath(file), file, sBufSize);
                            lines.Add(file + "=" + Hash(File.ReadAllBytes(file)));
                        }
                    }
                }
                // Each registry item contributes "path below the profile name=value", so profiles
                // that differ only in name add the same lines.
                lines.AddRange(Items(manifest.Root).Select(e => e.Path.RemoveFirst() + "=" + e.Value));
                // Sorting before joining with "\n" makes the fingerprint independent of module and
                // item order.
                string fingerprint = Hash(Encoding.UTF8.GetBytes(string.Join("\n", lines.OrderBy(l => l, StringComparer.Ordinal))));
                // The manifest holds the Path and File elements added above.
                Put(zip, MigrateConstant.sManifestXMLEntry, manifest);
                Put(zip, MigrateConstant.sDirectoryInfoXMLEntry, DirectoryInfo);
                zip.PutNextEntry(new ZipEntry(MigrateConstant.sFingerprintEntry));
                byte[] fp = Encoding.UTF8.GetBytes(fingerprint);
                zip.Write(fp, 0, fp.Length);
                zip.CloseEntry();
                return fingerprint;
            }
        }

        /// <summary>The fingerprint stored in a package; null when the file is no package.</summary>
        public static string ReadFingerprint(string package)
        {
            try
            {
                using (var zf = new ZipFile(package))
                {
                    ZipEntry e = zf.GetEntry(MigrateConstant.sFingerprintEntry);
                    // A zip without the fingerprint entry gives null; any failure to open or read
                    // gives null through the catch.
                    if (e == null) return null;
                    using (var r = new StreamReader(zf.GetInputStream(e))) return r.ReadToEnd();
                }
            }
            catch (Exception) { return null; }
        }

        private Document ReadProfile()
        {
            string entry = MigrateContext.ZaldeLixProductProfileRegistryEntry(Version, Language);
            var doc = new Document(new SystemRegistryValidatorFactory());
            var key = ZwWinBase.SystemRegistry.OpenRegistry(entry, true, false);
            if (key == null) throw new InvalidOperationException(string.Format("no profile at {0}", entry));
            using (var reader = new SystemRegisterDeserializer(key)) doc.Deserialize(reader);
            return doc;
        }

        private static IEnumerable<Element> Items(Element e)
        {
            // Only items are returned; keys are walked down to their items.
            if (e.Class == SystemRegisterDeserializer.s_strItem) return new[] { e };
            return e.SubElements.Values.SelectMany(Items);
        }

        private static Element Find(Element root, XMLPath path)
        {
            if (path == null) return null;
            var comparer = new ProfileXMLPathComparer();
            // A linear search over every item; the first match wins.
            return Items(root).FirstOrDefault(e => comparer.Equals(e.Path, path));
        }

        private static void Put(ZipOutputStream zip, string entry, Document doc)
        {
            zip.PutNextEntry(new ZipEntry(entry));
            // The document is serialized into memory first, then written as one entry.
            var ms = new MemoryStream();
            doc.Serialize(new XMLFileSerializer(ms));
            zip.Write(ms.ToArray(), 0, (int)ms.Length);
            zip.CloseEntry();
        }

        private static string Hash(byte[] data)
        {
            // 20 hash bytes become 40 upper-case hex digits without dashes.
            using (var sha = SHA1.Create()) return BitConverter.ToString(sha.ComputeHash(data)).Replace("-", "");
        }
    }
}
