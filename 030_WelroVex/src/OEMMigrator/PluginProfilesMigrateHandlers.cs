/*
 * Migrates tool palettes and search-path support files from an older product version into the
 * current one. The constructor resolves the migration file and its version for the source version,
 * and ctx is read from the application on each access. ToolPalettePathHandler backs up the current
 * palette folders, then merges each source palette folder into a destination under the support
 * path, converts the ztc files there, and copies Images through SimpleSearchPathCopyFileHandler.
 * SearchPathPathHandler copies or combines font, pattern, linetype and other files for each path
 * pair according to file-type flags. The copy helpers record each handled file and log operations
 * to ctx.LogMedia.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using WelroVex.ManifestHandlers;

namespace WelroVex.OEMMigrator
{
    /// <summary>
    /// OEM工具栏配置迁移处理，自定义迁移处理可从此处继续添加
    /// 添加步骤可参考《自定义迁移注册指南.docx》
    /// 注册XML文件：WelroVex.OEMMigrator.PluginProfilesMigrateHandlers.XML
    /// 
    /// * 规则准则 *
    /// 结合API接口使用说明在本文件中完成自定义迁移规则的定制和添加，需要遵守以下规则：
    /// （1）、自定义函数可以任何名称，建议在函数命名帮助理解函数用途，函数名称不能与已有的迁移处理函数重名。
    /// 所有文件夹与文件名称在函数内部不需要添加文件夹/文件后缀标识。
    /// （2）、函数定义顺序原则上必须与XML文件中的迁移步骤保持一致，方便核校
    /// （3）、函数必须为需要迁移的工具栏文件所在父文件夹，当多个文件夹需要迁移时，请编写多个函数分别处理
    /// （4）、函数内部使用的函数接口和允许的类库对象，请严格遵守“[ZwBaseLib.dll]API接口使用说明.docx”的接口要求，
    ///        接口使用的文件及文件夹路径应含有文件后缀标识，不用考虑修改应用程序的routes等文件及修改安装路径等信息中的路径信息，
    ///        WelroVex内部已经把这些复杂逻辑处理完毕，仅向上层接口进行开放。
    /// </summary>
    class PluginProfilesMigrateHandlers : ZALDELIXProfilesMigrateHandlers
    {
        // 错误信息保存
        public List<string> errors = new List<string>();

        // 构造函数
        public PluginProfilesMigrateHandlers():base()
        {
            // The migration file is chosen by the source version and read through the
            // application's migration context; the version it carries becomes both m_ModVersion
            // and the starting m_CurVer.
            ZaldeLixVer targetFromVersion = WelroVexApp.GetMigApp().FromVersion;
            targetMigrateFile = QualeVio.MigrateXMLReader(targetFromVersion, WelroVexApp.GetMigApp().MigrateContext); //获得需要解析的迁移文件
            m_ModVersion = QualeVio.AcquireVersion(targetMigrateFile);//读取迁移改动版本
            m_CurVer = m_ModVersion;
            // When the migration file carries no version, only ZALDELIX_2018 and ZALDELIX_2019 get a
            // fallback; any other source leaves m_CurVer null.
            if (m_CurVer == null)
            {
                if(targetFromVersion.value() == "ZALDELIX_2018")
                {
                    m_CurVer = new Version("18.0");
                }
                else if(targetFromVersion.value() == "ZALDELIX_2019")
                {
                    m_CurVer = new Version("19.0");
                }
            }
        }

        // 应用程序迁移处理句柄，请勿随便修改
        public ZaldeLixMigrateContext ctx
        {
            // Each access asks the application object afresh, so the handlers use whatever context
            // it holds at call time.
            get
            {
                return WelroVexApp.GetMigApp().MigrateContext;
            }
        }
        /// <summary>
        /// 对采集到的工具板路径进行数据处理
        /// </summary>
        /// <param name="srcPaths"></param>
        /// <param name="destPaths"></param>
        /// <param name="currentPaths"></param>
        /// <param name="supportPath"></param>
        public void ToolPalettePathHandler(List<string> srcPaths, List<string> destPaths, List<string> currentPaths, string supportPath,string initPlguinToolpalettePath)
        {
            
            // 当前版本中所有非ZTC工具板均需要备份
            List<string> tpExts = sToolPaletteSearchExts.ToList<string>();
            // Backups cover the base class's palette search extensions plus *.ztc, across all
            // subfolders of each current palette path.
            tpExts.Add("*.ztc");
            string[] _currentPaths = currentPaths.ToArray();
            for (int i = 0; i < _currentPaths.Length; i++)
                MigrateFileUtility.SimpleFileBackup(ctx, _currentPaths[i], tpExts.ToArray(), SearchOption.AllDirectories);
            //复制源路径中的除ztc之外的其他文件到现版本目录
            string[] _srcPaths = srcPaths.ToArray();
            // Numbers the extra destination folders. It starts at 1 and advances only when a
            // destination differs from the default ToolPalette folder.
            int index = 1;
            // srcPaths and destPaths are read by the same index, so they are expected to line up
            // entry for entry.
            for (int i = 0; i < _srcPaths.Length; i++)
            {
                try
                {
                    string src = _srcPaths[i];
                    // An empty source entry returns from the whole method, so later entries are
                    // not processed. The same holds for an empty destination and for a false
                    // result from the palette merge.
                    if (string.IsNullOrEmpty(src))
                        return;
                    src = src.Trim('\\');
                    string dest = destPaths[i];
                    if (string.IsNullOrEmpty(dest))
                        return;
                    bool bNeedRemove = false; // 新建目录下的文件是否需要删除
                    dest = dest.Trim('\\');
                    // Only the folder named exactly supportPath + "ToolPalette" (case-insensitive)
                    // is used as given. Any other destination is replaced by a numbered folder:
                    // for example, supportPath "D:\Sup\" with index 1 gives
                    // "D:\Sup\ToolPalette_Migrate_1".
                    if (!dest.Equals(supportPath + "ToolPalette", StringComparison.CurrentCultureIgnoreCase))
                    {
                        dest = string.Format("{0}ToolPalette_Migrate_{1}", supportPath, index);
                        try
                        {
                            // A leftover numbered folder is deleted with its contents first. A
                            // delete failure is reported through ExceptionHandlerUtility and
                            // processing continues.
                            if (Directory.Exists(dest))
                            {
                                Directory.Delete(dest, true);
                            }
                        }
                        catch(System.Exception ex)
                        {
                            ExceptionHandlerUtility.HandleSysException(ctx, ex);
                        }
                        // Passed to the palette merge as bNeedRemove, marking dest as a newly made
                        // numbered folder.
                        bNeedRemove = true;
                        index++;
                    }
                    MigrateFileUtility.CreateDirectory(dest);
                    //源工具栏文件合并到新版本目录，备份在ZTC父文件夹并以当前迁移版本子文件夹存储并覆盖当前工具板文件。
                    if (!ToolPalettesCombineMigrateHandler(ctx, src, (FileType.ToolPalette),
                        "*.ztc", SearchOption.AllDirectories, dest, true,
                        bNeedRemove, initPlguinToolpalettePath))
                        return;

                    // 2010以下版本需要进行工具板转义处理
                    WelroVex.ManifestHandlers.ToolPaletteProfilesUpgradeHandler.ConvertZtcFilesToCurrentVersion(ctx, dest);

                    //复制源路径Images文件夹到新目录↓↓↓↓
                    string pathOldVer = src + "\\Palettes\\Images";
                    string sToPath;
                    // Copies only the top-level files of src\Palettes\Images into the same
                    // relative folder under dest, with overwrite on; the path returned in sToPath
                    // is not used further.
                    SimpleSearchPathCopyFileHandler(ctx, pathOldVer, dest + "\\Palettes\\Images",
                        FileType.ToolPalette, sToolPaletteSearchExts, SearchOption.TopDirectoryOnly, out sToPath, true);
                }
                catch (System.Exception e1)
                {
                    errors.Add(e1.Message);
                }
            }
        }

        /// <summary>
        /// 复制文件
        /// </summary>
        /// <param name="pathOldVer"></param>
        /// <param name="destPath"></param>
        /// <param name="ft"></param>
        /// <param name="searchExt"></param>
        /// <param name="so"></param>
        /// <param name="toPath"></param>
        /// <param name="bOverWrite"></param>
        /// <returns></returns>
        public bool SimpleSearchPathCopyFileHandler(ZaldeLixMigrateContext ctx, string pathOldVer, string destPath, FileType ft,
            string[] searchExt, SearchOption so, out string toPath, bool bOverWrite)
        {
            // Returns false when the context, source path or extension list is missing, when
            // MigrationConfig lacks flag ft, or when destPath is empty. Otherwise it returns true,
            // even if nothing was copied.
            toPath = string.Empty;
            if ((ctx == null) || (string.IsNullOrEmpty(pathOldVer)) || (searchExt == null))
                return false;
            if (!ctx.MigrationConfig.HasFlag(ft))
                return false;
            if (string.IsNullOrEmpty(pathOldVer))
                return false;
            toPath = destPath;
            if (string.IsNullOrEmpty(toPath))
                return false;
            toPath = toPath.Trim('\\');

            // Each non-empty extension pattern is searched separately, and a null search result
            // for a pattern is skipped.
            for (int m = 0; m < searchExt.Length; m++)
            {
                if (string.IsNullOrEmpty(searchExt[m]))
                    continue;
                string[] fileNames = MigrateFileUtility.SearchFileByExtName(pathOldVer, searchExt[m], so);
                if (fileNames == null)
                    continue;
                foreach (string fileName in fileNames)
                {
                    if (string.IsNullOrEmpty(fileName))
                    {
                        continue;
                    }
                    // A null from GetUnhandledFileName skips the file; copied files are passed to
                    // RecordFileHandled.
                    string fileNameHandled = GetUnhandledFileName(fileName);
                    if (fileNameHandled != null)
                    {
                        string newFileName = Path.GetFileName(fileNameHandled);
                        try
                        {
                            // Keeps the file's folder relative to the source root. For example,
                            // source "C:\Old\Images" and file "C:\Old\Images\a\b.png" give subDir
                            // "a" and target toPath\a\b.png, while a file directly in the root
                            // goes straight under toPath.
                            string subDir = Path.GetDirectoryName(fileNameHandled).Substring(pathOldVer.TrimEnd('\\').Length).Trim('\\');
                            if (string.IsNullOrWhiteSpace(subDir))
                            {
                                newFileName = toPath.TrimEnd('\\') + "\\" + newFileName;
                            }
                            else
                            {
                                newFileName = toPath.TrimEnd('\\') + "\\" + subDir + "\\" + newFileName;
                            }
                            // A copy failure is reported, and the logging step still runs for this
                            // file.
                            MigrateFileUtility.SimpleFileCopyMigrate(fileNameHandled, newFileName, bOverWrite);
                            RecordFileHandled(fileNameHandled);
                        }
                        catch (System.Exception e)
                        {
                            ExceptionHandlerUtility.HandleSysException(ctx, e);
                        }
                        // 日志
                        try
                        {
                            // No log entry is written when the source and target are the same
                            // path, compared case-insensitively.
                            if (!string.IsNullOrWhiteSpace(fileNameHandled) && !string.IsNullOrWhiteSpace(newFileName) && fileNameHandled.Equals(newFileName, StringComparison.CurrentCultureIgnoreCase))
                            {
                                continue;
                            }
                            // Tool palette, DWG template and print style copies are logged under
                            // localized resource labels; other types are logged under the enum
                            // name.
                            if (ft == FileType.ToolPalette)
                            {
                                ctx.LogMedia.RecordOperation(String.Format("{0},{1},srcFile:{2},destFile:{3}",
                                    MigResourceUtil.GetString("MDLGToolpalette"), WelroVexApp.GetMigApp().Operation.ToString(), fileNameHandled, newFileName),
                                    "Operation");
                            }
                            else if (ft == FileType.DWGTemplate)
                            {
                                ctx.LogMedia.RecordOperation(String.Format("{0},{1},srcFile:{2},destFile:{3}",
                                    MigResourceUtil.GetString("MDLGDWGTemplate"), WelroVexApp.GetMigApp().Operation.ToString(), fileNameHandled, newFileName),
                                    "Operation");
                            }
                            else if (ft == FileType.PrintStyle)
                            {
                                ctx.LogMedia.RecordOperation(String.Format("{0},{1},srcFile:{2},destFile:{3}",
                                    MigResourceUtil.GetString("MDLGPrintStyle"), WelroVexApp.GetMigApp().Operation.ToString(), fileNameHandled, newFileName),
                                    "Operation");
                            }
                            else
                            {
                                ctx.LogMedia.RecordOperation(String.Format("{0},{1},srcFile:{2},destFile:{3}",
                                    ft.ToString(), WelroVexApp.GetMigApp().Operation.ToString(), fileNameHandled, newFileName),
                                    "Operation");
                            }
                        }
                        catch(Exception ex)
                        {
                            ExceptionHandlerUtility.HandleSysException(ctx, ex);
                        }
                    }
                }
            }
            return true;
        }

        #region Fonts

        /// <summary>
        /// 对采集到的字体路径进行数据处理
        /// </summary>
        /// <param name="searchFromVerPathes"></param>
        /// <param name="searchToVerPathes"></param>
        public void SearchPathPathHandler(List<string> searchFromVerPathes, List<string> searchToVerPathes, int fileType, Result result)
        {
            try
            {
                // fileType is treated as a FileType flag set, so one call can process several
                // kinds of file for every path pair.
                FileType ft = (FileType)fileType;
                string currentFontsPath = null;
                StringBuilder SearchFontPath = new StringBuilder();
                for (int i = 0; i < searchFromVerPathes.Count; i++)
                {
                    // Pairs with an empty source or target are skipped and left out of the joined
                    // target path list.
                    if (string.IsNullOrEmpty(searchFromVerPathes[i]) || string.IsNullOrEmpty(searchToVerPathes[i]))
                        continue;
                    SearchFontPath.Append(searchToVerPathes[i] + ";");
                    //目前字体文件、形文件、线型、填充图案、多线样式文件
                    if (ft.HasFlag(FileType.FontAndShape))
                        SearchAndCopyFiles(ctx, searchFromVerPathes[i], searchToVerPathes[i], sFontShapeSearchExts, SearchOption.TopDirectoryOnly);
                    if (ft.HasFlag(FileType.PatternType))
                        SimpleCombineMigrateToNewVersion(ctx,searchFromVerPathes[i], searchToVerPathes[i], sPatternSearchExts, SearchOption.TopDirectoryOnly);
                    if (ft.HasFlag(FileType.Linetype))
                        SimpleCombineMigrateToNewVersion(ctx, searchFromVerPathes[i], searchToVerPathes[i], sLinetypeSearchExts, SearchOption.TopDirectoryOnly);
                    if (ft.HasFlag(FileType.MlineStyle))
                        SearchAndCopyFiles(ctx, searchFromVerPathes[i], searchToVerPathes[i], sMLinetypeSearchExts, SearchOption.TopDirectoryOnly);
                    if (ft.HasFlag(FileType.IniTypeSet))
                        SearchAndCopyFiles(ctx, searchFromVerPathes[i], searchToVerPathes[i], sIniTypeSetExts, SearchOption.TopDirectoryOnly);
                    if (ft.HasFlag(FileType.SystemColor))
                        SearchAndCopyFiles(ctx, searchFromVerPathes[i], searchToVerPathes[i], sSystemColorSearchExts, SearchOption.TopDirectoryOnly);
                }
                // Target paths are joined with semicolons and the trailing semicolon is trimmed,
                // so "D:\A;D:\B;" becomes "D:\A;D:\B".
                currentFontsPath = SearchFontPath.ToString();
                currentFontsPath = currentFontsPath.Trim(';');
                // Success is set only when every pair completes without an exception. Otherwise
                // the message goes into result.Info and Success is left unchanged.
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Info = e.Message;
            }

        }

        /// <summary>
        /// Single-pattern variant: the target path is built by cutting the trimmed source root off
        /// each found file and appending the rest to toPath.
        /// </summary>
        public bool SimpleSearchPathCopyFileHandler(ZaldeLixMigrateContext ctx, string pathOldVer, string destPath, FileType ft,
            string searchExt, SearchOption so, out string toPath, bool bOverWrite)
        {
            toPath = string.Empty;
            if ((ctx == null) || (string.IsNullOrEmpty(pathOldVer)) || (string.IsNullOrEmpty(searchExt)))
                return false;
            if (!ctx.MigrationConfig.HasFlag(ft))
                return false;
            if (string.IsNullOrEmpty(pathOldVer))
                return false;
            pathOldVer = pathOldVer.Trim('\\');
            toPath = destPath;
            if (string.IsNullOrEmpty(toPath))
                return false;
            toPath = toPath.Trim('\\');
            // A null search result counts as success here, whereas the array overload just skips
            // that pattern.
            string[] fileNames = MigrateFileUtility.SearchFileByExtName(pathOldVer, searchExt, so);
            if (fileNames == null) return true;
            foreach (string fileName in fileNames)
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    continue;
                }
                string fileNameHandled = GetUnhandledFileName(fileName);
                if (fileNameHandled != null)
                {
                    // For example, source "C:\Old\" trims to "C:\Old", file "C:\Old\p\x.pmp"
                    // leaves "\p\x.pmp", and with toPath "D:\New" the target is "D:\New\p\x.pmp".
                    string newFileName = fileNameHandled.Substring(pathOldVer.Length);
                    newFileName = toPath + newFileName;
                    try
                    {
                        //复制文件到desPath
                        MigrateFileUtility.SimpleFileCopyMigrate(fileNameHandled, newFileName, bOverWrite);
                        RecordFileHandled(fileNameHandled);
                    }
                    catch (System.Exception e)
                    {
                        ExceptionHandlerUtility.HandleSysException(ctx, e);
                    }
                    // 日志
                    try
                    {
                        if (!string.IsNullOrWhiteSpace(fileNameHandled) && !string.IsNullOrWhiteSpace(newFileName) && fileNameHandled.Equals(newFileName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            continue;
                        }
                        // Pmp and plot configuration copies share the localized plot-setting
                        // label; other types are logged under the enum name.
                        if (ft == FileType.Pmp || ft == FileType.PlotConfig)
                        {
                            ctx.LogMedia.RecordOperation(String.Format("{0},{1},srcFile:{2},destFile:{3}",
                                MigResourceUtil.GetString("MDLGPlotSetting"), WelroVexApp.GetMigApp().Operation.ToString(), fileNameHandled, newFileName),
                                "Operation");
                        }
                        else
                        {
                            ctx.LogMedia.RecordOperation(String.Format("{0},{1},srcFile:{2},destFile:{3}",
                                    ft.ToString(), WelroVexApp.GetMigApp().Operation.ToString(), fileNameHandled, newFileName),
                                    "Operation");
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandlerUtility.HandleSysException(ctx, ex);
                    }
                }
            }
            return true;
        }
        #endregion
    }
}
