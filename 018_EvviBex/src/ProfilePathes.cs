/*
 * Provides registry paths for the Profile section's settings, one ZwXML.XMLPath per module key.
 * Each path comes from passing a literal key to QualeVio.AcquireTargetVerModuleRegPath together
 * with QualeVio.CurrentZwMigrateXML. C# runs all these static initializers once, in declaration
 * order, when the class is first used. The results are then shared by every caller as cached
 * static values.
 */
using WelroVex;

namespace EvviBex
{
    /// <summary>
    /// Profile 节通用的注册表路径
    /// </summary>
    static class ProfilePathes
    {
        /// <summary>
        /// Every field here is set from WelroVexXML.CurrentZwMigrateXML when the class is first
        /// touched, so that document must already be loaded before any member of this class is
        /// read.
        /// </summary>
        public static ZwXML.XMLPath sMenuFilePath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "MenuFile");
        /// <summary>
        /// Each initializer calls QualeVio.AcquireTargetVerModuleRegPath with the same document, so
        /// the fields differ only in the key string they pass.
        /// </summary>
        public static ZwXML.XMLPath sLogFilePath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "LogFile");
        public static ZwXML.XMLPath sAutoSavePath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "AutoSave");
        public static ZwXML.XMLPath sXrefPath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "Xref");
        /// <summary>
        /// The key is passed exactly as written, so changing its spelling changes which entry the
        /// lookup returns.
        /// </summary>
        public static ZwXML.XMLPath sDCTCUSTPath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "DCTCUST");
        public static ZwXML.XMLPath sZaldeLixLogFilePath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "ZaldeLixLogFile");
        public static ZwXML.XMLPath sColorBookPath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "ColorBook");
        /// <summary>
        /// If any initializer throws, the runtime raises TypeInitializationException and the class
        /// stays unusable for the rest of the process, even for fields whose lookups would succeed.
        /// </summary>
        public static ZwXML.XMLPath sPlotConfigPath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "PlotConfig");
        public static ZwXML.XMLPath sPMPPath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "PMP");
        public static ZwXML.XMLPath sPlotLogPath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "PlotLog");
        public static ZwXML.XMLPath sPrintStylePath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "PrintStyle");
        public static ZwXML.XMLPath sPlotToFilePath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "PlotToFile");
        /// <summary>
        /// The fields are public and not readonly, so any caller can replace one of these cached
        /// paths after initialization.
        /// </summary>
        public static ZwXML.XMLPath sProfileStoragePath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "ProfileStorage");
        public static ZwXML.XMLPath sRegisteredToolsPath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "RegisteredTools");
        public static ZwXML.XMLPath sTemplatePath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "Template");
        public static ZwXML.XMLPath sToolPalettePath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "ToolPalette");
        /// <summary>
        /// The field name repeats "Path" because the key itself is "SearchPath".
        /// </summary>
        public static ZwXML.XMLPath sSearchPathPath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "SearchPath");
        public static ZwXML.XMLPath sMenuLoadPath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "MenuLoad");
        public static ZwXML.XMLPath sFontMapPath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "FontMap");
        public static ZwXML.XMLPath sStartupPath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "Startup");
        public static ZwXML.XMLPath sPlogStampPath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "PlogStamp");
        public static ZwXML.XMLPath sCUIXPath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "CUIX");
        /// <summary>
        /// This is the only field not filled by a lookup; it stays null until some code assigns it,
        /// so readers must handle null.
        /// </summary>
        public static ZwXML.XMLPath sSTDCUIXPath = null;    // CUIX文件后面单独处理
        public static ZwXML.XMLPath sHelpPath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "Help");
        public static ZwXML.XMLPath sApploadHistoryPath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "ApploadHistory");
        public static ZwXML.XMLPath sPlotSpoolerPath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "PlotSpooler");
        public static ZwXML.XMLPath sTempPrefixPath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "TempPrefix");
        public static ZwXML.XMLPath sAppLoadMainDlgPath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "AppLoadMainDlg");
        public static ZwXML.XMLPath sMlnStyleInitPath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "MlnStyleInit");
        public static ZwXML.XMLPath sDwgFileDlgInitPath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "DwgFileDlgInit");
        public static ZwXML.XMLPath sSelectFileInitPath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "SelectFileInit");
        /// <summary>
        /// The key here is the literal "m_LoadFileDlgInit". Field names and keys are separate, so
        /// the key need not follow the field name.
        /// </summary>
        public static ZwXML.XMLPath sLoadFileDlgInitPath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "m_LoadFileDlgInit");
        public static ZwXML.XMLPath sRibbonUIFilePath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "RibbonUIFile");
        public static ZwXML.XMLPath sImageCacheSearchPath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "ImageCacheSearch");
        /// <summary>
        /// This lookup and the one above use different keys, "ImageCache" and "ImageCacheSearch",
        /// and so resolve separately.
        /// </summary>
        public static ZwXML.XMLPath sImageCachePath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "ImageCache");
        public static ZwXML.XMLPath sAppPlusFilePath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "AppPlusFile");
        public static ZwXML.XMLPath sCustomIconsPathPath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "CustomIconsPath");
        /// <summary>
        /// Since initializers run in declaration order, a field added after this line is also
        /// resolved on first use of the class, after all the others.
        /// </summary>
        public static ZwXML.XMLPath sEnterpriseCuiFilePath = QualeVio.AcquireTargetVerModuleRegPath(QualeVio.CurrentZwMigrateXML, "EnterpriseCuiFile");
    }
}
