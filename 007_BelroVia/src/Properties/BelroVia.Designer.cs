namespace BelroVia.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class BelroVia
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal BelroVia()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BelroVia.Properties.BelroVia", typeof(BelroVia).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   查找 AnalysingUserPathes 的本地化字符串。
        /// </summary>
        public static string AnalysingUserPathes
        {
            get
            {
                return ResourceManager.GetString("AnalysingUserPathes", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Cancel 的本地化字符串。
        /// </summary>
        public static string CancelButton
        {
            get
            {
                return ResourceManager.GetString("CancelButton", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Close ZaldeLix before migrating. 的本地化字符串。
        /// </summary>
        public static string CloseZaldeLix
        {
            get
            {
                return ResourceManager.GetString("CloseZaldeLix", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 System.Drawing.Bitmap 类型的本地化资源。
        /// </summary>
        public static System.Drawing.Bitmap Command_alias
        {
            get
            {
                object obj = ResourceManager.GetObject("Command_alias", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   查找类似 System.Drawing.Bitmap 类型的本地化资源。
        /// </summary>
        public static System.Drawing.Bitmap CUIX
        {
            get
            {
                object obj = ResourceManager.GetObject("CUIX", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   查找类似 System.Drawing.Bitmap 类型的本地化资源。
        /// </summary>
        public static System.Drawing.Bitmap Custom_dictionary
        {
            get
            {
                object obj = ResourceManager.GetObject("Custom_dictionary", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   查找类似 Deleting temporary files.. 的本地化字符串。
        /// </summary>
        public static string DeletingTemFiles
        {
            get
            {
                return ResourceManager.GetString("DeletingTemFiles", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Done! 的本地化字符串。
        /// </summary>
        public static string Done
        {
            get
            {
                return ResourceManager.GetString("Done", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 An error has occurred, continue or cancel? 的本地化字符串。
        /// </summary>
        public static string ExceptionPrompt
        {
            get
            {
                return ResourceManager.GetString("ExceptionPrompt", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 System.Drawing.Icon 类型的本地化资源。
        /// </summary>
        public static System.Drawing.Icon ExportIco
        {
            get
            {
                object obj = ResourceManager.GetObject("ExportIco", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   查找类似 Exporting.. 的本地化字符串。
        /// </summary>
        public static string Exporting
        {
            get
            {
                return ResourceManager.GetString("Exporting", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Extracting package. 的本地化字符串。
        /// </summary>
        public static string ExtractingPackage
        {
            get
            {
                return ResourceManager.GetString("ExtractingPackage", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Fail to load file &apos;{0}&apos;! 的本地化字符串。
        /// </summary>
        public static string FailToLoadFileX
        {
            get
            {
                return ResourceManager.GetString("FailToLoadFileX", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Cannot find any files! 的本地化字符串。
        /// </summary>
        public static string FindFileFailed
        {
            get
            {
                return ResourceManager.GetString("FindFileFailed", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 System.Drawing.Bitmap 类型的本地化资源。
        /// </summary>
        public static System.Drawing.Bitmap Font_and_shapes
        {
            get
            {
                object obj = ResourceManager.GetObject("Font_and_shapes", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   查找类似 System.Drawing.Bitmap 类型的本地化资源。
        /// </summary>
        public static System.Drawing.Bitmap Font_replace_mapping
        {
            get
            {
                object obj = ResourceManager.GetObject("Font_replace_mapping", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   查找类似 System.Drawing.Bitmap 类型的本地化资源。
        /// </summary>
        public static System.Drawing.Bitmap Hatch_patterns
        {
            get
            {
                object obj = ResourceManager.GetObject("Hatch_patterns", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   查找类似 帮助 的本地化字符串。
        /// </summary>
        public static string HelpButton
        {
            get
            {
                return ResourceManager.GetString("HelpButton", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 System.Drawing.Icon 类型的本地化资源。
        /// </summary>
        public static System.Drawing.Icon ImportIco
        {
            get
            {
                object obj = ResourceManager.GetObject("ImportIco", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   查找类似 Importing.. 的本地化字符串。
        /// </summary>
        public static string Importing
        {
            get
            {
                return ResourceManager.GetString("Importing", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Importing Files.. 的本地化字符串。
        /// </summary>
        public static string ImportingFiles
        {
            get
            {
                return ResourceManager.GetString("ImportingFiles", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 System.Drawing.Bitmap 类型的本地化资源。
        /// </summary>
        public static System.Drawing.Bitmap IniTypeSet
        {
            get
            {
                object obj = ResourceManager.GetObject("IniTypeSet", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   查找类似 Invaild exported package! 的本地化字符串。
        /// </summary>
        public static string InvaildPack
        {
            get
            {
                return ResourceManager.GetString("InvaildPack", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Invaild parameters. 的本地化字符串。
        /// </summary>
        public static string InvalidPara
        {
            get
            {
                return ResourceManager.GetString("InvalidPara", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 System.Drawing.Bitmap 类型的本地化资源。
        /// </summary>
        public static System.Drawing.Bitmap Linetype
        {
            get
            {
                object obj = ResourceManager.GetObject("Linetype", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   查找类似 Fail old settings migration. Log can be found in {0}. 的本地化字符串。
        /// </summary>
        public static string LogFailResult
        {
            get
            {
                return ResourceManager.GetString("LogFailResult", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Old settings migration complete. Log can be found in {0}. 的本地化字符串。
        /// </summary>
        public static string LogSuccessResult
        {
            get
            {
                return ResourceManager.GetString("LogSuccessResult", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 It has not yet migrated! Cancel migrating? 的本地化字符串。
        /// </summary>
        public static string MDLGCancelMigratePrompt
        {
            get
            {
                return ResourceManager.GetString("MDLGCancelMigratePrompt", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Command Alias 的本地化字符串。
        /// </summary>
        public static string MDLGCommandAlias
        {
            get
            {
                return ResourceManager.GetString("MDLGCommandAlias", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 CUIX 的本地化字符串。
        /// </summary>
        public static string MDLGCUIX
        {
            get
            {
                return ResourceManager.GetString("MDLGCUIX", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Custom Dictionary 的本地化字符串。
        /// </summary>
        public static string MDLGCustomDictionary
        {
            get
            {
                return ResourceManager.GetString("MDLGCustomDictionary", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 DWG Template file directory 的本地化字符串。
        /// </summary>
        public static string MDLGDWGTemplate
        {
            get
            {
                return ResourceManager.GetString("MDLGDWGTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Font and Shapes Mappings 的本地化字符串。
        /// </summary>
        public static string MDLGFontAndShapes
        {
            get
            {
                return ResourceManager.GetString("MDLGFontAndShapes", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Font replace mapping 的本地化字符串。
        /// </summary>
        public static string MDLGFontReplaceMapping
        {
            get
            {
                return ResourceManager.GetString("MDLGFontReplaceMapping", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Graphic Definitions 的本地化字符串。
        /// </summary>
        public static string MDLGGraphicDefinition
        {
            get
            {
                return ResourceManager.GetString("MDLGGraphicDefinition", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Hatch Patterns 的本地化字符串。
        /// </summary>
        public static string MDLGHatchPatterns
        {
            get
            {
                return ResourceManager.GetString("MDLGHatchPatterns", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Initializing Filetype Settings 的本地化字符串。
        /// </summary>
        public static string MDLGIniTypeSet
        {
            get
            {
                return ResourceManager.GetString("MDLGIniTypeSet", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Linetype 的本地化字符串。
        /// </summary>
        public static string MDLGLinetype
        {
            get
            {
                return ResourceManager.GetString("MDLGLinetype", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Please select vesion which migrate from. 的本地化字符串。
        /// </summary>
        public static string MDLGMigrateFrom
        {
            get
            {
                return ResourceManager.GetString("MDLGMigrateFrom", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Migrate your ZaldeLix custom settings to the ZALDELIX 20XX.
        ///Please select the products and specify the path of the information file which is going to be migrated in the list and click Apply button
        ///to begin the migration. 的本地化字符串。
        /// </summary>
        public static string MDLGMigratePrompt
        {
            get
            {
                return ResourceManager.GetString("MDLGMigratePrompt", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Migrate Settings 的本地化字符串。
        /// </summary>
        public static string MDLGMigrateSettings
        {
            get
            {
                return ResourceManager.GetString("MDLGMigrateSettings", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Mlinestyle 的本地化字符串。
        /// </summary>
        public static string MDLGMlinestyle
        {
            get
            {
                return ResourceManager.GetString("MDLGMlinestyle", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Other Settings 的本地化字符串。
        /// </summary>
        public static string MDLGOtherSettings
        {
            get
            {
                return ResourceManager.GetString("MDLGOtherSettings", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Plot setting directory 的本地化字符串。
        /// </summary>
        public static string MDLGPlotSetting
        {
            get
            {
                return ResourceManager.GetString("MDLGPlotSetting", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Plot setting 的本地化字符串。
        /// </summary>
        public static string MDLGPlotSettings
        {
            get
            {
                return ResourceManager.GetString("MDLGPlotSettings", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Plot stamp 的本地化字符串。
        /// </summary>
        public static string MDLGPlotStamp
        {
            get
            {
                return ResourceManager.GetString("MDLGPlotStamp", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Print Style 的本地化字符串。
        /// </summary>
        public static string MDLGPrintStyle
        {
            get
            {
                return ResourceManager.GetString("MDLGPrintStyle", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Reset Options 的本地化字符串。
        /// </summary>
        public static string MDLGResetBackUp
        {
            get
            {
                return ResourceManager.GetString("MDLGResetBackUp", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Select all 的本地化字符串。
        /// </summary>
        public static string MDLGSelAll
        {
            get
            {
                return ResourceManager.GetString("MDLGSelAll", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Migrate your ZaldeLix custom settings to ZALDELIX 20XX 的本地化字符串。
        /// </summary>
        public static string MDLGTitle
        {
            get
            {
                return ResourceManager.GetString("MDLGTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Toolpalette Settings 的本地化字符串。
        /// </summary>
        public static string MDLGToolpalette
        {
            get
            {
                return ResourceManager.GetString("MDLGToolpalette", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 UI Settings 的本地化字符串。
        /// </summary>
        public static string MDLGUISettings
        {
            get
            {
                return ResourceManager.GetString("MDLGUISettings", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Usage 的本地化字符串。
        /// </summary>
        public static string MDLGUsage
        {
            get
            {
                return ResourceManager.GetString("MDLGUsage", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 User Profiles 的本地化字符串。
        /// </summary>
        public static string MDLGUserProfiles
        {
            get
            {
                return ResourceManager.GetString("MDLGUserProfiles", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Migrate custom setting 的本地化字符串。
        /// </summary>
        public static string MDLGWindowName
        {
            get
            {
                return ResourceManager.GetString("MDLGWindowName", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Migrate Custom Settings 的本地化字符串。
        /// </summary>
        public static string MigrateCustomSettings
        {
            get
            {
                return ResourceManager.GetString("MigrateCustomSettings", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Migrated ZaldeLix custom files from. 的本地化字符串。
        /// </summary>
        public static string MigratedFrom
        {
            get
            {
                return ResourceManager.GetString("MigratedFrom", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 System.Drawing.Icon 类型的本地化资源。
        /// </summary>
        public static System.Drawing.Icon MigrateIco
        {
            get
            {
                object obj = ResourceManager.GetObject("MigrateIco", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   查找类似 Migrating.. 的本地化字符串。
        /// </summary>
        public static string Migrating
        {
            get
            {
                return ResourceManager.GetString("Migrating", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Migrating Files.. 的本地化字符串。
        /// </summary>
        public static string MigratingFiles
        {
            get
            {
                return ResourceManager.GetString("MigratingFiles", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Migrating Search Path Settings.. 的本地化字符串。
        /// </summary>
        public static string MigratingSeachPathFiles
        {
            get
            {
                return ResourceManager.GetString("MigratingSeachPathFiles", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Migrator configuration error! 的本地化字符串。
        /// </summary>
        public static string MigratorConfigError
        {
            get
            {
                return ResourceManager.GetString("MigratorConfigError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Another Migration Process Is Running. 的本地化字符串。
        /// </summary>
        public static string MigResultBusy
        {
            get
            {
                return ResourceManager.GetString("MigResultBusy", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Canceled by user. 的本地化字符串。
        /// </summary>
        public static string MigResultCancel
        {
            get
            {
                return ResourceManager.GetString("MigResultCancel", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Encountered an error while importing. 的本地化字符串。
        /// </summary>
        public static string MigResultError
        {
            get
            {
                return ResourceManager.GetString("MigResultError", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Source CAD unsupported! 的本地化字符串。
        /// </summary>
        public static string MigResultNotSupport
        {
            get
            {
                return ResourceManager.GetString("MigResultNotSupport", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Migration successful! 的本地化字符串。
        /// </summary>
        public static string MigResultSuccess
        {
            get
            {
                return ResourceManager.GetString("MigResultSuccess", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 File &apos;{0}&apos; missing! 的本地化字符串。
        /// </summary>
        public static string MissingFileX
        {
            get
            {
                return ResourceManager.GetString("MissingFileX", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 System.Drawing.Bitmap 类型的本地化资源。
        /// </summary>
        public static System.Drawing.Bitmap Mlinestyle
        {
            get
            {
                object obj = ResourceManager.GetObject("Mlinestyle", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   查找类似 No button 的本地化字符串。
        /// </summary>
        public static string NoButton
        {
            get
            {
                return ResourceManager.GetString("NoButton", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 No earlier version was found, importing earlier setting is disabled. 的本地化字符串。
        /// </summary>
        public static string NoEarlierVersionFound
        {
            get
            {
                return ResourceManager.GetString("NoEarlierVersionFound", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 OK 的本地化字符串。
        /// </summary>
        public static string OKButton
        {
            get
            {
                return ResourceManager.GetString("OKButton", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Importing this settings will overwrite the current settings. Do you want to replace current settings with this specified settings? 的本地化字符串。
        /// </summary>
        public static string OverrideSettingsWranning
        {
            get
            {
                return ResourceManager.GetString("OverrideSettingsWranning", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Packaging Custom Files.. 的本地化字符串。
        /// </summary>
        public static string PackingFiles
        {
            get
            {
                return ResourceManager.GetString("PackingFiles", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Packaging Search Path Files.. 的本地化字符串。
        /// </summary>
        public static string PackingSearchPathFiles
        {
            get
            {
                return ResourceManager.GetString("PackingSearchPathFiles", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 System.Drawing.Bitmap 类型的本地化资源。
        /// </summary>
        public static System.Drawing.Bitmap Plot_setting
        {
            get
            {
                object obj = ResourceManager.GetObject("Plot_setting", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   查找类似 System.Drawing.Bitmap 类型的本地化资源。
        /// </summary>
        public static System.Drawing.Bitmap Plot_stamp
        {
            get
            {
                object obj = ResourceManager.GetObject("Plot_stamp", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   查找类似 System.Drawing.Bitmap 类型的本地化资源。
        /// </summary>
        public static System.Drawing.Bitmap Print_style
        {
            get
            {
                object obj = ResourceManager.GetObject("Print_style", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   查找类似 Migrating settings to the ZALDELIX 20XX.. 的本地化字符串。
        /// </summary>
        public static string ProcessDialogDesc
        {
            get
            {
                return ResourceManager.GetString("ProcessDialogDesc", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Processing.. 的本地化字符串。
        /// </summary>
        public static string Processing
        {
            get
            {
                return ResourceManager.GetString("Processing", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Processing Profiles.. 的本地化字符串。
        /// </summary>
        public static string ProcessingProfiles
        {
            get
            {
                return ResourceManager.GetString("ProcessingProfiles", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Old version CAD was not installed! 的本地化字符串。
        /// </summary>
        public static string ProductNotInstalled
        {
            get
            {
                return ResourceManager.GetString("ProductNotInstalled", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Reading Directory Info.. 的本地化字符串。
        /// </summary>
        public static string ReadingDirInfo
        {
            get
            {
                return ResourceManager.GetString("ReadingDirInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 System.Drawing.Bitmap 类型的本地化资源。
        /// </summary>
        public static System.Drawing.Bitmap Reset
        {
            get
            {
                object obj = ResourceManager.GetObject("Reset", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   查找类似 System.Drawing.Icon 类型的本地化资源。
        /// </summary>
        public static System.Drawing.Icon ResetIco
        {
            get
            {
                object obj = ResourceManager.GetObject("ResetIco", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   查找类似 Retry 的本地化字符串。
        /// </summary>
        public static string RetryButton
        {
            get
            {
                return ResourceManager.GetString("RetryButton", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Your customer setting has been restore to default successfully. 的本地化字符串。
        /// </summary>
        public static string RSCDLGResetSuccessPrompt
        {
            get
            {
                return ResourceManager.GetString("RSCDLGResetSuccessPrompt", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Resetting Settings 的本地化字符串。
        /// </summary>
        public static string RSCDLGResetSuccessTitle
        {
            get
            {
                return ResourceManager.GetString("RSCDLGResetSuccessTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 back 的本地化字符串。
        /// </summary>
        public static string RSDLGbtnBackTooltip
        {
            get
            {
                return ResourceManager.GetString("RSDLGbtnBackTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 reset 的本地化字符串。
        /// </summary>
        public static string RSDLGbtnResetTooltip
        {
            get
            {
                return ResourceManager.GetString("RSDLGbtnResetTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Caution: 的本地化字符串。
        /// </summary>
        public static string RSDLGCautionPrompt
        {
            get
            {
                return ResourceManager.GetString("RSDLGCautionPrompt", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Backup is a necessary step before reset customized settings. 的本地化字符串。
        /// </summary>
        public static string RSDLGlabResetBackupPrompt
        {
            get
            {
                return ResourceManager.GetString("RSDLGlabResetBackupPrompt", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Reset 的本地化字符串。
        /// </summary>
        public static string RSDLGReset
        {
            get
            {
                return ResourceManager.GetString("RSDLGReset", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Reset and Backup 的本地化字符串。
        /// </summary>
        public static string RSDLGResetAndBackup
        {
            get
            {
                return ResourceManager.GetString("RSDLGResetAndBackup", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Reset Custom Settings 的本地化字符串。
        /// </summary>
        public static string RSDLGResetTitle
        {
            get
            {
                return ResourceManager.GetString("RSDLGResetTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Start ZALDELIX at least once before old settings migration. 的本地化字符串。
        /// </summary>
        public static string RunProductAtLeastOnce
        {
            get
            {
                return ResourceManager.GetString("RunProductAtLeastOnce", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Show log when completed. 的本地化字符串。
        /// </summary>
        public static string ShowLogWhenCompleted
        {
            get
            {
                return ResourceManager.GetString("ShowLogWhenCompleted", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 System.Drawing.Bitmap 类型的本地化资源。
        /// </summary>
        public static System.Drawing.Bitmap Template
        {
            get
            {
                object obj = ResourceManager.GetObject("Template", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   查找类似 System.Drawing.Bitmap 类型的本地化资源。
        /// </summary>
        public static System.Drawing.Bitmap Toolpalette_settings
        {
            get
            {
                object obj = ResourceManager.GetObject("Toolpalette_settings", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   查找类似 System.Drawing.Bitmap 类型的本地化资源。
        /// </summary>
        public static System.Drawing.Bitmap User_Profiles
        {
            get
            {
                object obj = ResourceManager.GetObject("User_Profiles", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   查找类似 VERSION or Commercial_Type info are not consistent! 的本地化字符串。
        /// </summary>
        public static string VersionTypeInconsistent
        {
            get
            {
                return ResourceManager.GetString("VersionTypeInconsistent", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Yes 的本地化字符串。
        /// </summary>
        public static string YesButton
        {
            get
            {
                return ResourceManager.GetString("YesButton", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 WelroVex 的本地化字符串。
        /// </summary>
        public static string WelroVex
        {
            get
            {
                return ResourceManager.GetString("WelroVex", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 WelroVex Error! 的本地化字符串。
        /// </summary>
        public static string WelroVexError
        {
            get
            {
                return ResourceManager.GetString("WelroVexError", resourceCulture);
            }
        }
    }
}
