/*
 * Holds the updater's run settings as one lazily created object. The private constructor parses
 * the process command line into company, product, language, year, platform, mode and plug-in
 * fields. It then fills the update-source fields from ZwUpdateConfig.xml and the version data from
 * HKEY_LOCAL_MACHINE. The product list and curProductIndex decide which product the registry keys,
 * XML node and version lookup refer to, so a change of Product or CurProductIndex followed by
 * GetZaldelixConfig reloads the values for that product. In restart mode Init skips all config
 * loading, and those fields stay empty until Deserialize or GetZaldelixConfig fills them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using System.Xml;
using Microsoft.Win32;

namespace WelnoRa.Model
{
    /// <summary>
    /// With this attribute, DataContractSerializer in Serialize and Deserialize handles every
    /// instance field, private and readonly ones included, without data-contract attributes;
    /// constants and the static instance are not part of that data.
    /// </summary>
    [Serializable]
    class LocalConfig
    {
        /// <summary>
        /// GetZwUpdateConfigPath appends this name straight onto a directory string, so that
        /// directory must already end in a separator.
        /// </summary>
        private const string UpdateConfigName = "ZwUpdateConfig.xml";
        /// <summary>
        /// Appended to Path.GetTempPath(), which ends in a separator, to form the root folder for
        /// downloads and serialized state.
        /// </summary>
        private const string ZALDELIXDownloadPath = "ZALDELIX_Download";
        /// <summary>
        /// Written with a backslash here; GetSystemAppdataPath converts it to the platform
        /// separator.
        /// </summary>
        private const string ZALDELIXPlugInPath = @"EVNOTEC\ApplicationPlugins";
        private const string ApplicationPluginsPath = "ApplicationPlugins";
        public const string selfFileName = "EldeTo.exe";
        public enum DownloadModeType
        {
            Normal,
            Dialog
        }
        /// <summary>
        /// Normal unless the command line gave the downloadMode key followed by exactly "dialog".
        /// </summary>
        public DownloadModeType DownLoadMode { get { return downLoadMode; } }
        public string EvnoTecOemProduct { get { return evnoTecOemProduct; } }
        /// <summary>
        /// True only after a product argument equal to ZWGEOProduct, since evnoTecOemProduct
        /// changes nowhere else.
        /// </summary>
        public bool IsZWGEOProduct() { return evnoTecOemProduct == ZWGEOProduct; }

        DownloadModeType downLoadMode = DownloadModeType.Normal;
        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safe mode runs the constructor, and with it the
        /// command-line parsing in Init, once, on the first read of Instance.
        /// </summary>
        private static readonly Lazy<LocalConfig> lazyInstance =
            new Lazy<LocalConfig>(() => new LocalConfig());

        public readonly string ZALDELIXSerializeTemp = @"SerializeTemp";
        /// <summary>
        /// GetZwUpdateConfigPath strips this name plus ".exe" from the executing assembly path, so
        /// that step matches only when the file is named EldeTo.exe, as in selfFileName.
        /// </summary>
        public readonly string UpdateExeName = "EldeTo";
        public readonly string ZALDELIXExeName = @"ZALDELIX";
        public readonly string ZWARCHProduct = @"ZWARCH";
        public readonly string ZWMECHProduct = @"ZWCADM";
        public readonly string ZWGEOProduct = @"ZWCADGEO";
        public readonly string ZWWSDProduct = @"ZWMEP_WSD";
        public readonly string ZWHAVCProduct = @"ZWMEP_HVAC";
        public readonly string ZWEAPProduct = @"ZWMEP_EAP";
        public readonly string ProductVersion = "ProductVersion";

        /// <summary>
        /// In multi-product runs its registry Location is the config folder; LoadUpdateInfo also
        /// uses it as a fallback folder. ParseCommandLineArgs replaces it with the product name for
        /// the multi-product products.
        /// </summary>
        string evnoTecOemProduct = "ZALDELIX";
        string company = "EVNOTEC";
        /// <summary>
        /// Ordered, duplicate-free product names built from product arguments; curProductIndex
        /// selects the entry that Product returns.
        /// </summary>
        List<string> productList = new List<string>();
        /// <summary>
        /// Starts at 0, so Product is the first list entry, or null while the list is empty.
        /// </summary>
        int curProductIndex = 0;
        string language = string.Empty;
        string year = string.Empty;
        string platform = string.Empty;
        string version = string.Empty;
        string vernum = string.Empty;

        public enum ModeType
        {
            None,
            Auto,
            Hand,
            Config,
            Restart,
            Install
        }
        ModeType eMode = ModeType.None;

        string sourceUrl = string.Empty;
        public enum UrlType
        {
            WebUrl,
            FtpUrl,
            ShareUrl
        }
        UrlType urlType = UrlType.WebUrl;
        string userName = string.Empty;
        string userPassword = string.Empty;
        string domain = string.Empty;

        string xmlName = string.Empty;
        /// <summary>
        /// Read from the urlMode attribute; an unparsable value leaves the previous number in
        /// place.
        /// </summary>
        int urlMode = 0;
        string xmlSourceUrl = string.Empty;
        string xmlDestinationPath = string.Empty;
        string productRegistryRootKey = string.Empty;
        string installationDirectory = string.Empty;

        public enum SpecialOperation
        {
            None,
            ProductVersion,
            MultiProduct
        }
        /// <summary>
        /// Set by product arguments or by the special argument, and read by ExecuteSpecialOperation
        /// and GetZwUpdateConfigPath.
        /// </summary>
        SpecialOperation specialOperationFlag = SpecialOperation.None;


        string plugIn = string.Empty;
        bool bIsNewSelf = false;
        string plugInPath = string.Empty;

        /// <summary>
        /// Set only by a mode value containing "restart"; LoadCommandLine returns it, and Init then
        /// skips loading the config files.
        /// </summary>
        bool bIsRestart = false;
        bool bIsInstall = false;

        /// <summary>
        /// Null rather than empty when no pipeName argument is given.
        /// </summary>
        string pipeName = null;
        string cadStartPar = string.Empty;

        /// <summary>
        /// Zero when the cadId argument is absent or its value does not parse.
        /// </summary>
        int cadProcessId = 0;

        public int progress = 0;


        /// <summary>
        /// Key kinds recognised by ParseCommandLineArgType; None marks a token that is a value
        /// rather than a key.
        /// </summary>
        private enum CommandLineArgsType
        {
            None,
            ArgsCompany,
            ArgsProduct,
            ArgsLanguage,
            ArgsYear,
            ArgsPlatform,
            ArgsVersion,
            ArgsVernum,
            ArgsMode,
            ArgsPlugIn,
            ArgsSpecial,
            ArgsPipeName,
            ArgsCadPar,
            ArgsNewSelf,
            ArgsCadProcessId,
            ArgsDownLoadMode
        }

        /// <summary>
        /// Private, so Instance is the only way to get the object and Init runs once per process.
        /// </summary>
        private LocalConfig()
        {
            Init();
        }

        // 获取可执行文件版本
        public string GetFileVersion(string filePath)
        {
            // Returns empty when reading the version info throws; FileVersion itself is null for a
            // file without version information.
            string exeVersion = string.Empty;

            try
            {
                // 获取版本信息
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(filePath);
                // 提取版本号
                exeVersion = versionInfo.FileVersion;
            }
            catch (Exception ex)
            {
                Logger.Log("get " + filePath + " Version exception: " + ex.Message);
            }

            return exeVersion;
        }

        // 从SOFTWARE\ZWSOFT的config.xml文件中读取更新信息
        private void LoadUpdateInfo()
        {
            // Built from the current Product, so a null Product leaves an empty path segment
            // between company and year.
            productRegistryRootKey = @"SOFTWARE\" + company + @"\" + Product + @"\" + year + @"\" + language;

            // resetInfo, this method's only caller's first step, has just cleared version, so the
            // version is always reread here for the current product.
            if (string.IsNullOrEmpty(version))
            {
                version = CurProductVersion();
            }
            // Falls back to the OEM product's installed folder when the first path is missing; if
            // both are missing, the update fields stay as resetInfo left them.
            string strFilePath = GetZwUpdateConfigPath();
            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver stops Load from fetching external DTDs or entities that the file
            // references.
            xmlDoc.XmlResolver = null;
            if (!File.Exists(strFilePath))
            {
                Logger.Log("LoadUpdateInfo " + strFilePath + " not exist");
                strFilePath = LoadEvnoTecOEMInstallationDirectory() + UpdateConfigName;
                if (!File.Exists(strFilePath))
                {
                    Logger.Log(strFilePath + " not exist1");
                    return;
                }
            }

            //根据路径打开文件
            xmlDoc.Load(strFilePath);

            // Only direct children of the root element are searched below.
            XmlNode node = xmlDoc.DocumentElement; //选择文档的根结点

            if (node == null)
            {
                return;
            }
            string strNode = string.Empty;
            // The updater's own entry (ELDETO) reads its server data from a different node than
            // the products do.
            if (false == IsUpdHostInfo)
            {
                strNode = "LocalConfigs";
            }
            else
            {
                strNode = "UpdateExeConfigs";
            }
            // Only the first child with the chosen name is read, because of the break at the end
            // of the loop body; if none matches, xmlSourceUrl and xmlDestinationPath stay empty.
            foreach (XmlNode xNode1 in node.ChildNodes)
            {
                if (xNode1 == null || xNode1.Name != strNode)//选择下一级结点*** xns的路径    
                {
                    continue;
                }
                XmlAttribute xAttribute;
                // The three source attributes are tried in this order, so sourceUrl wins over
                // ftpUrl and ftpUrl wins over shareUrl. Credentials are read only for the ftp and
                // share kinds, and urlMode only for the web kind.
                xAttribute = xNode1.Attributes["sourceUrl"];
                if (xAttribute != null)
                {
                    urlType = UrlType.WebUrl;
                    sourceUrl = xAttribute.Value;
                    XmlAttribute xAttributeMode = xNode1.Attributes["urlMode"];
                    if (xAttributeMode != null)
                    {
                        int mode;
                        if (int.TryParse(xAttributeMode.Value, out mode))
                        {
                            urlMode = mode;
                        }
                    }
                    else
                    {
                        // A web source without urlMode resets the mode to 0 rather than keeping an
                        // older value.
                        urlMode = 0;
                    }
                }
                else if ((xAttribute = xNode1.Attributes["ftpUrl"]) != null)
                {
                    urlType = UrlType.FtpUrl;
                    sourceUrl = xAttribute.Value;

                    XmlAttribute xAttributeUserName = xNode1.Attributes["userName"];
                    if (xAttributeUserName != null)
                    {
                        userName = xAttributeUserName.Value;
                    }
                    XmlAttribute xAttributePassword = xNode1.Attributes["password"];
                    if (xAttributePassword != null)
                    {
                        userPassword = xAttributePassword.Value;
                    }
                }
                else if ((xAttribute = xNode1.Attributes["shareUrl"]) != null)
                {
                    urlType = UrlType.ShareUrl;
                    sourceUrl = xAttribute.Value;

                    XmlAttribute xAttributeUserName = xNode1.Attributes["userName"];
                    if (xAttributeUserName != null)
                    {
                        userName = xAttributeUserName.Value;
                    }
                    XmlAttribute xAttributePassword = xNode1.Attributes["password"];
                    if (xAttributePassword != null)
                    {
                        userPassword = xAttributePassword.Value;
                    }
                    XmlAttribute xAttributeDomain = xNode1.Attributes["domain"];
                    if (xAttributeDomain != null)
                    {
                        domain = xAttributeDomain.Value;
                    }
                }
                XmlAttribute xAttributeXmlName = xNode1.Attributes["xmlName"];
                if (xAttributeXmlName != null)
                {
                    xmlName = xAttributeXmlName.Value;
                }

                // The empty case is only logged; the URL and destination below are still built
                // from the empty parts.
                if(string.IsNullOrEmpty(xmlName) || string.IsNullOrEmpty(sourceUrl))
                {
                    Logger.Log("update LoadInfo xmlName or url is empty");
                }

                // Example: sourceUrl "S/", year "Y" and xmlName "N.xml" give "S/Y/N.xml", so
                // sourceUrl must end with a slash.
                xmlSourceUrl = sourceUrl + year + @"/" + xmlName;

                string sTempPath = GetSystemTempPath();
                // GetSystemTempPath creates the ZALDELIX_Download temp folder if needed, and the
                // file keeps its xmlName there.
                xmlDestinationPath = Path.Combine(sTempPath, xmlName);

                break;
            }

            // Read from the registry even when no matching node was found.
            installationDirectory = LoadInstallationDirectory();


        }

        // 清除原有的配置文件
        private void resetInfo()
        {
            // Clears only the fields the loaders fill; command-line fields such as company, year,
            // language, platform, plug-in and the product list are kept.
            version = string.Empty;
            urlType = UrlType.WebUrl;
            vernum = string.Empty;

            sourceUrl = string.Empty;
            urlType = UrlType.WebUrl;
            userName = string.Empty;
            userPassword = string.Empty;
            domain = string.Empty;

            xmlName = string.Empty;
            urlMode = 0;
            xmlSourceUrl = string.Empty;
            xmlDestinationPath = string.Empty;
            productRegistryRootKey = string.Empty;
            installationDirectory = string.Empty;

            // Also empties the dictionary held by UpdateConfig.Instance, so entries loaded for the
            // previous product do not remain.
            UpdateConfig.Instance.UpdataInfoDictionary.Clear();
        }

        // 重新加载当前产品的更新配置
        public void GetZaldelixConfig()
        {
            // Unlike Init, this runs even in restart mode and clears the previous product's values
            // first. A plug-in run rereads its plug-in entry; any other run goes through
            // LoadUpdateInfo, with its fallback folder and its choice of node.
            resetInfo();

            if (!string.IsNullOrEmpty(plugIn))
            {
                LoadPlugInConfig();
            }
            else
            {
                LoadUpdateInfo();
            }
            // Runs after loading, so a ProductVersion flag replaces the version read above
            // whenever the registry holds a value.
            ExecuteSpecialOperation();
        }

        public void CopyFrom(LocalConfig localConfig)
        {
            // Mode, plug-in, pipe, restart, new-self, CAD and index fields are not copied and keep
            // the values the command line gave this object.
            company = localConfig.company;

            // Assigns the other object's list reference, so both objects then share one list.
            productList = localConfig.productList;

            language = localConfig.language;
            year = localConfig.year;
            platform = localConfig.platform;
            version = localConfig.version;
            vernum = localConfig.vernum;

            sourceUrl = localConfig.sourceUrl;
            xmlName = localConfig.xmlName;
            xmlSourceUrl = localConfig.xmlSourceUrl;
            xmlDestinationPath = localConfig.xmlDestinationPath;
            productRegistryRootKey = localConfig.productRegistryRootKey;
            installationDirectory = localConfig.installationDirectory;
            specialOperationFlag = localConfig.specialOperationFlag;
            
            urlType = localConfig.urlType;
            userName = localConfig.userName;
            userPassword = localConfig.userPassword;
            domain = localConfig.domain;
            urlMode = localConfig.urlMode;
        }

        public static LocalConfig Instance { get { return lazyInstance.Value; } }

        public string Company
        {
            get
            {
                return company;
            }
        }

        public string Product
        {
            get
            {

                // Null when the list is empty, which is the case when no product argument was
                // given.
                if (curProductIndex >= 0 && curProductIndex < productList.Count)
                {
                    return productList[curProductIndex];
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // A name not in the list leaves the index unchanged; a match goes through
                // CurProductIndex, so the version is reloaded.
                for (int i = 0; i < productList.Count; i++)
                {
                    if (productList[i] == value)
                    {
                        CurProductIndex = i;
                        break;
                    }
                }
            }
        }

        public int ProductListCount
        {
            get { return productList.Count; }
        }

        /// <summary>
        /// Duplicates are skipped, so repeated product arguments do not shift the indices of
        /// earlier entries.
        /// </summary>
        private void AddProduct(string product)
        {
            if (!productList.Contains(product))
            {
                productList.Add(product);
            }
        }

        public int CurProductIndex
        {
            get { return curProductIndex; }
            set
            {
                // Out-of-range values are ignored without error. A valid index rereads version for
                // the new product, but the URL fields keep the old product's values until
                // GetZaldelixConfig runs.
                if (value >= 0 && value < productList.Count)
                {
                    curProductIndex = value;
                    // load local regerdit from product curProductIndex
                    version = CurProductVersion();
                }
            }

        }

        public string Language
        {
            get
            {
                return language;
            }
        }
        public string Year
        {
            get
            {
                return year;
            }
        }
        public string Platform
        {
            get
            {
                return platform;
            }
        }
        public string Version
        {
            get
            {
                return version;
            }
        }
        public string Vernum
        {
            get
            {
                return vernum;
            }
        }
        public ModeType Mode
        {
            get
            {
                return eMode;
            }
        }

        public string SourceUrl
        {
            get
            {
                return sourceUrl;
            }
        }
        public UrlType UrlTypeVal
        {
            get
            {
                return urlType;
            }
        }
        public string UserName
        {
            get
            {
                return userName;
            }
        }
        public string UserPassword
        {
            get
            {
                return userPassword;
            }
        }
        public string Domain
        {
            get
            {
                return domain;
            }
        }
        public string XmlName
        {
            get
            {
                return xmlName;
            }
        }
        public int UrlMode
        {
            get
            {
                return urlMode;
            }
        }
        public string XmlSourceUrl
        {
            get
            {
                return xmlSourceUrl;
            }
        }
        public string XmlDestinationPath
        {
            get
            {
                return xmlDestinationPath;
            }
        }
        public string ProductRegistryRootKey
        {
            get
            {
                return productRegistryRootKey;
            }
        }
        public string InstallationDirectory
        {
            get
            {
                return installationDirectory;
            }
        }
        public SpecialOperation SpecialOperationFlag
        {
            get
            {
                return specialOperationFlag;
            }
        }

        public string PlugIn
        {
            get
            {
                return plugIn;
            }
        }
        /// <summary>
        /// ELDETO is the updater itself, added to every product list by the product argument.
        /// </summary>
        public bool IsUpdHostInfo
        {
            get
            {
                // Depends on the current index, so the result changes when CurProductIndex moves
                // to or from the ELDETO entry.
                if (Product == @"ELDETO")
                {
                    return true;
                }
                return false;
            }
        }
        public bool IsNewSelf
        {
            get
            {
                return bIsNewSelf;
            }
        }

        public string PlugInPath
        {
            get
            {
                return plugInPath;
            }
        }
        public bool IsRestart
        {
            get
            {
                return bIsRestart;
            }
        }

        public bool IsInstall
        {
            get
            {
                return bIsInstall;
            }
        }

        public string PipeName
        {
            get
            {
                return pipeName;
            }
        }
        public string CadStartPar
        {
            get
            {
                return cadStartPar;
            }
        }

        public int CadProcessId
        {
            get
            {
                // Every read writes the id to the log.
                Logger.Log(cadProcessId.ToString());
                return cadProcessId;
            }
            set
            {
                cadProcessId = value;
            }
        }
        CommandLineArgsType ParseCommandLineArgType(string args)
        {
            // Keys are matched by case-sensitive substring in this order, so the first listed word
            // found wins, and any token containing one of them, even a value, is taken as a key.
            // Example: "product" is tested before "version", so a token "productversion" becomes
            // ArgsProduct.
            if (args.Contains("company"))
            {
                return CommandLineArgsType.ArgsCompany;
            }
            else if (args.Contains("product"))
            {
                return CommandLineArgsType.ArgsProduct;
            }
            else if (args.Contains("language"))
            {
                return CommandLineArgsType.ArgsLanguage;
            }
            else if (args.Contains("year"))
            {
                return CommandLineArgsType.ArgsYear;
            }
            else if (args.Contains("platform"))
            {
                return CommandLineArgsType.ArgsPlatform;
            }
            else if (args.Contains("version"))
            {
                return CommandLineArgsType.ArgsVersion;
            }
            else if (args.Contains("vernum"))
            {
                return CommandLineArgsType.ArgsVernum;
            }
            else if (args.Contains("mode"))
            {
                return CommandLineArgsType.ArgsMode;
            }
            else if (args.Contains("plugIn"))
            {
                return CommandLineArgsType.ArgsPlugIn;
            }
            else if (args.Contains("special"))
            {
                return CommandLineArgsType.ArgsSpecial;
            }
            else if(args.Contains("pipeName"))
            {
                return CommandLineArgsType.ArgsPipeName;
            }
            else if (args.Contains("cadPar"))
            {
                return CommandLineArgsType.ArgsCadPar;
            }
            else if (args.Contains("newSelf"))
            {
                return CommandLineArgsType.ArgsNewSelf;
            }
            else if (args.Contains("cadId"))
            {
                return CommandLineArgsType.ArgsCadProcessId;
            }
            else if(args.Contains("downloadMode"))
            {
                return CommandLineArgsType.ArgsDownLoadMode;
            }
            return CommandLineArgsType.None;
        }

        void ParseCommandLineArgs(CommandLineArgsType eArgsType, string args)
        {

            // Tokens parsed with None, meaning no key came before them, match no case and are
            // dropped.
            switch (eArgsType)
            {
                case CommandLineArgsType.ArgsCompany:
                {
                    company = args;
                    break;
                }
                // MultiProduct products put ZALDELIX first in the list, then the product, then
                // ELDETO, so index 0 is ZALDELIX for them and the product itself otherwise.
                case CommandLineArgsType.ArgsProduct:
                {
                    // ZWCADM only sets the ProductVersion flag; each of the other five named
                    // products switches to multi-product mode and becomes the OEM product used for
                    // registry lookups.
                    if (args.Equals(ZWMECHProduct))
                    {
                        specialOperationFlag = SpecialOperation.ProductVersion;
                    }
                    else if(args.Equals(ZWARCHProduct))
                    {
                        specialOperationFlag = SpecialOperation.MultiProduct;
                        evnoTecOemProduct = ZWARCHProduct;
                    }
                    else if (args.Equals(ZWGEOProduct))
                    {
                        specialOperationFlag = SpecialOperation.MultiProduct;
                        evnoTecOemProduct = ZWGEOProduct;
                    }
                    else if (args.Equals(ZWWSDProduct))
                    {
                        specialOperationFlag = SpecialOperation.MultiProduct;
                        evnoTecOemProduct = ZWWSDProduct;
                    }
                    else if (args.Equals(ZWHAVCProduct))
                    {
                        specialOperationFlag = SpecialOperation.MultiProduct;
                        evnoTecOemProduct = ZWHAVCProduct;
                    }
                    else if (args.Equals(ZWEAPProduct))
                    {
                        specialOperationFlag = SpecialOperation.MultiProduct;
                        evnoTecOemProduct = ZWEAPProduct;
                    }
                    if (specialOperationFlag == SpecialOperation.MultiProduct)
                    {
                        AddProduct(ZALDELIXExeName);
                    }
                    if (!productList.Contains(args))
                    {
                        AddProduct(args);
                    }

                    AddProduct(@"ELDETO");
                    break;
                }
                case CommandLineArgsType.ArgsLanguage:
                {
                    language = args;
                    break;
                }
                case CommandLineArgsType.ArgsYear:
                {
                    year = args;
                    break;
                }
                case CommandLineArgsType.ArgsPlatform:
                {
                    platform = args;
                    break;
                }
                case CommandLineArgsType.ArgsVersion:
                {
                    version = args;
                    break;
                }
                case CommandLineArgsType.ArgsVernum:
                {
                    // The text after the last underscore becomes the platform, overriding any
                    // earlier platform argument. Example: "A_B_x64" gives platform "x64" and
                    // vernum "A_B". A value with no underscore, such as "AB", sets platform to
                    // "AB", and vernum stays "AB".
                    string[] temp = args.Split(new char[] {'_'});
                    if (temp.Length > 0)
                    {
                        platform = temp[temp.Length - 1];
                        vernum = args.Replace("_" + platform, "");
                    }
                    else
                    {
                        vernum = args;
                    }

                    break;
                }
                case CommandLineArgsType.ArgsMode:
                {
                    string temp = args;
                    // The first matching word wins, so a value containing both "auto" and
                    // "restart" selects Auto and does not set bIsRestart.
                    if (temp.Contains("auto"))
                    {
                        eMode = ModeType.Auto;
                    }
                    else if (temp.Contains("hand"))
                    {
                        eMode = ModeType.Hand;
                    }
                    else if (temp.Contains("config"))
                    {
                        eMode = ModeType.Config;
                    }
                    else if (temp.Contains("restart"))
                    {
                        eMode = ModeType.Restart;
                        bIsRestart = true;
                    }
                    else if (temp.Contains("install"))
                    {
                        eMode = ModeType.Install;
                        bIsInstall = true;
                    }
                    break;
                }
                case CommandLineArgsType.ArgsPlugIn:
                {
                    // Forces Hand mode; a mode argument placed after plugIn overrides it, and one
                    // placed before it is replaced.
                    plugIn = args;
                    // using EldeTo.exe directly
                    eMode = ModeType.Hand;
                    break;
                }
                case CommandLineArgsType.ArgsSpecial:
                {
                    string temp = args;
                    if (temp.Contains("ProductVersion"))
                    {
                        specialOperationFlag = SpecialOperation.ProductVersion;
                    }
                    break;
                }
                case CommandLineArgsType.ArgsPipeName:
                {
                    pipeName = args;
                    break;
                }
                case CommandLineArgsType.ArgsCadPar:
                {
                    cadStartPar = args;
                    break;
                }
                case CommandLineArgsType.ArgsNewSelf:
                {
                    // The flag is set only when some value token follows the newSelf key; the
                    // value itself is ignored.
                    bIsNewSelf = true;
                    break;
                }
                case CommandLineArgsType.ArgsCadProcessId:
                {
                    // A failed parse writes 0 into cadProcessId.
                    int.TryParse(args, out cadProcessId);
                    break;
                }
                case CommandLineArgsType.ArgsDownLoadMode:
                {
                    // Exact, case-sensitive match; any other value keeps Normal.
                    if(args.Equals("dialog"))
                    {
                        downLoadMode = DownloadModeType.Dialog;
                    }
                    break;
                }
            }
        }
        
        /// <summary>
        /// A restart run returns right after parsing, so config files, registry paths and
        /// ExecuteSpecialOperation are skipped. A plug-in run reads its plug-in entry; any other
        /// run reads the LocalConfigs node through LoadLocalConfig.
        /// </summary>
        void Init()
        {
            if (LoadCommandLine())
            {
                return;
            }
            else if (!string.IsNullOrEmpty(plugIn))
            {
                LoadPlugInConfig();
            }
            else
            {
                LoadLocalConfig();
            }
            ExecuteSpecialOperation();
        }

        //load config.xml from Args
        public bool LoadCommandLine()
        {
            // Index 0 holds the executable path, so parsing starts at 1.
            string[] CommandLineArgs = Environment.GetCommandLineArgs();

            Logger.Log(string.Format("cmdLine: {0}", string.Join(" ", CommandLineArgs)));

            CommandLineArgsType argsType = CommandLineArgsType.None;
            if (CommandLineArgs.Length > 1)
            {
                // Tokens are read as key, then value. Example: "-year Y -newSelf 1" sets year to
                // "Y" and sets bIsNewSelf. With two keys in a row, only the second applies, and a
                // value that follows another value has no key and is dropped.
                for (int i = 1; i < CommandLineArgs.Length; i++)
                {
                    CommandLineArgsType tmp;
                    tmp = ParseCommandLineArgType(CommandLineArgs[i]);
                    if (tmp != CommandLineArgsType.None)
                    {
                        argsType = tmp;
                        continue;
                    }
                    ParseCommandLineArgs(argsType, CommandLineArgs[i]);
                    // Reset so that each key applies to a single value only.
                    argsType = CommandLineArgsType.None;
                }
            }
            // True only in restart mode, which tells Init to stop after parsing.
            return bIsRestart;
        }

        public string GetZwUpdateConfigPath()
        {
            // Multi-product runs take the folder from the OEM product's registry Location, which
            // must end in a separator. If that value or key is missing, the result is just the
            // file name, resolved against the current directory.
            if (SpecialOperationFlag == SpecialOperation.MultiProduct)
            {
                return LoadEvnoTecOEMInstallationDirectory() + UpdateConfigName;
            }
            else
            {
                string filePath = Assembly.GetExecutingAssembly().Location;
                // Example: a path ending in "\EldeTo.exe" becomes the folder path with its
                // trailing backslash, and the config file name is then appended.
                string localConfigDir = filePath.Replace(UpdateExeName + ".exe", "");
                return localConfigDir + UpdateConfigName;
            }
        }
        // 读exe目录下的config.xml文件
        public void LoadLocalConfig()
        {
            // Unlike LoadUpdateInfo, this has no fallback folder, always reads the LocalConfigs
            // node, and reads urlMode for every source kind.
            productRegistryRootKey = @"SOFTWARE\" + company + @"\" + Product + @"\" + year + @"\" + language;

            // Keeps a version given on the command line; otherwise reads it for the current
            // product.
            if (string.IsNullOrEmpty(version))
            {
                version = CurProductVersion();
            }
            string strFilePath = GetZwUpdateConfigPath();
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            // A missing file returns before the URL, destination and installation directory are
            // set.
            if (!File.Exists(strFilePath))
            {
                return;
            }

            //根据路径打开文件
            xmlDoc.Load(strFilePath);

            XmlNode node = xmlDoc.DocumentElement; //选择文档的根结点

            if (node == null)
            {
                return;
            }
            // Only the first LocalConfigs child is read, because of the break at the end of the
            // loop body.
            foreach (XmlNode xNode1 in node.ChildNodes)
            {
                if (xNode1 == null || xNode1.Name != "LocalConfigs")//选择下一级结点*** xns的路径    
                {
                    continue;
                }
                XmlAttribute xAttribute;
                xAttribute = xNode1.Attributes["sourceUrl"];
                if (xAttribute != null)
                {
                    urlType = UrlType.WebUrl;
                    sourceUrl = xAttribute.Value;
                }
                else if ((xAttribute = xNode1.Attributes["ftpUrl"]) != null)
                {
                    urlType = UrlType.FtpUrl;
                    sourceUrl = xAttribute.Value;

                    XmlAttribute xAttributeUserName = xNode1.Attributes["userName"];
                    if (xAttributeUserName != null)
                    {
                        userName = xAttributeUserName.Value;
                    }
                    XmlAttribute xAttributePassword = xNode1.Attributes["password"];
                    if (xAttributePassword != null)
                    {
                        userPassword = xAttributePassword.Value;
                    }
                }
                else if ((xAttribute = xNode1.Attributes["shareUrl"]) != null)
                {
                    urlType = UrlType.ShareUrl;
                    sourceUrl = xAttribute.Value;

                    XmlAttribute xAttributeUserName = xNode1.Attributes["userName"];
                    if (xAttributeUserName != null)
                    {
                        userName = xAttributeUserName.Value;
                    }
                    XmlAttribute xAttributePassword = xNode1.Attributes["password"];
                    if (xAttributePassword != null)
                    {
                        userPassword = xAttributePassword.Value;
                    }
                    XmlAttribute xAttributeDomain = xNode1.Attributes["domain"];
                    if (xAttributeDomain != null)
                    {
                        domain = xAttributeDomain.Value;
                    }
                }
                XmlAttribute xAttributeXmlName = xNode1.Attributes["xmlName"];
                if (xAttributeXmlName != null)
                {
                    xmlName = xAttributeXmlName.Value;
                }

                XmlAttribute xAttributeUrlMode = xNode1.Attributes["urlMode"];
                if (xAttributeUrlMode != null)
                {
                    int mode;
                    if (int.TryParse(xAttributeUrlMode.Value, out mode))
                    {
                        urlMode = mode;
                    }
                }
                break;
            }

            // Built even when no LocalConfigs node was found, which gives "Y/" for year "Y" and
            // empty fields. With sourceUrl "S/", year "Y" and xmlName "N.xml" it is "S/Y/N.xml".
            xmlSourceUrl = sourceUrl + year + @"/" + xmlName;
            string s = GetSystemTempPath();
            // An empty xmlName makes Path.Combine return the temp folder itself.
            xmlDestinationPath = Path.Combine(s, xmlName);

            installationDirectory = LoadInstallationDirectory();
        }

        // 加载当前插件的插件配置文件
        public void LoadPlugInConfig()
        {
            //根据路径打开文件
            string Path = GetZwUpdateConfigPath();
            // Reads the element named after the plug-in inside the first PlugIn node. Its version
            // replaces the current version, and its sourceUrl becomes the full list URL, without
            // the year and xmlName composition the product loaders use.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            // There is no existence check here, so a missing file throws out of Init or
            // GetZaldelixConfig.
            xmlDoc.Load(Path);

            XmlNode node = xmlDoc.DocumentElement; //选择文档的根结点

            if (node == null)
            {
                return;
            }
            // Only the first PlugIn node is searched; if it holds no element named after the
            // plug-in, version and xmlSourceUrl keep their earlier values.
            foreach (XmlNode xNode in node.ChildNodes)
            {
                if (xNode == null || xNode.Name != "PlugIn")//选择下一级结点*** xns的路径    
                {
                    continue;
                }
                foreach (XmlNode xNode2 in xNode.ChildNodes)
                {
                    if (xNode2 == null || xNode2.Name != plugIn)
                    {
                        continue;
                    }
                    XmlAttribute xAttribute;

                    xAttribute = xNode2.Attributes["version"];
                    if (xAttribute != null)
                    {
                        version = xAttribute.Value;
                    }
                    xAttribute = xNode2.Attributes["sourceUrl"];
                    if (xAttribute != null)
                    {
                        xmlSourceUrl = xAttribute.Value;
                    }
                    break;
                }
                break;
            }
            // Both paths are set even when no entry matched. Example: plug-in "P" gives
            // AppData\EVNOTEC\ApplicationPlugins\P.bundle, and a destination file
            // "PUpdateConfig.xml" in the download temp folder.
            plugInPath = GetSystemAppdataPath();
            string s = GetSystemTempPath();
            xmlDestinationPath = System.IO.Path.Combine(s, plugIn + "UpdateConfig.xml");
        }

        public string GetSystemTempPath()
        {
            // Path.GetTempPath ends in a separator, so plain concatenation yields a subfolder;
            // every call creates the folder if it is missing.
            string downloadFolderPath = Path.GetTempPath() + ZALDELIXDownloadPath;
            if (!Directory.Exists(downloadFolderPath))
            {
                Directory.CreateDirectory(downloadFolderPath);
            }
            return downloadFolderPath;
        }
        public string GetSystemAppdataPath()
        {
            string appDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string plugInFolderPath = Path.Combine(appDataFolderPath, ZALDELIXPlugInPath.Replace('\\', Path.DirectorySeparatorChar), plugIn + ".bundle");
            return plugInFolderPath;
        }

        public string GetZALDELIXApplicationPluginsPath()
        {
            // Based on the process's current directory, not the executable's folder, so the result
            // changes with the working directory.
            string appDataFolderPath = Environment.CurrentDirectory;
            string plugInFolderPath = Path.Combine(appDataFolderPath, ApplicationPluginsPath, plugIn + ".bundle");
            return plugInFolderPath;
        }


        // 获取当前产品的注册表路径
        string GetLocalMachineRegreditCfgKey()
        {
            // Example: company C, product P and year Y give SOFTWARE\C\P\Y for "x64". Any other
            // platform, including an empty one or "X64" in another case, uses the WOW6432Node
            // branch.
            string subKey = @"SOFTWARE\" + company + @"\" + Product + @"\" + year;
            if (!platform.Equals("x64"))
            {
                subKey = @"SOFTWARE\WOW6432Node\" + company + @"\" + Product + @"\" + year;
            }


            return subKey;
        }
        // 加载当前产品的配置信息
        public string LoadLocalMachineRegreditCfg(string subKey, string name)
        {
            // Returns empty when the key is missing and null when the value is missing; a
            // non-string value such as a DWORD makes the cast throw.
            string version = string.Empty;
            RegistryKey rootKey = Registry.LocalMachine;

            // OpenSubKey with one argument opens the key read-only under HKEY_LOCAL_MACHINE.
            RegistryKey registryKey = rootKey.OpenSubKey(subKey);
            if (registryKey == null)
            {
                return version;
            }
            version = (string)registryKey.GetValue(name);

            registryKey.Close();
            return version;
        }

        public string CurProductVersion()
        {
            // The ELDETO entry uses the file version of the running executable instead of a
            // registry value.
            if (false == IsUpdHostInfo)
            {
                return LoadLocalMachineRegreditCfgLanguageVersion();
            }
            else
            {
                return GetFileVersion(Assembly.GetExecutingAssembly().Location);
            }
        }


        // 加载当前产品的语言版本号
        public string LoadLocalMachineRegreditCfgLanguageVersion()
        {
            string subKey = GetLocalMachineRegreditCfgKey();
            // Example: product P and language L give the value name "P.L.Version" under the year
            // key.
            string name = Product + @"." + language + @".Version";
            return LoadLocalMachineRegreditCfg(subKey, name);
        }
        // 加载cad核心版本号
        public string LoadLocalMachineRegreditCfgCoreVersion()
        {
            string subKey = GetLocalMachineRegreditCfgKey();
            string name = "Core.Version";
            return LoadLocalMachineRegreditCfg(subKey, name);
        }
        public string LoadInstallationDirectory()
        {
            // Location sits one level deeper, under the language subkey.
            string subKey = GetLocalMachineRegreditCfgKey() + @"\" + language;
            string name = @"Location";
            return LoadLocalMachineRegreditCfg(subKey, name);
        }
        public string LoadEvnoTecOEMInstallationDirectory()
        {
            // The OEM product name replaces the current product, and unlike
            // GetLocalMachineRegreditCfgKey no WOW6432Node branch is used.
            string subKey = @"SOFTWARE\" + company + @"\" + evnoTecOemProduct + @"\" + year + @"\" + language;
            string name = @"Location";
            return LoadLocalMachineRegreditCfg(subKey, name);
        }
        public string LoadLocalMachineRegreditCfgProductVersion()
        {
            string subKey = GetLocalMachineRegreditCfgKey() + @"\" + language;
            string name = @"ProductVersion";
            return LoadLocalMachineRegreditCfg(subKey, name);
        }

        public void ExecuteSpecialOperation()
        {
            // MultiProduct has no case here; its effect comes through GetZwUpdateConfigPath and
            // the product list.
            switch (SpecialOperationFlag)
            {
                case SpecialOperation.None:
                {
                    break;
                }
                case SpecialOperation.ProductVersion:
                {
                    // The version is replaced only when the registry value is non-empty, so a
                    // missing key keeps the earlier one.
                    string temp = LoadLocalMachineRegreditCfgProductVersion();
                    if (!string.IsNullOrEmpty(temp))
                    {
                        version = temp;
                    }
                    break;
                }
            }
        }

        public void Serialize()
        {
            // The file lands at <temp>\ZALDELIX_Download\SerializeTemp\WelnoRa.Model.LocalConfig,
            // because ToString is not overridden and returns the full type name; FileMode.Create
            // overwrites an earlier file.
            string temp = Path.Combine(GetSystemTempPath(), ZALDELIXSerializeTemp) + Path.DirectorySeparatorChar;
            if (!Directory.Exists(temp))
            {
                Directory.CreateDirectory(temp);
            }

            string SerializeConfigPath = temp + ToString();
            // For a [Serializable] type this serializer writes every instance field, including
            // credentials and the product list.
            DataContractSerializer serializer = new DataContractSerializer(typeof(LocalConfig));
            using (Stream s = new FileStream(SerializeConfigPath, FileMode.Create))

                serializer.WriteObject(s, this);
        }
        public bool Deserialize()
        {
            string temp = Path.Combine(GetSystemTempPath(), ZALDELIXSerializeTemp) + Path.DirectorySeparatorChar;
            // Returns false only when the folder is missing; a missing file inside it makes
            // FileStream throw.
            if (!Directory.Exists(temp))
            {
                return false;
            }

            string SerializeConfigPath = temp + ToString();

            DataContractSerializer serializer = new DataContractSerializer(typeof(LocalConfig));
            using (Stream s = new FileStream(SerializeConfigPath, FileMode.Open))
            {
                // ReadObject builds the object without running its constructor, so Init and
                // command-line parsing do not run again; CopyFrom then moves the selected fields
                // onto this instance.
                LocalConfig localConfig =  (LocalConfig)serializer.ReadObject(s);
                CopyFrom(localConfig);
            }
            return true;
        }

    }
}
