using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace WelroVex.ManifestHandlers
{
    /// <summary>Rewrites the folders of the version migrated from to the current version's inside text settings files.</summary>
    internal static class VersionPathRewriter
    {
        public static int Rewrite(ZaldeLixMigrateContext ctx, string folder, string pattern)
        {
            var app = WelroVexApp.GetMigApp();
            if (ctx == null || !Directory.Exists(folder) || app.FromVersion == null || app.CurrentVersion == null) return 0;
            var pairs = MigrateFileUtility.GetCorrespondingFilePathOfCurrentVerTuple(ctx, app.FromVersion, app.CurrentVersion).Where(p => p.Item1 != p.Item2).ToList();
            int n = 0;
            foreach (string file in Directory.GetFiles(folder, pattern, SearchOption.AllDirectories))
            {
                string text = File.ReadAllText(file), old = text;
                foreach (var p in pairs) text = text.Replace(p.Item1, p.Item2);
                if (text != old) { File.WriteAllText(file, text); n++; }
            }
            return n;
        }
    }

    public static class ToolPaletteProfilesUpgradeHandler
    {
        /// <summary>Points the tool palette catalogs (.ztc) of a folder at the current version's folders.</summary>
        public static void ConvertZtcFilesToCurrentVersion(ZaldeLixMigrateContext ctx, string folder)
        {
            VersionPathRewriter.Rewrite(ctx, folder, "*.ztc");
        }
    }

    public static class PlotConfigUpgradeHandler
    {
        /// <summary>Points the plotter configurations (.pc3) of a folder at the current version's folders.</summary>
        public static void ConvertPlotConfigFilesToCurrentVersion(ZaldeLixMigrateContext ctx, string folder)
        {
            VersionPathRewriter.Rewrite(ctx, folder, "*.pc3");
        }
    }

    /// <summary>Copies a profile's files of one version to the current one, each file once.</summary>
    public class ZALDELIXProfilesMigrateHandlers
    {
        public static readonly string[] sToolPaletteSearchExts = { "*.png", "*.bmp", "*.jpg", "*.ico" };
        public static readonly string[] sFontShapeSearchExts = { "*.shx", "*.shp", "*.ttf" };
        public static readonly string[] sPatternSearchExts = { "*.pat" };
        public static readonly string[] sLinetypeSearchExts = { "*.lin" };
        public static readonly string[] sMLinetypeSearchExts = { "*.mln" };
        public static readonly string[] sIniTypeSetExts = { "*.ini" };
        public static readonly string[] sSystemColorSearchExts = { "*.acb" };

        private readonly HashSet<string> m_handled = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public XmlDocument targetMigrateFile;
        public Version m_ModVersion;
        public Version m_CurVer;
        /// <summary>A menu file whose content is merged into the migrated one.</summary>
        public string mergeCuixPath;

        /// <summary>The file when it has not been handled yet, else null.</summary>
        protected string GetUnhandledFileName(string file) { return m_handled.Contains(file) ? null : file; }

        protected void RecordFileHandled(string file) { m_handled.Add(file); }

        /// <summary>Copies the matching files that the current version doesn't have yet.</summary>
        protected void SearchAndCopyFiles(ZaldeLixMigrateContext ctx, string fromPath, string toPath, string[] exts, SearchOption so)
        {
            foreach (string ext in exts)
                foreach (string file in MigrateFileUtility.SearchFileByExtName(fromPath, ext, so))
                {
                    string name = GetUnhandledFileName(file);
                    if (name == null) continue;
                    MigrateFileUtility.SimpleFileCopyMigrate(name, Path.Combine(toPath, Path.GetFileName(name)), false);
                    RecordFileHandled(name);
                }
        }

        /// <summary>Definition files (patterns, line types): the definitions (*NAME lines with what follows) that the current file lacks are appended.</summary>
        protected void SimpleCombineMigrateToNewVersion(ZaldeLixMigrateContext ctx, string fromPath, string toPath, string[] exts, SearchOption so)
        {
            foreach (string ext in exts)
                foreach (string file in MigrateFileUtility.SearchFileByExtName(fromPath, ext, so))
                {
                    string dest = Path.Combine(toPath, Path.GetFileName(file));
                    if (!File.Exists(dest)) { MigrateFileUtility.CopyFile(file, dest, false); continue; }
                    var have = new HashSet<string>(File.ReadLines(dest).Where(l => l.StartsWith("*")).Select(l => l.Split(',')[0].Trim()), StringComparer.OrdinalIgnoreCase);
                    var add = new List<string>();
                    bool take = false;
                    foreach (string line in File.ReadLines(file))
                    {
                        if (line.StartsWith("*")) take = !have.Contains(line.Split(',')[0].Trim());
                        if (take) add.Add(line);
                    }
                    if (add.Count > 0) File.AppendAllLines(dest, add);
                }
        }

        /// <summary>Copies the palettes (pattern) of src to dest, keeping the sub-folders; with bNeedRemove dest holds only what was copied.</summary>
        protected bool ToolPalettesCombineMigrateHandler(ZaldeLixMigrateContext ctx, string src, FileType ft, string pattern, SearchOption so,
            string dest, bool bOverWrite, bool bNeedRemove, string initPath)
        {
            if (ctx == null || !ctx.MigrationConfig.HasFlag(ft) || !Directory.Exists(src)) return false;
            if (bNeedRemove)
                foreach (string f in Directory.GetFiles(dest, pattern, so)) File.Delete(f);
            foreach (string file in Directory.GetFiles(src, pattern, so))
            {
                string target = Path.Combine(dest, file.Substring(src.Length).TrimStart('\\', '/'));
                MigrateFileUtility.SimpleFileCopyMigrate(file, target, bOverWrite);
                RecordFileHandled(file);
            }
            return true;
        }

        /// <summary>The menu file: srcFile becomes destFile (named cuixName when destFile is a folder); a merge file's partial menus are added to it.</summary>
        public void CUIXPathHandler(ZaldeLixMigrateContext ctx, string srcFile, string destFile, string cuixName)
        {
            string target = Directory.Exists(destFile) ? Path.Combine(destFile, cuixName) : destFile;
            MigrateFileUtility.CopyFile(srcFile, target, true);
            if (string.IsNullOrEmpty(mergeCuixPath) || !File.Exists(mergeCuixPath)) return;
            var doc = System.Xml.Linq.XDocument.Load(target);
            var have = new HashSet<string>(doc.Root.Elements("PartialCuix").Select(e => (string)e.Attribute("File")), StringComparer.OrdinalIgnoreCase);
            foreach (var e in System.Xml.Linq.XDocument.Load(mergeCuixPath).Root.Elements("PartialCuix"))
                if (have.Add((string)e.Attribute("File"))) doc.Root.Add(new System.Xml.Linq.XElement(e));
            doc.Save(target);
        }
    }
}

