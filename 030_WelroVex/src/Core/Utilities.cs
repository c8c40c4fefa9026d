/*
 * Shared helpers for the settings migrator: names used inside a settings package, error logging,
 * localized texts and icons, the migration XML, and file and registry operations. The common
 * migration XML is loaded lazily from the program folder and kept in a static field, and a
 * per-version file is tried before it. The file helpers map paths between two product versions by
 * swapping a folder prefix, where the folders come from the same three placeholder names for each
 * version; they also merge, copy and back up files. The registry helpers turn manifest elements
 * and fixed items into registry values, converting the text to the declared value kind and
 * optionally merging ';' lists with what is already stored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Microsoft.Win32;
using ZwXML;
using ZwXMLWin;
using WelroVex.Domian;

namespace WelroVex
{
    /// <summary>Names inside a settings package.</summary>
    public static class MigrateConstant
    {
        public static readonly string sDirInfoVerName = "DirInfoVer";
        public static readonly string sAppVerName = "AppVer";
        public static readonly string sAppLangName = "AppLang";
        public static readonly string sMigrateBetweenName = "MigrateBetween";
        public static readonly string sPackerRoamingName = "Roaming";
        public static readonly string sPackerLocalName = "Local";
        public static readonly string sPackerTempName = "Temp";
        public static readonly string sPackerDesktopName = "Desktop";
        public static readonly string sPackerMyDocuments = "MyDocuments";
        public static readonly string sPackerZaldeLixInstallPath = "InstallPath";
        public static readonly string sPackerUserName = "UserName";
        public static readonly string sDirInfoTag = "DirInfo";
        public static readonly string sDirInfoRootName = "DirectoryInfo";
        public static readonly string sDirectoryInfoXMLEntry = "DirectoryInfo.diri";
        public static readonly string sManifestXMLEntry = "Manifest.xml";
        public static readonly string sFingerprintEntry = "Fingerprint";
    }

    public static class ExceptionHandlerUtility
    {
        /// <summary>
        /// With a context, only the exception's type name and message reach the migration log;
        /// without one, the whole exception, including its stack trace, goes to standard error.
        /// </summary>
        public static void HandleSysException(ZaldeLixMigrateContext ctx, Exception e)
        {
            if (ctx != null) ctx.LogMedia.RecordError(e.GetType().Name + ": " + e.Message);
            else Console.Error.WriteLine(e);
        }
    }

    /// <summary>The migrator's texts and icons from BelroVia, in the UI culture.</summary>
    public static class MigResourceUtil
    {
        public static string GetString(string key)
        {
            // The resource set is loaded on every call for the current UI culture, and a key that
            // has no text comes back as the key itself, so the caller never receives null.
            return BelroVia.Manager.LoadResource(CultureInfo.CurrentUICulture).GetString(key) ?? key;
        }

        public static System.Windows.Media.ImageSource GetWpfIco(string key)
        {
            var icon = BelroVia.Manager.LoadResource(CultureInfo.CurrentUICulture).GetIco(key);
            // Int32Rect.Empty takes the whole icon; a key with no icon gives null instead of an
            // image.
            return icon == null ? null : System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle,
                System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
        }
    }

    /// <summary>
    /// The migration XML (ZwMigrate.xml beside the program): per module the path of its registry value in a
    /// profile (&lt;Module name="ToolPalette" RegPath="Profile\General\ToolPalettePath" DefaultLocation="..."/&gt;),
    /// its version (&lt;Version&gt;), and the custom and fixed items (CusMigItem, FixItem).
    /// </summary>
    public static class QualeVio
    {
        public static readonly string sMigrateXMLName = "ZwMigrate.xml";

        /// <summary>
        /// Cache for CurrentZwMigrateXML. It stays null while the file is missing, so the
        /// null-coalescing getter tries to load it again on each access until the file appears.
        /// </summary>
        private static XmlDocument s_current;

        public static XmlDocument CurrentZwMigrateXML
        {
            get { return s_current ?? (s_current = MigrateXMLReader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, sMigrateXMLName))); }
        }

        /// <summary>Null when the file is missing.</summary>
        public static XmlDocument MigrateXMLReader(string file)
        {
            if (!File.Exists(file)) return null;
            var doc = new XmlDocument();
            // Malformed XML makes Load throw, so this method gives null only for a missing file
            // and never for a broken one.
            doc.Load(file);
            return doc;
        }

        /// <summary>The migration XML of a version: ZwMigrate.&lt;year&gt;.xml when there is one, else the common one.</summary>
        public static XmlDocument MigrateXMLReader(ZaldeLixVer ver, ZaldeLixMigrateContext ctx)
        {
            // The file name is built from VersionRegNames of the version. When that file is
            // absent, the cached common ZwMigrate.xml is used, which may itself be null.
            string own = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZwMigrate." + MigrateVersioning.VersionRegNames(ver) + ".xml");
            return MigrateXMLReader(own) ?? CurrentZwMigrateXML;
        }

        public static Version AcquireVersion(XmlDocument doc)
        {
            // The document may be null. The result is null when the node is missing or its text is
            // not a version, so "1.2.3" parses while "abc" gives null.
            XmlNode node = doc?.SelectSingleNode("/Migration/Version");
            Version v;
            return node != null && Version.TryParse(node.InnerText, out v) ? v : null;
        }

        private static XmlElement Module(XmlDocument doc, string name)
        {
            // Takes the first Module element whose name attribute matches exactly, with case
            // counting; it is null when the document is null.
            return doc?.SelectNodes("/Migration/Module").OfType<XmlElement>().FirstOrDefault(e => e.GetAttribute("name") == name);
        }

        /// <summary>Null when the module is not listed.</summary>
        public static XMLPath AcquireTargetVerModuleRegPath(XmlDocument doc, string module)
        {
            XmlElement e = Module(doc, module);
            // GetAttribute gives "" for a missing RegPath, so a listed module without that
            // attribute still yields an XMLPath built from "".
            return e == null ? null : new XMLPath(e.GetAttribute("RegPath"));
        }

        public static string AcquireMoudelDefaultLocationFromElmName(string module)
        {
            // Always reads the common migration XML, never the per-version one; null when the
            // module is not listed.
            return Module(CurrentZwMigrateXML, module)?.GetAttribute("DefaultLocation");
        }
    }

    public static class MigrateFileUtility
    {
        public static void CreateDirectory(string path)
        {
            ZwWinBase.FileSystem.Path.CreateDirectory(path);
        }

        public static void CopyFile(string source, string dest, bool overwrite)
        {
            string dir = Path.GetDirectoryName(dest);
            // A bare file name has no directory part, so nothing is created for it.
            if (!string.IsNullOrEmpty(dir)) CreateDirectory(dir);
            ZwWinBase.FileSystem.File.Copy(source, dest, overwrite);
        }

        public static string EntityRefToPunctuaton(string s) { return Rules.EntityRefToPunctuaton(s); }

        /// <summary>The edition in a version's name, e.g. "ZALDELIX" of "ZALDELIX_2024".</summary>
        public static string AcquireEditionFromVer(ZaldeLixVer ver)
        {
            string v = ver == null ? "" : ver.value() ?? "";
            int i = v.LastIndexOf('_');
            // Splits at the last '_', so "A_B_C" gives "A_B". A name without '_', or a null
            // version or value, gives "".
            return i < 0 ? "" : v.Substring(0, i);
        }

        /// <summary>The value with its placeholders resolved; null when the key is missing, "" when the value is.</summary>
        public static string GetAbsolutePathFromRegister(ZaldeLixMigrateContext ctx, string key, string name)
        {
            using (RegistryKey k = ZwWinBase.SystemRegistry.OpenRegistry(key, true, false))
            {
                if (k == null) return null;
                // DoNotExpandEnvironmentNames keeps the %...% placeholders, so that the handler
                // below resolves them with the product's own folders rather than with the process
                // environment. A missing value reads as "".
                string v = Convert.ToString(k.GetValue(name, "", RegistryValueOptions.DoNotExpandEnvironmentNames));
                // The placeholders are always resolved for the context's current version and
                // language, whatever version the key belongs to.
                return new ZwWinBase.ZwEnvironmentVarHandle(GetZwEnvironmentVariablesFolders(ctx, ctx.CurrentVersion, ctx.CurrentLanguage)).Replace(v);
            }
        }

        public static Dictionary<string, string> GetZwEnvironmentVariablesFolders(ZaldeLixMigrateContext ctx, ZaldeLixVer ver, AppLanguage lan)
        {
            // The three placeholder names and their folders for one version and language; a null
            // install path becomes "".
            return new Dictionary<string, string>
            {
                { "RoamableRootFolder", ctx.ZaldeLixConfigFilesRoot(ver, lan, false) },
                { "LocalRootFolder", ctx.ZaldeLixLocalConfigFilesRoot(ver, lan) },
                { "InstallPath", ctx.ZaldeLixProductInstallPath(ver, lan, false) ?? "" },
            };
        }

        /// <summary>Pairs of (folder of fromVer, same folder of curVer).</summary>
        public static List<Tuple<string, string>> GetCorrespondingFilePathOfCurrentVerTuple(ZaldeLixMigrateContext ctx, ZaldeLixVer fromVer, ZaldeLixVer curVer)
        {
            var from = GetZwEnvironmentVariablesFolders(ctx, fromVer, ctx.CurrentLanguage);
            var cur = GetZwEnvironmentVariablesFolders(ctx, curVer, ctx.CurrentLanguage);
            // Only names whose folder is known for both versions give a pair, so a folder that one
            // version lacks is never mapped.
            return from.Keys.Where(k => !string.IsNullOrEmpty(from[k]) && !string.IsNullOrEmpty(cur[k]))
                .Select(k => Tuple.Create(from[k], cur[k])).ToList();
        }

        /// <summary>Maps a path under a folder of curVer onto the same folder of fromVer.</summary>
        public static string GetCorrespondingFilePathOfCurrentVer(ZaldeLixMigrateContext ctx, string path, ZaldeLixVer curVer, ZaldeLixVer fromVer)
        {
            // The versions are passed in swapped order, so Item1 is curVer's folder and Item2
            // fromVer's. With the pair (C:\R\cur, C:\R\old), the path C:\R\cur\a.xml becomes
            // C:\R\old\a.xml.
            var pairs = GetCorrespondingFilePathOfCurrentVerTuple(ctx, curVer, fromVer);
            return GetCorrespondingFilePathOfCurrentVer(path, pairs);
        }

        /// <summary>Replaces the first folder of the pairs (Item1) that the path starts with by its partner (Item2).</summary>
        public static string GetCorrespondingFilePathOfCurrentVer(string path, List<Tuple<string, string>> pairs)
        {
            if (string.IsNullOrEmpty(path) || pairs == null) return path;
            foreach (var p in pairs)
                if (path.StartsWith(p.Item1, StringComparison.OrdinalIgnoreCase))
                    return p.Item2 + path.Substring(p.Item1.Length);
            // A path under none of the folders, an empty path and a null list all come back
            // unchanged.
            return path;
        }

        /// <summary>Appends the mapping lines of src that dest lacks (by their first field).</summary>
        public static void SimpleCombineMigrateFMP(ZaldeLixMigrateContext ctx, string src, string dest, bool overwrite)
        {
            // Without an existing destination, the source is copied whole, and only then does the
            // overwrite flag matter.
            if (!File.Exists(dest)) { CopyFile(src, dest, overwrite); return; }
            var lines = File.ReadAllLines(dest).ToList();
            // A line's key is its first ';' field, trimmed and compared without case.
            var keys = new HashSet<string>(lines.Select(l => l.Split(';')[0].Trim()), StringComparer.OrdinalIgnoreCase);
            // keys.Add also drops later source lines whose key was already taken. With dest "A;1"
            // and src "a;2", "B;3", "B;4", only "B;3" is appended.
            lines.AddRange(File.ReadAllLines(src).Where(l => l.Trim().Length > 0 && keys.Add(l.Split(';')[0].Trim())));
            // The destination is rewritten in full, with its own lines first and in their original
            // order.
            File.WriteAllLines(dest, lines);
        }

        public static void SimpleFileCopyMigrate(string src, string dest, bool overwrite)
        {
            // Copies only when overwriting is asked or the destination is absent. The copy itself
            // always overwrites, because that check has already been made.
            if (overwrite || !File.Exists(dest)) CopyFile(src, dest, true);
        }

        /// <summary>Copies the matching files of a folder into its sub-folder Backup_&lt;date&gt;.</summary>
        public static void SimpleFileBackup(ZaldeLixMigrateContext ctx, string folder, string[] patterns, SearchOption so)
        {
            if (!Directory.Exists(folder)) return;
            // The backup folder lies inside the searched folder. With AllDirectories, the
            // StartsWith filter keeps the files of the same day's backup from being copied into it
            // again.
            string backup = Path.Combine(folder, "Backup_" + DateTime.Now.ToString("yyyyMMdd"));
            foreach (string pattern in patterns)
                foreach (string f in Directory.GetFiles(folder, pattern, so).Where(f => !f.StartsWith(backup)))
                    CopyFile(f, backup + f.Substring(folder.TrimEnd(Path.DirectorySeparatorChar).Length), true);
        }

        public static string[] SearchFileByExtName(string folder, string pattern, SearchOption so)
        {
            // A missing folder gives an empty array rather than an exception.
            return Directory.Exists(folder) ? Directory.GetFiles(folder, pattern, so) : new string[0];
        }
    }

    public static class MigrateRegistryUtility
    {
        private static object ToValue(string text, RegistryValueKind kind)
        {
            // Only the first character of the separator is used to split MultiString and Binary
            // text.
            string sp = SystemRegisterDeserializer.s_strBinarySpliter;
            switch (kind)
            {
                case RegistryValueKind.DWord: return int.Parse(text);
                case RegistryValueKind.QWord: return long.Parse(text);
                case RegistryValueKind.MultiString: return text.Split(sp[0]);
                // Binary text is a list of decimal bytes; empty text gives an empty array, and any
                // non-numeric part makes byte.Parse throw.
                case RegistryValueKind.Binary: return text.Length == 0 ? new byte[0] : text.Split(sp[0]).Select(byte.Parse).ToArray();
                // String, ExpandString and every other kind keep the text, and null becomes "".
                default: return text ?? "";
            }
        }

        private static string Write(ZaldeLixMigrateContext ctx, string root, XMLPath keyPath, string name, string value, string type, bool append)
        {
            // An empty key path writes to root itself. Otherwise the path's entity references are
            // turned back into punctuation before being appended below root.
            string keyName = root + (keyPath.Count > 0 ? "\\" + Rules.EntityRefToPunctuaton(keyPath.ToString()) : "");
            using (RegistryKey key = ZwWinBase.SystemRegistry.OpenRegistry(keyName, false, true))
            {
                RegistryValueKind kind;
                // A missing type or one that does not parse, as well as Unknown and None, is
                // written as String.
                if (!Enum.TryParse(type, out kind) || kind == RegistryValueKind.Unknown || kind == RegistryValueKind.None) kind = RegistryValueKind.String;
                if (append && kind == RegistryValueKind.String)
                {
                    // For example, the stored "a;b" with the new "B;c" gives "a;b;c". Empty items
                    // are dropped, and the first spelling of a duplicate is kept, with case
                    // ignored.
                    var parts = Convert.ToString(key.GetValue(name, "")).Split(';').Concat((value ?? "").Split(';'))
                        .Where(s => s.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase);
                    value = string.Join(";", parts);
                }
                key.SetValue(name, ToValue(value, kind), kind);
                ctx.LogMedia.RecordRegOperation(string.Format("ParentKey:{0},Name:{1},Value:{2}", keyName, name, value));
                // The returned text is the merged list, so the caller can keep what was actually
                // stored.
                return value;
            }
        }

        /// <summary>
        /// Writes a manifest element under root: a key element as its key, a value element as a value of its key
        /// (the element's path without the manifest's root). Appending merges a ';' list into the value there,
        /// and the element keeps the merged list.
        /// </summary>
        public static void WriteRegistry(ZaldeLixMigrateContext ctx, Element elm, string root, bool isAppend = false)
        {
            if (ctx == null || elm == null || string.IsNullOrEmpty(root)) return;
            // The manifest's root segment is dropped, so the element's path becomes relative to
            // root.
            XMLPath path = elm.Path.RemoveFirst();
            if (elm.Class != SystemRegisterDeserializer.s_strItem)
            {
                // A key element only has its key opened, with the same arguments Write uses, and
                // released at once; no value is set.
                using (ZwWinBase.SystemRegistry.OpenRegistry(root + (path.Count > 0 ? "\\" + Rules.EntityRefToPunctuaton(path.ToString()) : ""), false, true)) { }
                return;
            }
            string type;
            elm.Attributs.TryGetValue(SystemRegisterDeserializer.s_strAttType, out type);
            // The element's path without its own last segment is the key that holds it, and its
            // name becomes the value name.
            string written = Write(ctx, root, path.RemoveLast(), Rules.EntityRefToPunctuaton(elm.Name), elm.Value, type, isAppend);
            if (isAppend) elm.Value = written;
        }

        public static void WriteRegistryFixItem(ZaldeLixMigrateContext ctx, ElementFixItem item, string root, bool isAppend)
        {
            string type;
            item.Attributs.TryGetValue(SystemRegisterDeserializer.s_strAttType, out type);
            // A fixed item with no path writes directly under root. Unlike a manifest element, its
            // value is also decoded from entity references.
            Write(ctx, root, item.Path ?? new XMLPath(), Rules.EntityRefToPunctuaton(item.Name), Rules.EntityRefToPunctuaton(item.Value), type, isAppend);
        }

        /// <summary>Copies the values (not the sub-keys) of one key to another.</summary>
        public static void MigrateRegistryValues(ZaldeLixMigrateContext ctx, string srcReg, string destReg)
        {
            using (RegistryKey src = ZwWinBase.SystemRegistry.OpenRegistry(srcReg, true, false))
            using (RegistryKey dest = ZwWinBase.SystemRegistry.OpenRegistry(destReg, false, true))
            {
                // A missing source or destination key copies nothing.
                if (src == null || dest == null) return;
                foreach (string name in src.GetValueNames())
                    dest.SetValue(name, src.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames), src.GetValueKind(name));
            }
        }
    }
}
