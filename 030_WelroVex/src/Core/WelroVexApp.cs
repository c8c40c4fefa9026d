/*
 * Command-line entry of the settings migrator. It reads the switches, finds the newest installed
 * version of the product for the language, builds a migration context, and runs a silent export, a
 * silent import or a compare. The outcome is posted as a window message to the /feedback window,
 * printed, and turned into an exit code. Export and import store the package fingerprint in the
 * product's registry root, and Compare reads it back to decide which side changed since the last
 * sync.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using WelroVex.Domian;
using WelroVex.Packers;

namespace WelroVex
{
    /// <summary>Results posted to the /feedback window (as lParam of message 0x1001), in the order ValvoVo's SilentCallResult reads them.</summary>
    public enum SilentCallResult
    {
        Unused = -111,
        /// <summary>
        /// The values after Exception count up from 0 (ProcessRunning 1 ... JobDone 11), so their
        /// order is what the receiving window decodes.
        /// </summary>
        Exception = 0, ProcessRunning, ParamError, ResourceError, InsufficientDiskSpace, SwitchIsOff,
        CloudFileBroken, LocalIsNewer, CloudIsNewer, Equal, NotSure, JobDone
    }

    /// <summary>In plug-in mode the migrator is run by a product's plug-in; nothing starts it so here.</summary>
    public class PluginHelper
    {
        /// <summary>
        /// A single shared instance; IsPlugin is true only after PluginPath is set to a non-empty
        /// text.
        /// </summary>
        private static readonly PluginHelper s_plugin = new PluginHelper();

        public static PluginHelper GetMigPlugin() { return s_plugin; }

        public bool IsPlugin { get { return !string.IsNullOrEmpty(PluginPath); } }
        public string PluginPath { get; set; }
        public ZaldeLixVer FromVersion { get; set; }
        public ZaldeLixVer CurrentVersion { get; set; }
        public ZaldeLixMigrateContext.BasicProductInfo CurBasicPluginProductInfo { get; set; }

        public string ProductID(ZaldeLixVer ver, AppLanguage lan) { return ZaldeLixProductId.ProductID(ver, lan); }

        public string RegistryNameOfAppLan(AppLanguage lan) { return WelroVexApp.sLanguageNames[lan]; }
    }

    /// <summary>
    /// The settings migrator WelroVex.exe. Silent start, as ValvoVo runs it:
    /// WelroVex /product P /language L /operation SilentExport|SilentImport|Compare /filepath PACKAGE /feedback HWND
    /// </summary>
    public class WelroVexApp
    {
        public const int sMCResultReceived = 0x1001;
        public static readonly string sCompany = "EvnoTec";
        public static readonly string sSyncRecordName = "CSSyncPackFingerprint";
        /// <summary>
        /// Culture names for the languages. The indexer in RegistryNameOfAppLan throws for a
        /// language that is not listed.
        /// </summary>
        internal static readonly Dictionary<AppLanguage, string> sLanguageNames = new Dictionary<AppLanguage, string>
        {
            { AppLanguage.enu, "en-US" }, { AppLanguage.chs, "zh-CN" }, { AppLanguage.cht, "zh-TW" }
        };

        private static WelroVexApp s_app;

        public static WelroVexApp GetMigApp() { return s_app ?? (s_app = new WelroVexApp()); }

        public ZaldeLixMigrateContext MigrateContext { get; set; }
        public AppOperation Operation { get; set; }
        public bool Silent { get; set; }
        public string CurrentProduct { get; set; }
        public string CompanyName { get { return sCompany; } }
        public string ConfigProduct { get { return CurrentProduct; } }
        public string ProductFullDisplayName { get { return MigrateContext?.CurrentDisplayName ?? CurrentProduct; } }
        public AppLanguage CurrentLanguage { get; set; }
        public ZaldeLixVer CurrentVersion { get; set; }
        public ZaldeLixVer FromVersion { get; set; }
        public string FilePath { get; set; }
        public IntPtr Feedback { get; set; }

        [DllImport("user32.dll")]
        private static extern int PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [STAThread]
        public static int Main(string[] args)
        {
            WelroVexApp app = GetMigApp();
            SilentCallResult result = app.Run(args);
            // The result is posted first, so that it reaches the agent also when no one reads the output.
            if (app.Feedback != IntPtr.Zero)
                PostMessage(app.Feedback, sMCResultReceived, (IntPtr)(int)SilentCallResult.Unused, (IntPtr)(int)result);
            Console.WriteLine("{0}: {1}", app.Operation, result);
            if (app.MigrateContext != null) Console.WriteLine("log: {0}", app.MigrateContext.LogMedia.LogFile);
            // Only Exception, ParamError and ResourceError give exit code 1; every comparison
            // outcome, including NotSure, gives 0.
            return result == SilentCallResult.Exception || result == SilentCallResult.ParamError || result == SilentCallResult.ResourceError ? 1 : 0;
        }

        /// <summary>Reads "/name value" pairs; ParamError when the operation, product, language or file path is missing or unknown.</summary>
        public SilentCallResult Run(string[] args)
        {
            var opts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Arguments are read in pairs, and a pair whose first token lacks '/' is skipped
            // whole. A trailing unpaired argument is ignored, and a later repeat of a switch
            // replaces the earlier one.
            for (int i = 0; i + 1 < args.Length; i += 2)
                if (args[i].StartsWith("/")) opts[args[i].Substring(1)] = args[i + 1];
            string v;
            long hwnd;
            // The feedback handle is read before any validation, so even a ParamError is posted
            // back.
            if (opts.TryGetValue("feedback", out v) && long.TryParse(v, out hwnd)) Feedback = (IntPtr)hwnd;
            opts.TryGetValue("operation", out v);
            switch (v)
            {
                case "SilentExport": Operation = AppOperation.Export; break;
                case "SilentImport": Operation = AppOperation.Import; break;
                case "Compare": Operation = AppOperation.Compare; break;
                default: return SilentCallResult.ParamError;
            }
            // The parameter checks come before the context exists, so on ParamError no log file is
            // printed.
            Silent = true;
            string product, language, file;
            AppLanguage lan;
            if (!opts.TryGetValue("product", out product) || !opts.TryGetValue("language", out language) || !TryParseLanguage(language, out lan)
                || !opts.TryGetValue("filepath", out file) || string.IsNullOrEmpty(file))
                return SilentCallResult.ParamError;
            CurrentProduct = product;
            CurrentLanguage = lan;
            FilePath = file;
            // Both versions are the installed one, so these operations never migrate between
            // versions.
            CurrentVersion = FromVersion = InstalledVersion(product, lan);
            if (CurrentVersion == null) return SilentCallResult.ResourceError;
            MigrateContext = new ZaldeLixMigrateContext(sCompany, product, CurrentVersion, lan);
            try
            {
                switch (Operation)
                {
                    case AppOperation.Export: return SilentExport();
                    case AppOperation.Import: return SilentImport();
                    default: return Compare();
                }
            }
            catch (Exception e)
            {
                ExceptionHandlerUtility.HandleSysException(MigrateContext, e);
                return SilentCallResult.Exception;
            }
        }

        /// <summary>"en", "en-US" or an AppLanguage name.</summary>
        public static bool TryParseLanguage(string text, out AppLanguage lan)
        {
            // The enum names parse without case. Because && binds tighter than ||, a full culture
            // name always matches, while a bare language prefix maps only to enu or chs: "zh"
            // gives chs, never cht.
            if (Enum.TryParse(text, true, out lan)) return true;
            foreach (var kv in sLanguageNames)
                if (kv.Value.Equals(text, StringComparison.OrdinalIgnoreCase) || kv.Value.Split('-')[0].Equals(text, StringComparison.OrdinalIgnoreCase)
                    && kv.Key != AppLanguage.cht)
                { lan = kv.Key; return true; }
            return false;
        }

        /// <summary>The newest version of the product installed for the language (HKLM\Software\EvnoTec\P\year\lang), or null.</summary>
        public static ZaldeLixVer InstalledVersion(string product, AppLanguage lan)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\" + sCompany + "\\" + product))
            {
                if (key == null) return null;
                int year;
                // Only subkeys named as integers count, taken from the highest down; the first one
                // with a subkey named after the language enum wins.
                var years = key.GetSubKeyNames().Where(n => int.TryParse(n, out year)).Select(int.Parse).OrderByDescending(y => y);
                foreach (int y in years)
                    using (RegistryKey l = key.OpenSubKey(y + "\\" + lan))
                        if (l != null) return new ZaldeLixVer(y, product + "_" + y);
                return null;
            }
        }

        private string SyncRecord
        {
            // Registry.GetValue gives null when the key or the value is absent, so the first
            // Compare has no record of a last sync.
            get { return Registry.GetValue(MigrateContext.ZaldeLixProductRegistryRootEntry(CurrentVersion, CurrentLanguage), sSyncRecordName, null) as string; }
            set { Registry.SetValue(MigrateContext.ZaldeLixProductRegistryRootEntry(CurrentVersion, CurrentLanguage), sSyncRecordName, value); }
        }

        private void RunOem()
        {
            OEMHelper.ImportPath = FilePath;
            OEMHelper.StartExcute();
            OEMHelper.LogOemInfo();
        }

        /// <summary>Packs the profile into the package (written whole or not at all) and remembers its fingerprint.</summary>
        private SilentCallResult SilentExport()
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            Directory.CreateDirectory(dir);
            // The package is written to a side file and only then moved into place. If Pack
            // throws, an existing package is left untouched.
            string tmp = FilePath + ".tmp";
            string fingerprint;
            using (FileStream fs = File.Create(tmp))
                fingerprint = new ZwAppConfigZipFilePacker().Pack(fs);
            if (File.Exists(FilePath)) File.Delete(FilePath);
            File.Move(tmp, FilePath);
            RunOem();
            // The fingerprint is recorded only after the package is in place and the OEM step has
            // run.
            SyncRecord = fingerprint;
            return SilentCallResult.JobDone;
        }

        /// <summary>Distributes the package into the profile through 018's ZwAppConfigZipFileDistributor.</summary>
        private SilentCallResult SilentImport()
        {
            if (!File.Exists(FilePath)) return SilentCallResult.ResourceError;
            string fingerprint = ZwAppConfigZipFilePacker.ReadFingerprint(FilePath);
            // A package whose fingerprint cannot be read is reported as broken before anything is
            // distributed.
            if (fingerprint == null) return SilentCallResult.CloudFileBroken;
            bool ok = new EvviBex.ZwAppConfigZipFileDistributor(FilePath, new ProgressService()).Distribute();
            // The OEM step runs even when distribution failed, but the sync record is updated only
            // on success.
            RunOem();
            if (!ok) return SilentCallResult.Exception;
            SyncRecord = fingerprint;
            return SilentCallResult.JobDone;
        }

        /// <summary>
        /// Equal when the package holds what the profile would pack now; else the side that changed since the last
        /// export or import wins (LocalIsNewer / CloudIsNewer), NotSure when both or neither record says.
        /// No package: LocalIsNewer; an unreadable one: CloudFileBroken.
        /// </summary>
        private SilentCallResult Compare()
        {
            if (!File.Exists(FilePath)) return SilentCallResult.LocalIsNewer;
            string cloud = ZwAppConfigZipFilePacker.ReadFingerprint(FilePath);
            if (cloud == null) return SilentCallResult.CloudFileBroken;
            // Packing into Stream.Null gives the fingerprint of the current profile without
            // writing a file.
            string local = new ZwAppConfigZipFilePacker().Pack(Stream.Null);
            string last = SyncRecord;
            if (cloud == local) return SilentCallResult.Equal;
            // The package still matches the last sync, so only the profile changed; the reverse
            // case gives CloudIsNewer. With no record, or a record that matches neither, the
            // result is NotSure.
            if (last == cloud) return SilentCallResult.LocalIsNewer;
            if (last == local) return SilentCallResult.CloudIsNewer;
            return SilentCallResult.NotSure;
        }
    }
}
