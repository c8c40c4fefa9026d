/*
 * Builds and applies customised migration data for the current product version. CustomOprate
 * clears three static lists and refills them from the CusMigItem and FixItem sections of the
 * loaded migration XML: file copy pairs go into MigrateFiles, style.zus element and attribute
 * selections into ZusItems, and fixed registry values into RegElements. MigrateCustomFiles,
 * MigrateStyleZusFile and FixRegInfo then consume those lists, so they have nothing to act on
 * unless CustomOprate ran first. Separately, OptionDlgCorrespondingFilePath walks every config
 * subkey of the product profile registry entry and rewrites semicolon-separated path values using
 * old-to-new version path pairs. Exceptions are handed to ExceptionHandlerUtility instead of
 * reaching callers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using ZwWinBase;
using ZwXML;
using ZwXMLWin;

namespace WelroVex.Domian
{
    class FixItemHelper
    {
        private static readonly String sFileNode = "File";
        private static readonly String sCusMigItemNode = "CusMigItem";
        private static readonly String sFixItemNode = "FixItem";
        private static readonly String sZusKeyNode = "ZusKey";
        private static readonly String sSrcRegKeyNode = "SrcRegKey";
        private static readonly String sValueTypeAttr = "ValueType";
        private static readonly String sNameAttr = "Name";
        private static readonly String sSourceFileAttr = "SourceFile";
        private static readonly String sTargetPathAttr = "TargetPath";
        /// <summary>
        /// Taken from QualeVio once, when this class is first initialised, and never reassigned
        /// here. Both readers therefore keep using that same document reference, even if QualeVio
        /// later holds another one.
        /// </summary>
        private static XmlDocument CurrentZwMigrateXML = QualeVio.CurrentZwMigrateXML;

        /// <summary>
        /// Registry values parsed from FixItem SrcRegKey nodes; FixRegInfo writes them out.
        /// </summary>
        private static List<ElementFixItem> RegElements = new List<ElementFixItem>();

        //Style.zus 文件部分内容迁移
        //Item1 表示节点名
        //Item2 表示属性名列表
        private static List<Tuple<string, List<string>>> ZusItems = new List<Tuple<string, List<string>>>();

        /// <summary>
        /// 迁移文件列表
        /// 第一项为源文件路径
        /// 第二项为目标文件路径
        /// 第三项为迁移项中标记
        /// </summary>
        private static List<Tuple<string, string, string>> MigrateFiles = new List<Tuple<string, string, string>>();

        /// <summary>
        /// Re-read from the application on every access rather than cached, so a null check and the
        /// call after it each fetch the context again.
        /// </summary>
        private static ZaldeLixMigrateContext ctx => WelroVexApp.GetMigApp().MigrateContext;

        #region 自定义迁移/修正文件列表
        /// <summary>
        /// 获取自定义迁移的/修正文件列表
        /// </summary>
        public static void CustomOprate()
        {
            // Clearing first means a repeated call replaces the previous results instead of
            // appending duplicates.
            ZusItems.Clear();
            RegElements.Clear();
            MigrateFiles.Clear();
            // Both readers append to MigrateFiles; MigrateCustomFiles later separates the two
            // groups by the Item3 tag, which is either CusMigItem or FixItem.
            GetCusMigItemInfo();
            GetFixItemInfo();
        }

        /// <summary>
        /// 获取自定义迁移项 zus区，文件区
        /// </summary>
        private static void GetCusMigItemInfo()
        {
            try
            {
                // With no migration document loaded, the lists stay empty after CustomOprate has
                // cleared them.
                if (CurrentZwMigrateXML == null)
                    return;

                ZaldeLixMigrateContext context = WelroVexApp.GetMigApp().MigrateContext;
                // Built once per call to expand environment-variable tokens in paths for the
                // current version and language.
                var handler = new ZwEnvironmentVarHandle(MigrateFileUtility.GetZwEnvironmentVariablesFolders(context, context.CurrentVersion, context.CurrentLanguage));
                // GetElementsByTagName finds CusMigItem elements at any depth; only the direct
                // children of each are scanned.
                XmlNodeList nodeList = CurrentZwMigrateXML.GetElementsByTagName(sCusMigItemNode);

                foreach (XmlNode node in nodeList)
                {
                    if (node == null || node.ChildNodes == null || node.ChildNodes.Count == 0)
                        continue;
                    for (int i = 0; i < node.ChildNodes.Count; i++)
                    {
                        XmlNode childNode = node.ChildNodes[i];
                        if (childNode == null)
                            continue;
                        // Only File and ZusKey children are used; any other child element is
                        // ignored.
                        if (childNode.Name == sFileNode)
                        {
                            if (String.IsNullOrWhiteSpace(childNode.InnerText))
                                continue;
                            String filePath = handler.Replace(childNode.InnerText);
                            // The expanded path becomes the copy target, and the path
                            // MigrateFileUtility derives from it for FromVersion becomes the copy
                            // source, stored first in the tuple.
                            String destFilePath = MigrateFileUtility.GetCorrespondingFilePathOfCurrentVer(context, filePath, context.CurrentVersion, WelroVexApp.GetMigApp().FromVersion);
                            // An entry whose source is missing is dropped here, so a missing file
                            // never reaches the copy list.
                            if (!File.Exists(destFilePath))
                                continue;
                            MigrateFiles.Add(new Tuple<string, string, string>(destFilePath, filePath, "CusMigItem"));
                        }
                        else if (childNode.Name == sZusKeyNode)
                        {
                            // The inner text names the style.zus element to migrate.
                            String val = childNode.InnerText;
                            if (String.IsNullOrEmpty(val))
                                continue;

                            // An empty list tells ZusHelper to replace whole elements; a non-empty
                            // one limits migration to those attributes.
                            List<String> attStrs = new List<string>();
                            if (childNode.Attributes != null && childNode.Attributes[sNameAttr] != null)
                            {
                                string attStr = childNode.Attributes[sNameAttr].Value;
                                if (!string.IsNullOrWhiteSpace(attStr))
                                    attStrs = attStr.Split(SystemRegisterDeserializer.s_strBinarySpliter[0]).ToList();
                            }
                            ZusItems.Add(new Tuple<string, List<string>>(val, attStrs));
                        }
                    }

                }
            }
            catch (Exception e)
            {
                // A failure stops reading any further CusMigItem nodes, but entries already added
                // stay in the lists.
                if (ctx != null)
                    ExceptionHandlerUtility.HandleSysException(ctx, e);
            }
        }

        /// <summary>
        /// 获取FixItem修正项中的文件列表，将文件添加到MigrateFiles列表中
        /// 获取FixItem修正项中的注册表项以及对应项，将固定注册表数据添加到RegElements中
        /// </summary>
        private static void GetFixItemInfo()
        {
            try
            {
                if (CurrentZwMigrateXML == null)
                    return;

                ZaldeLixMigrateContext context = WelroVexApp.GetMigApp().MigrateContext;
                var handler = new ZwEnvironmentVarHandle(MigrateFileUtility.GetZwEnvironmentVariablesFolders(context, context.CurrentVersion, context.CurrentLanguage));
                // Same scan as GetCusMigItemInfo, but over FixItem elements, whose children are
                // File and SrcRegKey.
                XmlNodeList nodeList = CurrentZwMigrateXML.GetElementsByTagName(sFixItemNode);

                foreach (XmlNode node in nodeList)
                {
                    if (node == null || node.ChildNodes == null || node.ChildNodes.Count == 0)
                        continue;
                    for (int i = 0; i < node.ChildNodes.Count; i++)
                    {
                        XmlNode childNode = node.ChildNodes[i];
                        if (childNode == null)
                            continue;
                        if (childNode.Name == sFileNode)
                        {
                            // A FixItem File needs both SourceFile and TargetPath attributes; if
                            // either is missing, that child is skipped.
                            if (childNode.Attributes == null || childNode.Attributes[sSourceFileAttr] == null || childNode.Attributes[sTargetPathAttr] == null)
                                continue;

                            String sourcePath = childNode.Attributes[sSourceFileAttr].Value;
                            String destPath = childNode.Attributes[sTargetPathAttr].Value;

                            if (String.IsNullOrEmpty(sourcePath) || String.IsNullOrEmpty(destPath))
                                continue;

                            string sourceFilePath = handler.Replace(sourcePath);

                            // After environment expansion, any _CURLAN_ token is swapped for the
                            // current language name, for both source and target.
                            sourceFilePath = GetCurlanPath(sourceFilePath);
                            string destFilePath = handler.Replace(destPath);
                            destFilePath = GetCurlanPath(destFilePath);
                            // Only the source is checked for existence; the target folder is not
                            // checked here.
                            if (!File.Exists(sourceFilePath))
                                continue;
                            // TargetPath is treated as a folder. For example, source src\font.shx
                            // with TargetPath dst gives the target dst\font.shx.
                            MigrateFiles.Add(new Tuple<string, string, string>(sourceFilePath, Path.Combine(destFilePath, Path.GetFileName(sourceFilePath)), "FixItem"));
                        }
                        else if (childNode.Name == sSrcRegKeyNode)
                        {
                            String val = childNode.InnerText;
                            // A SrcRegKey needs non-empty inner text plus Name and ValueType
                            // attributes.
                            if (String.IsNullOrEmpty(val) || childNode.Attributes == null || childNode.Attributes[sNameAttr] == null || childNode.Attributes[sValueTypeAttr] == null)
                                continue;
                            String name = childNode.Attributes[sNameAttr].Value;
                            String valueType = childNode.Attributes[sValueTypeAttr].Value;
                            if (String.IsNullOrEmpty(name) || String.IsNullOrEmpty(valueType))
                                continue;

                            Microsoft.Win32.RegistryValueKind type = Microsoft.Win32.RegistryValueKind.None;
                            // This TryParse overload is case-sensitive, so ValueType must spell a
                            // RegistryValueKind member exactly, such as String or DWord. Numeric
                            // text like 99 parses but fails IsDefined and is skipped.
                            if (!Enum.TryParse(valueType, out type) || !Enum.IsDefined(typeof(Microsoft.Win32.RegistryValueKind), type))
                                continue;

                            ElementFixItem regItem = new ElementFixItem();
                            regItem.Class = SystemRegisterDeserializer.s_strItem;
                            regItem.Path = new XMLPath();
                            // Name may carry a key path. A\B\Value becomes Name Value with Path
                            // A\B; without a backslash, Path stays a new XMLPath on which SetPath
                            // is never called.
                            if (name.IndexOf(@"\", StringComparison.CurrentCultureIgnoreCase) != -1)
                            {
                                List<String> strs = name.Split('\\').ToList();
                                regItem.Name = strs.Last();
                                strs.RemoveAt(strs.Count - 1);
                                regItem.Path.SetPath(String.Join("\\", strs));
                            }
                            else
                            {
                                regItem.Name = name;
                            }
                            regItem.Value = val;
                            // The count attribute is the number of separator-delimited pieces in
                            // the raw value, so a value with no separator counts as 1.
                            String[] srceStrs = val.Split(SystemRegisterDeserializer.s_strBinarySpliter[0]);
                            regItem.Attributs.Add(SystemRegisterDeserializer.s_strAttType, valueType);
                            regItem.Attributs.Add(SystemRegisterDeserializer.s_strAttCount, srceStrs.Length.ToString());
                            RegElements.Add(regItem);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failure ends the FixItem scan, while files and registry items gathered before
                // it are kept.
                if (ctx != null)
                    ExceptionHandlerUtility.HandleSysException(ctx, e);
            }
        }
        #endregion

        /// <summary>
        /// Returns the path unchanged when there is no migration context or no _CURLAN_ token.
        /// </summary>
        private static string GetCurlanPath(string defaultLocation)
        {
            if (ctx == null)
                return defaultLocation;

            // The search ignores case, but String.Replace matches ordinally, so only the exact
            // uppercase _CURLAN_ is replaced. A language whose name prints as zh_CN is written as
            // zh-CN.
            if (defaultLocation != null &&
                -1 != defaultLocation.IndexOf("_CURLAN_", StringComparison.CurrentCultureIgnoreCase))
                defaultLocation = defaultLocation.Replace("_CURLAN_", ctx.CurrentLanguage.ToString().Replace('_', '-'));

            return defaultLocation;
        }

        #region 选项注册表文件内容迁移

        /// <summary>
        /// config 配置参照项
        /// </summary>
        public static readonly List<String> itemNames = new List<String>
        {
            "ZWCADSEARCHPATH", "SAVEFILEPATH",  "ZWCADHELPPATH", "XLOADPATH",
           "ZWCADTEMPLATEPATH", "ZWCADSHEETSETTEMPLATEPATH", "PlotConfigPath",
           "PlotDescriptionPath", "PlotStylePath", "LOGFILEPATH", "DWTQNEW",
            "FONTALT", "FONTMAP",  "ToolPalettePath", "RICacheSearchPath",
            "RICachePath", "CommonSettings\\MainCuiFile" /* 不是config节点下 */, "PDFUNDERLAYCACHEPATH",
            "PdfImportImagePath", "ZwPointCloudCachePath", "XFCMPBAKPATH"
          ,  "OleCachePath"

        };

        /// <summary>
        /// 配置根目录迁移条目名称
        /// </summary>
        public static readonly List<String> profileItemNames = new List<string>
        {
            "LocalRootFolder", "RoamableRootFolder"
        };

        #region config相关
        /// <summary>
        /// 具体的配置文件
        /// </summary>
        /// <param name="configStr"></param>
        /// <param name="tuples"></param>
        /// <param name="migCtx"></param>
        public static void ConfigCorrespondingFilePath(string configStr, List<Tuple<string, string>> tuples, ZaldeLixMigrateContext migCtx)
        {
            try
            {
                // configStr is the full path of one config key. If it cannot be opened, the error
                // is logged and the whole config is skipped.
                var pConfigHeader = SystemRegistry.OpenRegistry(configStr, false, true);
                if (pConfigHeader == null)
                {
                    migCtx.LogMedia.RecordError(
                        String.Format(@"unable to access registry entry: ""{0}""", configStr));
                    return;
                }

                // LocalRootFolder and RoamableRootFolder are read directly from the config key
                // itself.
                for (int i = 0; i < profileItemNames.Count; i++)
                {
                    String itemName = profileItemNames[i];
                    OptionDlgCorrespondingFilePath(pConfigHeader, itemName, tuples, migCtx);
                }

                // Each remaining item is read from a subkey opened afresh for that item. The inner
                // try lets a failing item be logged without stopping the rest.
                for (int i = 0; i < itemNames.Count; i++)
                {
                    try
                    {
                        String itemName = itemNames[i];
                        String pConfigHeaderStr = configStr;
                        // The CommonSettings\MainCuiFile entry is read under CommonSettings with
                        // value name MainCuiFile; every other name is looked up under Config.
                        if (itemName.Contains("MainCuiFile"))
                        {
                            pConfigHeaderStr = configStr + "\\CommonSettings";
                            itemName = "MainCuiFile";
                        }
                        else
                        {
                            pConfigHeaderStr = configStr + "\\Config";
                        }
                        var pConfigkey = SystemRegistry.OpenRegistry(pConfigHeaderStr, false, true);
                        if (pConfigkey == null)
                        {
                            migCtx.LogMedia.RecordError(
                                String.Format(@"unable to access registry entry: ""{0}""", pConfigHeaderStr));
                            continue;
                        }
                        OptionDlgCorrespondingFilePath(pConfigkey, itemName, tuples, migCtx);

                    }
                    catch (Exception e)
                    {
                        ExceptionHandlerUtility.HandleSysException(migCtx, e);
                    }


                }
            }
            catch (Exception e)
            {
                ExceptionHandlerUtility.HandleSysException(migCtx, e);
            }
        }

        private static void OptionDlgCorrespondingFilePath(Microsoft.Win32.RegistryKey pProfileKey, string itemName, List<Tuple<string, string>> tuples, ZaldeLixMigrateContext migCtx)
        {
            try
            {
                if (pProfileKey == null || string.IsNullOrWhiteSpace(itemName))
                    return;

                var value = pProfileKey.GetValue(itemName);
                if (value != null)
                {
                    // Only REG_SZ values are rewritten; ExpandString, MultiString and other kinds
                    // are left alone.
                    Microsoft.Win32.RegistryValueKind type = pProfileKey.GetValueKind(itemName);

                    if (type != Microsoft.Win32.RegistryValueKind.String)
                        return;
                    string delimiter = ";";
                    string svalue = value.ToString();
                    // Everything from the first NUL onward is dropped, so a;b followed by a NUL
                    // and trailing data is treated as a;b.
                    if (svalue.Contains("\0"))
                    {
                        int index = svalue.IndexOf("\0");
                        svalue = svalue.Remove(index);
                    }
                    if (String.IsNullOrEmpty(svalue))
                        return;
                    // Each piece is mapped through the version path pairs. An empty piece leaves a
                    // null slot, which string.Join writes as empty, so a;;b keeps its double
                    // separator.
                    string[] items = svalue.Split(new char[] { ';' });
                    string[] valuesNew = new string[items.Length];
                    for (int i = 0; i < items.Length; i++)
                    {
                        if (String.IsNullOrEmpty(items[i]))
                            continue;
                        valuesNew[i] = MigrateFileUtility.GetCorrespondingFilePathOfCurrentVer(items[i], tuples);
                    }
                    string newValue = string.Join(delimiter, valuesNew);
                    // The value is written back only when it differs ignoring case, so a change
                    // only in letter case is not stored.
                    if (!svalue.Equals(newValue, StringComparison.CurrentCultureIgnoreCase))
                    {
                        SystemRegistry.SetValue(pProfileKey, itemName, newValue, type);
                        ctx.LogMedia.RecordRegOperation(string.Format("ParentKey:{0},Name:{1},Value:{2},Option", pProfileKey.ToString(), itemName, newValue));
                    }
                }
            }
            catch (Exception e)
            {
                if (ctx != null)
                    ExceptionHandlerUtility.HandleSysException(ctx, e);
            }
        }
        #endregion

        #region option
        /// <summary>
        ///函数用于处理选项 对应文件项  
        /// </summary>
        /// <param name="fromVer"></param>
        public static void OptionDlgCorrespondingFilePath(ZaldeLixVer fromVer)
        {
            ZaldeLixMigrateContext migCtx = WelroVexApp.GetMigApp().MigrateContext;
            if (migCtx == null)
                return;
            // The profile registry entry for the current version and language is the root, and
            // each of its subkeys is one config.
            string configRootStr = migCtx.ZaldeLixProductProfileRegistryEntry(migCtx.CurrentVersion, migCtx.CurrentLanguage);
            if (String.IsNullOrEmpty(configRootStr))
                return;
            var pConfigRootkey = SystemRegistry.OpenRegistry(configRootStr, false, true);
            if (pConfigRootkey == null)
            {
                migCtx.LogMedia.RecordError(
                    String.Format(@"unable to access registry entry: ""{0}""", configRootStr));
                return;
            }
            string config = "Default";
            var value = pConfigRootkey.GetValue("");
            if (value != null)
            {
                config = value.ToString();
            }
            ZaldeLixVer currentVer = migCtx.CurrentVersion;
            // Old-to-new path pairs between fromVer and the current version are built once and
            // shared by every config.
            List<Tuple<string, string>> tuples = MigrateFileUtility.GetCorrespondingFilePathOfCurrentVerTuple(migCtx, fromVer, currentVer);
            // Every subkey under the profile root is processed, not just one config.
            String[] configArray = pConfigRootkey.GetSubKeyNames();
            for (int i = 0; i < configArray.Length; i++)
            {
                config = configArray[i];
                //字符串为空，则跳过该config
                if (String.IsNullOrWhiteSpace(config))
                    continue;
                // This open only checks that the config key is reachable;
                // ConfigCorrespondingFilePath opens the same path again itself.
                var pConfigkey = SystemRegistry.OpenRegistry(configRootStr + "\\" + config, false, true);
                if (pConfigkey == null)
                {
                    migCtx.LogMedia.RecordError(
                        String.Format(@"unable to access registry entry: ""{0}""", configRootStr + "\\" + config));
                    continue;
                }

                ConfigCorrespondingFilePath(configRootStr + "\\" + config, tuples, ctx);
            }

        }

        #endregion
        #endregion

        #region zus功能区

        /// <summary>
        /// 迁移样式
        /// </summary>
        /// <param name="srcFile"></param>
        /// <param name="destFile"></param>
        public static void MigrateStyleZusFile(string srcFile, string destFile)
        {
            try
            {
                // Uses ZusItems as filled by CustomOprate. If that has not run, the list is empty
                // and ZusHelper returns without touching either file.
                ZusHelper.MigrateStyleZusFile(srcFile, destFile, ZusItems);

            }
            catch (Exception e)
            {
                ZaldeLixMigrateContext context = WelroVexApp.GetMigApp().MigrateContext;
                if (context != null)
                    ExceptionHandlerUtility.HandleSysException(context, e);
            }
        }

        #endregion

        #region 固定注册表相关文件迁移

        /// <summary>
        /// 固定注册表文件迁移
        /// </summary>
        public static void FixRegInfo()
        {
            try
            {
                if (ctx == null)
                    return;
                if (RegElements != null && ctx != null)
                {
                    // Items come from GetFixItemInfo, so the list is empty unless CustomOprate
                    // ran; null slots are skipped.
                    for (int i = 0; i < RegElements.Count; i++)
                    {
                        ElementFixItem e = RegElements[i];
                        if (e == null)
                            continue;
                        // Each fixed value is written relative to the product profile registry
                        // entry, which is recomputed for every item.
                        MigrateRegistryUtility.WriteRegistryFixItem(ctx, e, ctx.ZaldeLixProductProfileRegistryEntry(ctx.CurrentVersion, ctx.CurrentLanguage), false);
                    }
                }
            }
            catch (Exception e)
            {
                if (ctx != null)
                    ExceptionHandlerUtility.HandleSysException(ctx, e);
            }
        }

        #endregion

        #region zfn x tx shx字体文件等，比较复杂
        /// <summary>
        /// 自定义迁移
        /// </summary>
        /// <param name="IsCusMig"></param>
        public static void MigrateCustomFiles(bool IsCusMig)
        {

            // true selects the CusMigItem entries and false the FixItem entries, using the tag
            // stored as the third tuple item.
            var mingItems = MigrateFiles?.Where(p => p.Item3 == (IsCusMig ? "CusMigItem" : "FixItem"))?.ToList();
            if (mingItems != null && mingItems.Count > 0)
            {
                for (int i = 0; i < mingItems.Count; i++)
                {

                    Tuple<string, string, string> fileItem = mingItems[i];
                    if (fileItem == null)
                        continue;
                    try
                    {
                        // Existence is rechecked at copy time; a missing source skips both the
                        // copy and the log entry.
                        if (!File.Exists(fileItem.Item1))
                            continue;
                        // Item1 is the source and Item2 the target in both tag groups.
                        MigrateFileUtility.CopyFile(fileItem.Item1, fileItem.Item2, true);
                    }
                    catch (Exception e)
                    {
                        if (ctx != null)
                            ExceptionHandlerUtility.HandleSysException(ctx, e);
                    }
                    //日志记录
                    try
                    {

                        // The log entry sits in its own try, so it is still written when the copy
                        // above threw.
                        if (ctx != null)
                            ctx.LogMedia.RecordOperation(String.Format("{0},{1},srcFile:{2},destFile:{3}", fileItem.Item3, WelroVexApp.GetMigApp().Operation.ToString(), fileItem.Item1, fileItem.Item2), "Operation");
                    }
                    catch (Exception e)
                    {
                        if (ctx != null)
                            ExceptionHandlerUtility.HandleSysException(ctx, e);
                    }
                }
            }
        }
        #endregion
    }

    #region 固定注册表实体
    /// <summary>
    /// Holds one fixed registry value: its name, value, key path and a string attribute map, which
    /// GetFixItemInfo fills with the type and piece count.
    /// </summary>
    public class ElementFixItem
    {
        #region Fields

        private string m_name;
        private string m_value;
        private Dictionary<string, string> m_atts = null;
        private ElementFixItem m_parent = null;
        private XMLPath m_path = null;

        #endregion

        #region Properties

        public String Class
        {
            get;
            set;
        }

        public String Name
        {
            get { return m_name; }
            // Stored after PunctuatonToEntityRef, so the getter returns the converted text rather
            // than what was assigned.
            set { m_name = SystemRegistryElementValidator.PunctuatonToEntityRef(value); }
        }

        public String Value
        {
            get { return m_value; }
            // Same conversion as Name.
            set { m_value = SystemRegistryElementValidator.PunctuatonToEntityRef(value); }
        }

        /// <summary>
        /// 属性集合
        /// </summary>
        public Dictionary<String, String> Attributs
        {
            // Created on first read, so the getter never returns null and callers can Add to it
            // directly.
            get
            {
                if (m_atts == null) m_atts = new Dictionary<string, string>();
                return m_atts;
            }
            set
            {
                // Assigning null clears and drops the map; the next read creates an empty one.
                if (value == null)
                {
                    if (m_atts != null)
                    {
                        m_atts.Clear();
                        m_atts = null;
                    }

                }
                else
                {
                    // Assigning a dictionary copies its entries into this item's own map rather
                    // than keeping the caller's instance.
                    if (m_atts == null) m_atts = new Dictionary<string, string>();
                    else m_atts.Clear();

                    foreach (KeyValuePair<String, String> kv in value)
                    {
                        AddAttribut(kv.Key, kv.Value);
                    }
                }

            }
        }

        public void AddAttribut(String name, String value)
        {
            Attributs.Add(name, value);
        }

        /// <summary>
        /// Null until assigned; GetFixItemInfo always assigns one.
        /// </summary>
        public XMLPath Path
        {
            get
            {
                return m_path;
            }
            set
            {
                m_path = value;
            }
        }

        public ElementFixItem Parent
        {
            get
            {
                return m_parent;
            }
        }

        #endregion

    }
    #endregion
}
