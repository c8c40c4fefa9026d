/*
 * Builds the registry keys and folder paths where one product version and language keep their
 * settings, and holds the state of a run: the company, product, current version and language, the
 * categories to migrate and the log. Version numbers come from `ZaldeLixVer`, whose number (not
 * its name) becomes the version segment of every key and folder through `MigrateVersioning`. The
 * path methods take the version and language as arguments, so one context addresses both the
 * version migrated from and the current one. `LogMedia` clears its file when created and then
 * appends each line as it is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace WelroVex
{
    public enum AppOperation { Migrate, Import, Export, Reset, Compare }

    /// <summary>Product languages; the name is the one written into a package.</summary>
    public enum AppLanguage { enu, chs, cht }

    public enum FileExtensionType { OEMData }

    /// <summary>
    /// Categories of settings files. Both name sets are in use: 030's migrator (Pmp, PrintStyle, ...)
    /// and 018's distributor (PMP, PrintStyleFile, ...); each pair is one flag.
    /// </summary>
    [Flags]
    public enum FileType
    {
        None = 0,
        ToolPalette = 1,
        PlotConfigFile = 2, PlotConfig = PlotConfigFile,
        PMP = 4, Pmp = PMP,
        PrintStyleFile = 8, PrintStyle = PrintStyleFile,
        Shape = 16, FontAndShape = Shape,
        Patten = 32, PatternType = Patten,
        MultilineStyle = 64, MlineStyle = MultilineStyle,
        Linetype = 128,
        CustomDictionary = 256, IniTypeSet = CustomDictionary,
        GradientFile = 512, SystemColor = GradientFile,
        FontMappingFile = 1024,
        CADTemplate = 2048, DWGTemplate = CADTemplate,
        PlotStampFile = 4096,
        CusFile = 8192,
        MainCuiFile = 16384,
        ProfileStorageFiles = 32768,
        REGTOOL = 65536,
        /// <summary>
        /// 131071 is 2^17 − 1, the sum of all seventeen distinct flags from 1 to 65536, so `All`
        /// contains every category and `HasFlag` of any single one is true.
        /// </summary>
        All = 131071
    }

    /// <summary>A product version: its number (the year) and its name, e.g. 2024 and "ZALDELIX_2024".</summary>
    public class ZaldeLixVer
    {
        /// <summary>
        /// Key 0 is also the number `ProductVerMgr.GetObject` gives for a name it cannot parse.
        /// </summary>
        public static readonly ZaldeLixVer Unkown = new ZaldeLixVer(0, "Unkown");

        private readonly int m_key;
        private readonly string m_value;

        public ZaldeLixVer(int key, string value) { m_key = key; m_value = value; }

        public int key() { return m_key; }

        public string value() { return m_value; }

        /// <summary>
        /// Formatting a version shows its name, not its number, which `key()` gives.
        /// </summary>
        public override string ToString() { return m_value; }
    }

    /// <summary>Version names to numbers: "ZALDELIX_2024" (or "2024") gives 2024, anything else 0.</summary>
    public class ProductVerMgr
    {
        private static readonly ProductVerMgr s_instance = new ProductVerMgr();

        public static ProductVerMgr Instance() { return s_instance; }

        /// <summary>
        /// Returns a boxed int, so callers must unbox it.
        /// </summary>
        public object GetObject(string name)
        {
            int year;
            // Takes the text after the last '_': "ZALDELIX_2024" gives "2024". Without '_',
            // `LastIndexOf` gives -1 and +1 makes 0, so the whole name is parsed and "2024" also
            // gives 2024. Null becomes "", which fails to parse and gives 0.
            string tail = name == null ? "" : name.Substring(name.LastIndexOf('_') + 1);
            return int.TryParse(tail, out year) ? year : 0;
        }
    }

    /// <summary>
    /// A version (2024, "ZALDELIX_2024") gives "2024"; a null version gives "", which leaves an
    /// empty segment in the paths built from it.
    /// </summary>
    public static class MigrateVersioning
    {
        /// <summary>The name of the version's registry key, its year.</summary>
        public static string VersionRegNames(ZaldeLixVer ver) { return ver == null ? "" : ver.key().ToString(); }
    }

    public static class ZaldeLixProductId
    {
        /// <summary>The product code written by the installer under the version's root key, or "".</summary>
        public static string ProductID(ZaldeLixVer ver, AppLanguage lan)
        {
            // The key comes from the application's context, not from any context the caller holds;
            // with no context there is nothing to read.
            var ctx = WelroVexApp.GetMigApp().MigrateContext;
            // `Registry.GetValue` gives null when the key is absent and the default "" when the
            // value is. `Convert.ToString` turns null into "", so the result is never null.
            return ctx == null ? "" : Convert.ToString(Registry.GetValue(ctx.ZaldeLixProductInstallRegistryEntry(ver, lan), "ProductCode", "")) ?? "";
        }
    }

    /// <summary>The log of one run: every line goes to %TEMP%\\WelroVex.log.</summary>
    public class LogMedia
    {
        /// <summary>
        /// When set, every later line carries "OEM " before its kind.
        /// </summary>
        public bool IsOEM { get; set; }

        /// <summary>
        /// Keeps every line, including those whose write to the file failed.
        /// </summary>
        public List<string> Lines { get; } = new List<string>();

        public string LogFile { get; private set; } = Path.Combine(Path.GetTempPath(), "WelroVex.log");

        /// <summary>Each run starts the log anew.</summary>
        public LogMedia()
        {
            // Deleting a missing file is no error. A file in use or one that may not be deleted is
            // left, and later lines are appended to it.
            try { File.Delete(LogFile); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        private void Write(string kind, string text)
        {
            // The "s" format gives a sortable local time such as yyyy-MM-ddTHH:mm:ss, followed by
            // the optional "OEM ", the kind and the text.
            string line = string.Format("{0:s} {1}{2}: {3}", DateTime.Now, IsOEM ? "OEM " : "", kind, text);
            Lines.Add(line);
            // Opens, appends and closes the file for each line, so the file is complete up to the
            // last line written.
            try { File.AppendAllText(LogFile, line + Environment.NewLine); } catch (IOException) { }
        }

        /// <summary>
        /// `RecordOperation("copied", "Files")` writes "… Operation Files: copied".
        /// </summary>
        public void RecordOperation(string text, string category) { Write("Operation " + category, text); }
        public void RecordRegOperation(string text) { Write("Registry", text); }
        public void RecordError(string text) { Write("Error", text); }
        public void RecordFailOperation(string text) { Write("Error", text); }
        public void RecordWarning(string text) { Write("Warning", text); }
        public void RecordEvent(string text) { Write("Event", text); }
    }

    /// <summary>
    /// Where a product version keeps its settings: HKCU\Software\&lt;company&gt;\&lt;product&gt;\&lt;year&gt;\&lt;lang&gt; with the
    /// profile under Profiles\&lt;CurrentProfile&gt;; files under the roaming and local application data folders
    /// &lt;company&gt;\&lt;product&gt;\&lt;year&gt;\&lt;lang&gt;; the install folder in HKLM under the same names (value InstallPath).
    /// </summary>
    public class ZaldeLixMigrateContext
    {
        /// <summary>
        /// Filled only by `GetProductInfo`.
        /// </summary>
        public class BasicProductInfo
        {
            public string displayName;
            public string installPath;
        }

        public ZaldeLixMigrateContext(string company, string product, ZaldeLixVer ver, AppLanguage lan)
        {
            Company = company;
            Product = product;
            CurrentVersion = ver;
            CurrentLanguage = lan;
        }

        public string Company { get; private set; }
        public string Product { get; private set; }
        public ZaldeLixVer CurrentVersion { get; set; }
        public AppLanguage CurrentLanguage { get; set; }
        /// <summary>
        /// Every category migrates until this is narrowed; handlers test it with `HasFlag`.
        /// </summary>
        public FileType MigrationConfig { get; set; } = FileType.All;
        public bool IsExportNetPath { get; set; }
        public LogMedia LogMedia { get; } = new LogMedia();

        /// <summary>
        /// Product "P" at version 2024 gives "P 2024".
        /// </summary>
        public string CurrentDisplayName { get { return Product + " " + MigrateVersioning.VersionRegNames(CurrentVersion); } }

        public string CurrentWindowUserName { get { return Environment.UserName; } }

        /// <summary>
        /// Company "C", product "P", version 2024 and language enu give "C\P\2024\enu"; the
        /// language enters by its enum name.
        /// </summary>
        private string Relative(ZaldeLixVer v, AppLanguage l)
        {
            return Company + "\\" + Product + "\\" + MigrateVersioning.VersionRegNames(v) + "\\" + l;
        }

        public string ZaldeLixProductRegistryRootEntry(ZaldeLixVer v, AppLanguage l)
        {
            // The per-user settings root; the install entry below uses the same relative path
            // under HKLM.
            return "HKEY_CURRENT_USER\\Software\\" + Relative(v, l);
        }

        public string ZaldeLixProductInstallRegistryEntry(ZaldeLixVer v, AppLanguage l)
        {
            return "HKEY_LOCAL_MACHINE\\Software\\" + Relative(v, l);
        }

        /// <summary>The profile in use: the root key's CurrentProfile value, else "Default".</summary>
        public string ZaldeLixProductProfileRegistryEntry(ZaldeLixVer v, AppLanguage l)
        {
            string root = ZaldeLixProductRegistryRootEntry(v, l);
            string profile = Registry.GetValue(root, "CurrentProfile", null) as string;
            // A missing or empty CurrentProfile value selects the profile "Default".
            return root + "\\Profiles\\" + (string.IsNullOrEmpty(profile) ? "Default" : profile);
        }

        public string ZaldeLixProductSettingUserConfigRegistryEntry(ZaldeLixVer v, AppLanguage l)
        {
            return ZaldeLixProductProfileRegistryEntry(v, l);
        }

        public string ZaldeLixProductInstallPath(ZaldeLixVer v, AppLanguage l, bool bCreate)
        {
            // Null when the key or value is missing or the value is not a string; `bCreate` is not
            // read here.
            return Registry.GetValue(ZaldeLixProductInstallRegistryEntry(v, l), "InstallPath", null) as string;
        }

        private static string Folder(Environment.SpecialFolder root, string relative, bool create)
        {
            // Backslashes become the platform separator, and a trailing separator is added so that
            // callers can append names such as "Support" or "Plotters" directly.
            string path = Path.Combine(Environment.GetFolderPath(root), relative.Replace('\\', Path.DirectorySeparatorChar)) + Path.DirectorySeparatorChar;
            // `CreateDirectory` also creates missing parents and does nothing when the folder
            // exists.
            if (create) Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>The roaming settings folder, ending with a separator.</summary>
        public string ZaldeLixConfigFilesRoot(ZaldeLixVer v, AppLanguage l, bool bCreate)
        {
            return Folder(Environment.SpecialFolder.ApplicationData, Relative(v, l), bCreate);
        }

        public string ZaldeLixLocalConfigFilesRoot(ZaldeLixVer v, AppLanguage l)
        {
            // Never creates the folder, and trims the trailing separator that `Folder` adds,
            // unlike the roaming root.
            return Folder(Environment.SpecialFolder.LocalApplicationData, Relative(v, l), false).TrimEnd(Path.DirectorySeparatorChar);
        }

        public string SupportPath(ZaldeLixVer v, AppLanguage l, bool bCreate = false)
        {
            // The roaming root is created first, only with `bCreate`, and then Support inside it.
            string path = ZaldeLixConfigFilesRoot(v, l, bCreate) + "Support";
            if (bCreate) Directory.CreateDirectory(path);
            return path;
        }

        public string ZaldeLixProductUserDataCacheSupportPath(ZaldeLixVer v, AppLanguage l, bool bCreate)
        {
            return SupportPath(v, l, bCreate);
        }

        public string PlottersPath(ZaldeLixVer v, AppLanguage l)
        {
            return ZaldeLixConfigFilesRoot(v, l, false) + "Plotters";
        }

        public string PmpPath(ZaldeLixVer v, AppLanguage l)
        {
            // Gives <roaming root>\Plotters\PMP Files; `PrintstylePath` gives …\Plotters\Plot
            // Styles.
            return Path.Combine(PlottersPath(v, l), "PMP Files");
        }

        public string PrintstylePath(ZaldeLixVer v, AppLanguage l)
        {
            return Path.Combine(PlottersPath(v, l), "Plot Styles");
        }

        /// <summary>Null when the version is not installed.</summary>
        public BasicProductInfo GetProductInfo(ZaldeLixVer v, AppLanguage l)
        {
            string install = ZaldeLixProductInstallPath(v, l, false);
            // Having an install path is what counts as installed.
            if (string.IsNullOrEmpty(install)) return null;
            string name = Registry.GetValue(ZaldeLixProductInstallRegistryEntry(v, l), "DisplayName", null) as string;
            // The fallback name is built from the context's `CurrentVersion`, not from `v`.
            return new BasicProductInfo { displayName = string.IsNullOrEmpty(name) ? CurrentDisplayName : name, installPath = install };
        }

        public BasicProductInfo GetPluginBaseProductInfo(ZaldeLixVer v, AppLanguage l, string productGuid)
        {
            BasicProductInfo info = GetProductInfo(v, l);
            // Installed and with a product code equal to `productGuid`, ignoring case; otherwise
            // null.
            return info != null && string.Equals(ZaldeLixProductId.ProductID(v, l), productGuid, StringComparison.OrdinalIgnoreCase) ? info : null;
        }
    }
}