namespace WelroVex.ManifestHandlers.ZaldelixMigrate
{
    /// <summary>Text settings files that are merged rather than replaced: entries of the old file that the new one lacks are added.</summary>
    public class ZALDELIXAdditionalFilesMigrater
    {
        public ZALDELIXAdditionalFilesMigrater(ZaldeLixVer handleVer, ZaldeLixMigrateContext ctx, ProgressService progressSvc) { }

        /// <summary>Command aliases ("AL, *COMMAND"): the old file's aliases that the new one lacks.</summary>
        public void MigrateToNewCommandAliasFile(ZaldeLixMigrateContext ctx, string srcFile, string destFile, bool bOverWrite, bool bKeepNew)
        {
            MergeLines(srcFile, destFile, l => l.Contains(",") && !l.TrimStart().StartsWith(";") ? l.Split(',')[0].Trim() : null, bKeepNew);
        }

        public void MigrateToNewSmartMouseFiles(ZaldeLixMigrateContext ctx, string srcFile, string destFile, bool bOverWrite)
        {
            MergeLines(srcFile, destFile, l => l.Contains("=") ? l.Split('=')[0].Trim() : null, !bOverWrite);
        }

        public void MigrateToNewXrefDisplayFiles(ZaldeLixMigrateContext ctx, string srcFile, string destFile, bool bOverWrite)
        {
            MergeLines(srcFile, destFile, l => l.Contains("=") ? l.Split('=')[0].Trim() : null, !bOverWrite);
        }

        /// <summary>Lines of src whose key dest lacks are added; with keepNew false src's lines replace dest's of the same key.</summary>
        private static void MergeLines(string src, string dest, Func<string, string> key, bool keepNew)
        {
            if (!File.Exists(src)) throw new ZwBase.FileNotExistsException("ZALDELIXAdditionalFilesMigrater", "Merge", src);
            if (!File.Exists(dest)) { MigrateFileUtility.CopyFile(src, dest, true); return; }
            var lines = File.ReadAllLines(dest).ToList();
            foreach (string line in File.ReadAllLines(src))
            {
                string k = key(line);
                if (k == null) continue;
                int i = lines.FindIndex(l => string.Equals(key(l), k, StringComparison.OrdinalIgnoreCase));
                if (i < 0) lines.Add(line);
                else if (!keepNew) lines[i] = line;
            }
            File.WriteAllLines(dest, lines);
        }
    }
}
