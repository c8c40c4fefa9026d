/*
 * Applies a migration manifest to the local install by extracting packed support files from a zip
 * distributor and writing the matching settings to the registry. After construction,
 * InitializeHandlers must run to bind one begin handler to each known profile path, choosing
 * between a distributing handler and one that strips sub-elements, depending on the flags in the
 * distributor's migration config. It also binds a list of paths to a line handler that does
 * nothing. Each distributing handler picks a target folder and passes it to
 * DistributeFileWithHintMsg, which extracts the files through DistributLogic and then writes the
 * element to the registry. Errors during extraction or registry writes go to the distributor's
 * HandleSysException instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using WelroVex; 
using WelroVex.Distributor;
using WelroVex.ManifestHandlers;
using ZwXML;
using ZwXMLWin; 
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;


namespace EvviBex
{
    /// <summary>
    /// Manifest handler whose only state is the distributor that supplies the migrate context,
    /// target version, language and exception handling.
    /// </summary>
    public class DistributManifestHandler : ZALDELIXMigrateManifestHandlerBase
    { 
        /// <summary>
        /// Set once in the constructor and read by every handler to find the config flags, folders
        /// and error reporting.
        /// </summary>
        private ZwAppConfigZipFileDistributorBase m_distributor;
        /// <summary>
        /// The base receives a profile XML path comparer and the two static default handlers, which
        /// serve any element without a path-specific handler.
        /// </summary>
        public DistributManifestHandler(ZwAppConfigZipFileDistributorBase distributor,
            ProgressService ProgressSvc)
            : base(new ProfileXMLPathComparer(), ProgressSvc,
            DefaultBeginElmHandler, DefaultManifestHandler)
        { 
            m_distributor = distributor;
        }

        /// <summary>
        /// Default begin handler: it does nothing, so elements without a specific begin handler are
        /// left as they are.
        /// </summary>
        protected static void DefaultBeginElmHandler(ZaldeLixMigrateContext ctx, Element elm, XMLPath xPath) {
        
        }
        /// <summary>
        /// Default manifest handler: it writes the element under the current product profile
        /// registry entry for the context's version and language.
        /// </summary>
        protected static void DefaultManifestHandler(ZaldeLixMigrateContext ctx, Element elm, XMLPath xPath) {
            Element r = elm;
            MigrateRegistryUtility.WriteRegistry(ctx, r,
                ctx.ZaldeLixProductProfileRegistryEntry(ctx.CurrentVersion, ctx.CurrentLanguage));
        }


        /// <summary>
        /// Read from the global migration application object on every access rather than from the
        /// distributor.
        /// </summary>
        public override ZaldeLixVer CurrentVersion
        {
            get { return WelroVexApp.GetMigApp().CurrentVersion; }
        }

        public override ZaldeLixVer FromVersion
        {
            get { return WelroVexApp.GetMigApp().FromVersion; }
        }

        /// <summary>
        /// Must run before the manifest is walked. Each file category maps to a profile path, and
        /// the flag for that category selects which handler is bound to it.
        /// </summary>
        public override void InitializeHandlers()
        {  
            FileType migConfig = m_distributor.MigrateContext.MigrationConfig;
            if (migConfig.HasFlag(FileType.ToolPalette))
            {//1. Find ToolPalettePath element, distribute files in the value
                AddElmBeginHandler(ProfilePathes.sToolPalettePath, this.HandleToolPaletteDistributing);  
            }
            else{
                // Unselected categories are still bound, to a handler that removes the element's
                // sub-elements, so their packed file entries are not processed.
                AddElmBeginHandler(ProfilePathes.sToolPalettePath, this.EatSubElmHandler);
            }
            if (migConfig.HasFlag(FileType.PlotConfigFile))
            {//2. Find ConfigName element, distribute plot config files in the value.
                AddElmBeginHandler(ProfilePathes.sPlotConfigPath, this.HandlePlotConfigDistributing ); 
            }
            else{
                AddElmBeginHandler(ProfilePathes.sPlotConfigPath, this.EatSubElmHandler);
            }

            if (migConfig.HasFlag(FileType.PMP))
            {//3. Find PMPConfigName element, distribute files in the value. 
                AddElmBeginHandler(ProfilePathes.sPMPPath, this.HandlePMPDistributing  );   
            }else{
                AddElmBeginHandler(ProfilePathes.sPMPPath, this.EatSubElmHandler);
            }

            if (migConfig.HasFlag(FileType.PrintStyleFile))
            {//4. Find PrinterStyleSheetDir element, distribute files in the value.  
                AddElmBeginHandler(ProfilePathes.sPrintStylePath, this.HandlePrintStyleDistributing  );
            }else{
                AddElmBeginHandler(ProfilePathes.sPrintStylePath, this.EatSubElmHandler);
            }
            
            // The search path carries several file kinds, so it is distributed if any one of six
            // flags is set. HandleFilesInSearchPath later filters each file by its own flag.
            if (migConfig.HasFlag(FileType.Shape) || migConfig.HasFlag(FileType.Patten)
                || migConfig.HasFlag(FileType.MultilineStyle)
                || migConfig.HasFlag(FileType.Linetype) 
                || migConfig.HasFlag(FileType.CustomDictionary)
                || migConfig.HasFlag(FileType.GradientFile)
                 
            )
            {//5. Distribute the subfiles of element named SearchPath else only the value
                AddElmBeginHandler(ProfilePathes.sSearchPathPath, this.HandleSearchPathDistributing);
            }else{
                AddElmBeginHandler(ProfilePathes.sSearchPathPath, this.EatSubElmHandler);
            }
            
            if (migConfig.HasFlag(FileType.FontMappingFile))
            {//6. Distribute the files in subelements' value, and of element named FontMappingFile
                AddElmBeginHandler(ProfilePathes.sFontMapPath, this.HandleFontMapDistributing  );
            }else{
                AddElmBeginHandler(ProfilePathes.sFontMapPath, this.EatSubElmHandler);
            }
            if (migConfig.HasFlag(FileType.CADTemplate))
            {//7. Distribute the files in subelements' value of element TemplateFileDir  
                AddElmBeginHandler(ProfilePathes.sTemplatePath, this.HandleTemplateDistributing);
            }else{
                AddElmBeginHandler(ProfilePathes.sTemplatePath, this.EatSubElmHandler);
            }
            if (migConfig.HasFlag(FileType.PlotStampFile))
            {//8. Distribute the files in subelements' value of element named PlogStampFile
                AddElmBeginHandler(ProfilePathes.sPlogStampPath, this.HandlePlotStampDistributing  );
            }else{
                AddElmBeginHandler(ProfilePathes.sPlogStampPath, this.EatSubElmHandler);
            }
            
            if (migConfig.HasFlag(FileType.CusFile))
            {//9. Distribute the files in value of element DCTCUSTPath
                AddElmBeginHandler(ProfilePathes.sDCTCUSTPath, this.HandleDCTCUSTPathDestributing  );
            }else{
                AddElmBeginHandler(ProfilePathes.sDCTCUSTPath, this.EatSubElmHandler);
            }
            if (migConfig.HasFlag(FileType.MainCuiFile))
            {//10. Distribute the files in value of element CUIPath, except "Main". But never mind it because "Main" is always exported within .ocf file.
                AddElmBeginHandler(ProfilePathes.sCUIXPath, this.HandleCUIXPathDestributing);

                // The STD CUI path is derived from the text of the main CUI path. For example, a
                // path containing "MainCuiFile" gets a second, "STDMainCuiFile" path, which uses
                // the same handler.
                string cuiPath = ProfilePathes.sCUIXPath.ToString();
                string stdcuiPath = cuiPath.Replace("MainCuiFile", "STDMainCuiFile");
                // If the replacement changed nothing, the path has no "MainCuiFile" segment, and a
                // second handler would only duplicate the first.
                if (!stdcuiPath.Equals(cuiPath))
                {
                    // Stores the derived path in the shared static ProfilePathes field, so later
                    // readers of sSTDCUIXPath see this value.
                    ProfilePathes.sSTDCUIXPath = new  XMLPath(stdcuiPath);
                    AddElmBeginHandler(ProfilePathes.sSTDCUIXPath, this.HandleCUIXPathDestributing);
                }
            }else{
                AddElmBeginHandler(ProfilePathes.sCUIXPath, this.EatSubElmHandler);
            }
            if (migConfig.HasFlag(FileType.ProfileStorageFiles))
            {//11. Distribute the files of element named ProfileStorageSettings
                AddElmBeginHandler(ProfilePathes.sProfileStoragePath, this.HandleProfileStorageDistributing  );
            }else{
                AddElmBeginHandler(ProfilePathes.sProfileStoragePath, this.EatSubElmHandler);
            }
            if (migConfig.HasFlag(FileType.REGTOOL))
            {//12. Distribute the file(s) of element named ReToolFile and ReTool3File
                AddElmBeginHandler(ProfilePathes.sRegisteredToolsPath, this.HandleRegisteredToolsDistributing  );
            }else{
                AddElmBeginHandler(ProfilePathes.sRegisteredToolsPath, this.EatSubElmHandler);
            }
             


            // These paths get a line handler that does nothing, so the manifest processing takes
            // no action for their lines.
            ManifastItemHandler handler = this.IgnorePathHandler;
            AddElmLineHandler(ProfilePathes.sHelpPath, handler);
            AddElmLineHandler(ProfilePathes.sApploadHistoryPath, handler);
            AddElmLineHandler(ProfilePathes.sPlotSpoolerPath, handler);
            AddElmLineHandler(ProfilePathes.sTempPrefixPath, handler);
            AddElmLineHandler(ProfilePathes.sAppLoadMainDlgPath, handler);
            AddElmLineHandler(ProfilePathes.sMlnStyleInitPath, handler);
            AddElmLineHandler(ProfilePathes.sDwgFileDlgInitPath, handler);
            AddElmLineHandler(ProfilePathes.sSelectFileInitPath, handler);
            AddElmLineHandler(ProfilePathes.sLoadFileDlgInitPath, handler);
            AddElmLineHandler(ProfilePathes.sRibbonUIFilePath, handler);
            AddElmLineHandler(ProfilePathes.sImageCacheSearchPath, handler);
            AddElmLineHandler(ProfilePathes.sImageCachePath, handler);
            AddElmLineHandler(ProfilePathes.sLogFilePath, handler);
            AddElmLineHandler(ProfilePathes.sAutoSavePath, handler);
            AddElmLineHandler(ProfilePathes.sXrefPath, handler);
            AddElmLineHandler(ProfilePathes.sPlotLogPath, handler);
            AddElmLineHandler(ProfilePathes.sColorBookPath, handler);
            AddElmLineHandler(ProfilePathes.sPlotToFilePath, handler);
            AddElmLineHandler(ProfilePathes.sZaldeLixLogFilePath, handler);
            AddElmLineHandler(ProfilePathes.sAppPlusFilePath, handler);
            AddElmLineHandler(ProfilePathes.sCustomIconsPathPath, handler);
            AddElmLineHandler(ProfilePathes.sEnterpriseCuiFilePath, handler);
        }

        /// <summary>
        /// Strips all sub-elements so that nothing nested under the element is processed later. A
        /// null element is ignored.
        /// </summary>
        protected void EatSubElmHandler(ZaldeLixMigrateContext ctx, Element elm, XMLPath xPath)
        {
            if (elm != null)
                elm.RemoveAllSubElement();
        }


        protected void IgnorePathHandler(ZaldeLixMigrateContext ctx, Element elm, XMLPath xPath)
        { 
        }
        /// <summary>
        /// When isAppend is true, the flag is passed on to the registry utility; the tool palette
        /// handler uses this.
        /// </summary>
        protected void WriteRegistry(ZaldeLixMigrateContext ctx, Element elm, bool isAppend = false)
        {
            MigrateRegistryUtility.WriteRegistry(ctx, elm,
                ctx.ZaldeLixProductProfileRegistryEntry(ctx.CurrentVersion, ctx.CurrentLanguage), isAppend);
        }
        /// <summary>
        /// Shared routine behind every distributing handler. It reports progress, extracts the
        /// element's packed files into the default folder, and then writes the element to the
        /// registry. Nothing is extracted or written when the element has no sub-elements. bIsFile
        /// and fileHandler are passed through to DistributLogic.DistributeFiles.
        /// </summary>
        protected void DistributeFileWithHintMsg(ZaldeLixMigrateContext ctx, Element elm, XMLPath xPath
            , string defaultDistributePath, string prMsg, string hintMsg, bool bIsFile,
            HandlePackedFileDelegate fileHandler,bool isAppend = false)
        {
            if (ctx == null || elm == null) return;

            // The progress message is sent even when there turn out to be no sub-elements to
            // distribute.
            this.ProgressSvc.Notify(prMsg);
            if ((elm.SubElements != null) && (elm.SubElements.Count > 0))
            {
                try
                {
                    //Distribute sub files
                    DistributLogic.DistributeFiles(m_distributor, elm, hintMsg, bIsFile, true, defaultDistributePath, fileHandler);

                    //Write registry
                    WriteRegistry(ctx, elm,isAppend);
                }
                catch (Exception ex)
                {
                    // An extraction failure skips the registry write for this element but does not
                    // stop the rest of the manifest.
                    m_distributor.HandleSysException(ex);
                }
            }
        }
        /// <summary>
        /// Tool palette files go into a "ToolPalette" folder under the support path, and the
        /// registry write uses append mode.
        /// </summary>
        protected void HandleToolPaletteDistributing(ZaldeLixMigrateContext ctx, Element elm, XMLPath xPath)
        {//1. Find ToolPalettePath element, distribute files in the value
            if (ctx == null || elm == null) return;

            // The flag is checked again against the context passed in, not against the
            // distributor's config that InitializeHandlers read.
            if (ctx.MigrationConfig.HasFlag(FileType.ToolPalette))
            {
                DistributeFileWithHintMsg(
                    ctx, elm, xPath
                    , ctx.SupportPath(m_distributor.Version, m_distributor.Language) + "\\ToolPalette",
                    string.Format(MigResourceUtil.GetString("ImportingFiles"), MigResourceUtil.GetString("MDLGToolpalette")),
                    "tool palette files", false, null, true);//Get files of tool palette from zip file
            }
        }
        protected void HandlePlotConfigDistributing(ZaldeLixMigrateContext ctx, Element elm, XMLPath xPath)
        {
            if (ctx == null || elm == null) return;

            if (ctx.MigrationConfig.HasFlag(FileType.PlotConfigFile))
            {//2. Find ConfigName element, distribute plot config files in the value. 

                DistributeFileWithHintMsg(
                    ctx, elm, xPath
                    , ctx.PlottersPath(m_distributor.Version, m_distributor.Language)
                    , string.Format(MigResourceUtil.GetString("ImportingFiles")
                    , MigResourceUtil.GetString("MDLGPlotSetting"))
                    , "plotter file", false, null);
            }
        }
        protected void HandlePMPDistributing(ZaldeLixMigrateContext ctx, Element elm, XMLPath xPath)
        {
            if (ctx == null || elm == null) return;

            if (ctx.MigrationConfig.HasFlag(FileType.PMP))
            {//3. Find PMPConfigName element, distribute files in the value. 
                DistributeFileWithHintMsg(
                    ctx, elm, xPath
                    , ctx.PmpPath(m_distributor.Version, m_distributor.Language)
                    , string.Format(MigResourceUtil.GetString("ImportingFiles")
                    , MigResourceUtil.GetString("MDLGPlotSetting"))
                    , "PMP file", false, null);
            } 
        }
        protected void HandlePrintStyleDistributing(ZaldeLixMigrateContext ctx, Element elm, XMLPath xPath)
        {
            if (ctx == null || elm == null) return;
            if (ctx.MigrationConfig.HasFlag(FileType.PrintStyleFile))
            {//4. Find PrinterStyleSheetDir element, distribute files in the value. 
                DistributeFileWithHintMsg(
                    ctx, elm, xPath
                    , ctx.PrintstylePath(m_distributor.Version, m_distributor.Language)
                    , string.Format(MigResourceUtil.GetString("ImportingFiles")
                    , MigResourceUtil.GetString("MDLGPrintStyle"))
                    , "print style file", false, null);
            }  
        }
        /// <summary>
        /// Callback used by the search path handler. For each sub-element value whose extension
        /// belongs to a selected file kind, it copies the extracted file from the distributor's
        /// source location into finalDir. Values without an extension, and unlisted extensions, are
        /// skipped.
        /// </summary>
        protected void HandleFilesInSearchPath(Element valElm, bool bIsFileName, string originalDir, string finalDir)
        {
            if (valElm != null)
            {
                if (valElm.SubElements != null)
                {
                    foreach (KeyValuePair<string, Element> subItem in valElm.SubElements)
                    {
                        Element elm = subItem.Value;

                        if (elm != null && !string.IsNullOrEmpty(elm.Value))
                        {
                            // The extension decides the category. For example, "x.pat" is copied
                            // only when the Patten flag is set, and "x.txt" is always skipped.
                            string fileExt = System.IO.Path.GetExtension(elm.Value); 
                            if (!string.IsNullOrEmpty(fileExt))
                            {
                                if (fileExt.Equals(".shx", StringComparison.CurrentCultureIgnoreCase)
                                    || fileExt.Equals(".shp", StringComparison.CurrentCultureIgnoreCase))
                                {//Shape file
                                    if (!m_distributor.MigrateContext.MigrationConfig.HasFlag(FileType.Shape))
                                        continue;
                                }else if (fileExt.Equals(".pat", StringComparison.CurrentCultureIgnoreCase))
                                {//Pat file
                                    if (!m_distributor.MigrateContext.MigrationConfig.HasFlag(FileType.Patten))
                                        continue;
                                }else if (fileExt.Equals(".lin", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    if (!m_distributor.MigrateContext.MigrationConfig.HasFlag(FileType.Linetype))
                                        continue;
                                }
                                else if (fileExt.Equals(".acb", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    if (!m_distributor.MigrateContext.MigrationConfig.HasFlag(FileType.GradientFile))
                                        continue;
                                }
                                else if (fileExt.Equals(".mln", StringComparison.CurrentCultureIgnoreCase))
                                {//Mln file
                                    if (!m_distributor.MigrateContext.MigrationConfig.HasFlag(FileType.MultilineStyle))
                                        continue;
                                }else if (fileExt.Equals(".ini", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    if (!m_distributor.MigrateContext.MigrationConfig.HasFlag(FileType.CustomDictionary))
                                        continue;
                                }
                                else
                                {
                                    continue;
                                }

                                // If bIsFileName is true, the value is treated as a file name and
                                // rebased onto finalDir. Otherwise the part of the value under
                                // originalDir is replaced with finalDir.
                                string targetFile = bIsFileName
                                    ? DistributLogic.ReplacePath(elm.Value, finalDir)
                                    : DistributLogic.ReplacePath(originalDir, elm.Value, finalDir);
                                string sourceFile = DistributLogic.GetSourceFileLocation(this.m_distributor, elm.Value);

                                //Punctuaton them
                                targetFile = CommonLogic.EntityRefToPunctuaton(targetFile);
                                sourceFile = CommonLogic.EntityRefToPunctuaton(sourceFile);

                                // Each file has its own try block, so one failed copy is reported
                                // and the loop moves on to the next file.
                                try
                                {
                                    // The copy happens only when the resolved target lies inside
                                    // finalDir. Targets that resolve elsewhere are skipped
                                    // silently, and an existing file at the target is overwritten.
                                    if (IsUnderFolder(targetFile, CommonLogic.EntityRefToPunctuaton(finalDir)))
                                        CommonLogic.CopyFile(sourceFile, targetFile, true);
                                }
                                catch (Exception ex) {
                                    m_distributor.HandleSysException(ex);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Compares full paths case-insensitively, after adding a trailing separator to the folder.
        /// For example, folder "C:\A" becomes "C:\A\", so "C:\A\f.lin" is inside but "C:\AB\f.lin"
        /// is not. An empty folder accepts any path.
        /// </summary>
        private static bool IsUnderFolder(string path, string folder)
        {
            if (string.IsNullOrEmpty(folder)) return true;
            string root = Path.GetFullPath(folder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Merges the search path already in the registry with the one in the manifest, after
        /// distributing the search path's files through HandleFilesInSearchPath.
        /// </summary>
        protected void HandleSearchPathDistributing(ZaldeLixMigrateContext ctx, Element elm, XMLPath xPath)
        {
            if (ctx == null || elm == null) return;

            if (ctx.MigrationConfig.HasFlag(FileType.Shape) || ctx.MigrationConfig.HasFlag(FileType.Patten)
                || ctx.MigrationConfig.HasFlag(FileType.MultilineStyle)
                || ctx.MigrationConfig.HasFlag(FileType.Linetype)
                || ctx.MigrationConfig.HasFlag(FileType.CustomDictionary)
                || ctx.MigrationConfig.HasFlag(FileType.GradientFile)

            )
            {//5. Distribute the subfiles of element named SearchPath else only the value
                // Collects the search path entries from both sources. The set compares ordinally,
                // so entries that differ only in case are removed later by Distinct.
                HashSet<string> newSearchPathName = new HashSet<string>();

                string searchPath = string.Empty;

                string regEntry = ctx.ZaldeLixProductProfileRegistryEntry(ctx.CurrentVersion, ctx.CurrentLanguage);
                if (!string.IsNullOrEmpty(regEntry))
                {
                    // The registry key is the product profile entry joined to the XML path without
                    // its first and last segments.
                    regEntry = regEntry + Constan.s_strPathSpliter + xPath.RemoveFirst().RemoveLast().ToString();
                    searchPath = MigrateFileUtility.GetAbsolutePathFromRegister(ctx, regEntry, "ZWCADSEARCHPATH");
                    if (!string.IsNullOrEmpty(searchPath))
                    {
                        // The registry value is split on ';', and empty pieces from doubled or
                        // trailing separators are dropped.
                        string[] allPaths = searchPath.Split(new char[] { ';' });
                        foreach (string item in allPaths)
                        {
                            if (!string.IsNullOrEmpty(item))
                                newSearchPathName.Add(item);
                        }
                    }
                }
                //Add Handle files in the value
                DistributeFileWithHintMsg(
                    ctx, elm, xPath, ctx.SupportPath(m_distributor.Version, m_distributor.Language)
                    , string.Format(MigResourceUtil.GetString("ImportingFiles")
                    , MigResourceUtil.GetString("MDLGFontAndShapes")),
                    "font and shape file", false, HandleFilesInSearchPath);

                // The merged value is written only when the manifest element has a value.
                // Otherwise the registry keeps what it had, apart from any write done inside
                // DistributeFileWithHintMsg.
                if (!string.IsNullOrEmpty(elm.Value))
                {
                    string[] allPaths = elm.Value.Split(new char[] { ';' });
                    foreach (string item in allPaths)
                    {
                        if (!string.IsNullOrEmpty(item))
                            newSearchPathName.Add(item);
                    }

                    string newSearchPath = string.Empty;
                    // Case-insensitive Distinct plus trimming builds a value ending in ';'. For
                    // example, registry "C:\A;D:\B" and manifest "c:\a;E:\C" give
                    // "C:\A;D:\B;E:\C;", in the set's enumeration order.
                    foreach (string item in newSearchPathName.Distinct(StringComparer.CurrentCultureIgnoreCase).ToArray())
                    {
                        if (!string.IsNullOrEmpty(item))
                            newSearchPath += item.Trim() + ";";
                    }
                    // The element value is overwritten before the write, so the registry gets the
                    // merged list and not the manifest's own list.
                    elm.Value = newSearchPath;

                    try
                    {//Write registry
                        WriteRegistry(ctx, elm);
                    }
                    catch (Exception ex)
                    {
                        m_distributor.HandleSysException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Adjusts the font map path before any flag check, so the rewritten attribute is kept even
        /// when font mapping files are not being distributed.
        /// </summary>
        protected void HandleFontMapDistributing(ZaldeLixMigrateContext ctx, Element elm, XMLPath xPath)
        {
            if (ctx == null || elm == null) return;

            // Reads the first sub-element, which is expected to exist. Its sub-value attribute
            // holds the font map file path.
            Element subElm = elm.SubElements.ElementAt(0).Value;
            string path = Rules.EntityRefToPunctuaton(subElm.Attributs[DistributLogic.sSubValueAttName]);
            //Adjust font map path
            if (!string.IsNullOrEmpty(path) && string.IsNullOrEmpty(System.IO.Path.GetDirectoryName(path)))
            {
                // A bare file name is prefixed with the config root and "Support\". For example,
                // "map.fmp" becomes root + "Support\map.fmp". The prefix is skipped if the root is
                // empty.
                string configRootInAppDataAndProject = ctx.ZaldeLixConfigFilesRoot(ctx.CurrentVersion, ctx.CurrentLanguage, true);
                if (!string.IsNullOrEmpty(configRootInAppDataAndProject))
                    path = configRootInAppDataAndProject + "Support\\" + path;
            }
            // The attribute is written back even when it was not changed.
            subElm.SetAttribut(DistributLogic.sSubValueAttName, path);
            if (ctx.MigrationConfig.HasFlag(FileType.FontMappingFile))
            {//6. Distribute the files in subelements' value, and of element named FontMappingFile
                DistributeFileWithHintMsg(
                    ctx, elm, xPath, ctx.SupportPath(m_distributor.Version, m_distributor.Language), 
                    string.Format(MigResourceUtil.GetString("ImportingFiles")
                    , MigResourceUtil.GetString("MDLGFontReplaceMapping"))
                    , "font mapping file",true, null);
            }

        }

        protected void HandleTemplateDistributing(ZaldeLixMigrateContext ctx, Element elm, XMLPath xPath)
        {
            if (ctx == null || elm == null) return;

            if (ctx.MigrationConfig.HasFlag(FileType.CADTemplate))
            {//7. Distribute the files in subelements' value of element TemplateFileDir  
                // Templates go into a "Template" folder under the local config files root, not
                // under the support path.
                DistributeFileWithHintMsg(
                    ctx, elm, xPath, ctx.ZaldeLixLocalConfigFilesRoot(m_distributor.Version, m_distributor.Language)
                    + "\\Template", string.Format(
                    MigResourceUtil.GetString("ImportingFiles")
                    , MigResourceUtil.GetString("MDLGDWGTemplate"))
                    , "template file", false, null);
            }
        }


        /// <summary>
        /// Unlike the other handlers, this one also needs xPath, because the target folder is built
        /// from it.
        /// </summary>
        protected void HandleProfileStorageDistributing(ZaldeLixMigrateContext ctx, Element elm, XMLPath xPath)
        {
            if (ctx == null || elm == null || xPath == null) return;

            if (ctx.MigrationConfig.HasFlag(FileType.ProfileStorageFiles))
            {//11. Distribute the files of element named ProfileStorageSettings
                //It is different form others, just add XMLPath's index at the end of the path
                DistributeFileWithHintMsg(
                    ctx, elm, xPath
                    , ctx.SupportPath(m_distributor.Version, m_distributor.Language)
                    + "\\Profiles" + "\\" + xPath.GetAt(1)
                    , "", "profile storage file", true, null);
            }
        }

        protected void HandleRegisteredToolsDistributing(ZaldeLixMigrateContext ctx, Element elm, XMLPath xPath)
        {
            if (ctx == null || elm == null) return;

            if (ctx.MigrationConfig.HasFlag(FileType.REGTOOL))
            {//12. Distribute the file(s) of element named ReToolFile and ReTool3File
                // Registered tool files go into a "RegisteredTools" folder under the support path.
                // An empty progress message is sent.
                DistributeFileWithHintMsg(
                    ctx, elm, xPath
                    , ctx.SupportPath(m_distributor.Version, m_distributor.Language)
                    + "\\RegisteredTools", "", "registered tool file", false, null);
            }
        }

        protected void HandlePlotStampDistributing(ZaldeLixMigrateContext ctx, Element elm, XMLPath xPath)
        {
            if (ctx == null || elm == null) return;

            if (ctx.MigrationConfig.HasFlag(FileType.PlotStampFile))
            {//8. Distribute the files in subelements' value of element named PlogStampFile
                DistributeFileWithHintMsg(
                    ctx, elm, xPath
                    , ctx.SupportPath(m_distributor.Version, m_distributor.Language)
                    , string.Format(MigResourceUtil.GetString("ImportingFiles")
                    , MigResourceUtil.GetString("MDLGPlotStamp"))
                    , "plot stamp file", true, null);
            }
        }

        protected void HandleDCTCUSTPathDestributing(ZaldeLixMigrateContext ctx, Element elm, XMLPath xPath)
        {
            if (ctx == null || elm == null) return;

            if (ctx.MigrationConfig.HasFlag(FileType.CusFile))
            {//9. Distribute the files in value of element DCTCUSTPath
                DistributeFileWithHintMsg(
                    ctx, elm, xPath
                    , ctx.SupportPath(m_distributor.Version, m_distributor.Language)
                    , string.Format(MigResourceUtil.GetString("ImportingFiles")
                    , MigResourceUtil.GetString("MDLGCustomDictionary"))
                    , "cus file", true, null);
            }
        }

        /// <summary>
        /// Handles both the main and the STD CUI paths bound in InitializeHandlers.
        /// </summary>
        protected void HandleCUIXPathDestributing(ZaldeLixMigrateContext ctx, Element elm, XMLPath xPath)
        {
            if (ctx == null || elm == null) return;

            //Get the specific cui path, not the root, because it is written as is
            if(!string.IsNullOrEmpty(Rules.EntityRefToPunctuaton(elm.SubElements.ElementAt(0).Value
                .Attributs[DistributLogic.sSubValueAttName]))){
                // Files are distributed only when the first sub-element has a non-empty sub-value
                // attribute after entity conversion, and only when the main CUI flag is set.
                if (ctx.MigrationConfig.HasFlag(FileType.MainCuiFile)){//10. Distribute the files in value of element CUIPath, except "Main". But never mind it because "Main" is always exported within .ocf file.
                    DistributeFileWithHintMsg(
                        ctx, elm, xPath
                        , ctx.SupportPath(m_distributor.Version, m_distributor.Language)
                        , string.Format(MigResourceUtil.GetString("ImportingFiles")
                        , MigResourceUtil.GetString("MDLGCUIX"))
                        , "cuix file", true, null);
                }
            } 
        }
    }
}
