/*
 * Loads an external assembly from disk by reflection, creates an instance of one named type in it,
 * and drives the migrate, export, import or reset-backup operation on that instance according to
 * the application's current Operation. LoadOEM first runs Verificate, which fixes the assembly
 * path and the source and target product identifiers. It then checks that the product name the
 * instance reports matches the current product, and calls the four Call* methods in a fixed order.
 * Each Call* method returns at once unless the Operation matches its own, so at most one of them
 * reaches the loaded code. Before migrating, CallOemDelegate fills the instance's callback
 * properties with delegates bound to this object, so the loaded code can call back into this
 * program. Results accumulate in m_Resut, which the Call* methods overwrite and GetResut exposes;
 * exceptions go to ExceptionHandlerUtility instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using ZwWinBase;
using WelroVex.OEMMigrator;

namespace WelroVex.Domian
{
    /// <summary>
    /// 调用OEM的相关类库，调用不同的接口来实现
    /// </summary>
    public class OEMMigrate
    {
       /// <summary>
       /// Holds what one run produced: the zip path involved, the messages returned by the loaded
       /// code, and whether its call returned true.
       /// </summary>
       public class OemResut
        {


            public string ZipFile { get; set; }

            /// <summary>
            /// The getter below replaces a null backing list with a new empty one, so readers never
            /// see null even after the setter assigns null, as the Call* methods do when the loaded
            /// code returns no messages.
            /// </summary>
            public List<string> m_MessageInfos;
            public List<string> MessageInfos
            {
                get {
                    if (m_MessageInfos == null)
                    {
                        m_MessageInfos = new List<string>();
                    }
                    return m_MessageInfos;
                }
                set { m_MessageInfos = value; }
            }

            /// <summary>
            /// Stays false when LoadOEM stops early or no Call* method matches the current
            /// Operation.
            /// </summary>
            public bool Success { get; set; } = false;


        }
        #region member varibles

        //oem(使用反射调用来解耦)dll名字
        public static readonly string assemblyName = "ZwOem.dll";

        /// <summary>
        /// Full type name that LoadOEM looks up in the assembly and instantiates; it must be public
        /// and have a parameterless constructor for CreateInstance to succeed.
        /// </summary>
        public static readonly string oemCustomName = "ZWOEM.OEMCustom";

        /// <summary>
        /// This and the following names are property names looked up on the loaded type by
        /// CallOemDelegate; a type that lacks one of them simply gets no delegate for it.
        /// </summary>
        public readonly static string oemCuixActionName = "CuixAction";

        public readonly static string oemToolPaletteActionName = "ToolPaletteAction";

        public readonly static string oemCommandAliasActionName = "CommandAliasAction";

        public readonly static string oemDWGTemplateActionName = "DWGTemplateAction";

        public readonly static string oemDefaultLocationActionName = "DefaultLocationAction";

        public readonly static string oemFontReplaceMappingActionName = "FontReplaceMappingAction";

        public readonly static string oemSearchPathActionName = "SearchPathAction";

        public readonly static string oemPrintStyleActionName = "PrintStyleAction";

        public readonly static string oemPlotStampActionName = "PlotStampAction";

        public readonly static string oemZwEnvironmentVarHandleActionName = "ZwEnvironmentVarHandleAction";
        public readonly static string oemPlotConfigActionName = "PlotConfigAction";
        public readonly static string oemCustomDictionaryActionName = "CustomDictionaryAction";
        public readonly static string oemSmartMouseActionName = "SmartMouseAction";
        public readonly static string oemXrefDisplayActionName = "XrefDisplayAction";
        public readonly static string oemPartialCuixActionName = "PartialCuixAction";
        public readonly static string oemStyleZusActionName = "StyleZusAction";
        public readonly static string oemCorrespondingFilePathActionName = "CorrespondingFilePathAction";
        public readonly static string oemRegistryActionName = "RegistryAction";
        public readonly static string oemUserProfilesActionName = "UserProfilesAction";

        //oem 的返回结果
        public OemResut m_Resut;

        //迁移的时候检查的上下文 使用统一的上下文时候因为插件和迁移工具隔离就得重新再次分析并且 重现注入 
        //每次迁移扫描可能是OEM.dll 里面迁移配置的上下文 可能是迁移工具的上下文
        public ZaldeLixMigrateContext ctx
        {
            // Read afresh from the application on each access and never cached, so it always
            // reflects the application's current migrate context.
            get
            {
                return WelroVexApp.GetMigApp().MigrateContext;
            } }

        //dll文件的名字
        public string DllFileName { get; private set; }
        //当前版本的产品GUID
        public string CurrentProductGuid { get; private set; }
        //要迁移的版本产品GUID
        public string FromProductGuid { get; private set; }

        #endregion

        #region  迁移OEM 导入OEM 导出OEM 备份OEM功能 


        /// <summary>
        /// ImportZipFile is kept in m_Resut.ZipFile and is read only by CallOEMCustomImport.
        /// m_Resut must be created before the Call* methods run, because they write into it without
        /// a null check.
        /// </summary>
        public void LoadOEM(string ImportZipFile="")
        {
            try
            {
                //校验
                if (!Verificate())
                    return;

                m_Resut = new OemResut();
                m_Resut.ZipFile = ImportZipFile;

                // DllFileName was set by Verificate; a missing file throws here and is handled by
                // the catch at the end of this method.
                if (!File.Exists(DllFileName))
                    throw new ZwBase.FileNotExistsException(GetType().FullName, "LoadOem", string.Format(MigResourceUtil.GetString("MissingFileX"), (object)OEMMigrate.assemblyName));
                // Assembly.LoadFile needs an absolute path; in the non-plugin branch of Verificate
                // the path is built from the application base directory.
                Assembly assembly = Assembly.LoadFile(DllFileName);

                if (assembly == null)
                    throw new ZwBase.AssemblyException(GetType().FullName, "LoadOem", string.Format(MigResourceUtil.GetString("FailToLoadFileX"), (object)OEMMigrate.assemblyName));

                // When the type is missing, only a console line is written and the method returns,
                // leaving m_Resut with Success false.
                Type type = assembly.GetType(oemCustomName);
                if (type == null)
                {
                    Console.WriteLine("未找到 " + oemCustomName + " 类");
                    return;
                }

                // CreateInstance uses the type's public parameterless constructor.
                object instance = assembly.CreateInstance(oemCustomName);
                if (instance == null)
                    throw new ZwBase.AssemblyException(GetType().FullName, "LoadOem", string.Format(MigResourceUtil.GetString("FailToLoadFileX"), (object)OEMMigrate.assemblyName));


                //检查确认是否要执行这个操作

               
                // Check the OEM's product name
                string productName = "";
                // If OEMProductName is missing or fails, productName stays empty, and the
                // comparison below then decides whether to continue.
                CallOEMProductName(type, instance, out productName);

                //产品不一致不要调用下面的
                if (!WelroVexApp.GetMigApp().CurrentProduct.Equals(productName,
                    StringComparison.CurrentCultureIgnoreCase))
                {
                    return;
                }



                // Call order is fixed, but each method checks Operation first and returns unless
                // it matches, so in practice only one proceeds. The migrate call also installs the
                // callback delegates before invoking the loaded code.
                CallOEMCustomMigrate(type, instance);
                CallOEMCustomExport(type, instance);
                CallOEMCustomImport(type, instance);
                CallOEMCustomBackUp(type, instance);

            }
            catch (Exception ex)
            {
                // Errors go to the shared handler and are not rethrown; callers learn the outcome
                // only through GetResut.
                ExceptionHandlerUtility.HandleSysException(ctx, ex);
            }
        }



        /// <summary>
        /// Sets DllFileName, FromProductGuid and CurrentProductGuid, and returns whether LoadOEM
        /// may proceed. In plugin mode both identifiers are later replaced by JSON descriptors of
        /// the source and target products. Any missing identifier or base product info returns
        /// false before the assembly is touched.
        /// </summary>
        private bool Verificate()
        {
            PluginHelper pluginHelper = PluginHelper.GetMigPlugin();

            if (pluginHelper.IsPlugin)
            {//插件

                // In plugin mode the assembly path comes from the plugin helper rather than the
                // application folder.
                DllFileName = pluginHelper.PluginPath;


                FromProductGuid = pluginHelper.ProductID(pluginHelper.FromVersion, WelroVexApp.GetMigApp().CurrentLanguage);
                CurrentProductGuid = pluginHelper.ProductID(pluginHelper.CurrentVersion, WelroVexApp.GetMigApp().CurrentLanguage);

                // Both versions must resolve to a non-blank product ID; otherwise nothing is
                // loaded.
                if (string.IsNullOrWhiteSpace(FromProductGuid) || string.IsNullOrWhiteSpace(CurrentProductGuid))
                {
                    return false;
                }

                //***必须要来源和目的都要安装平台的才行****************
                //来源
                OEMProduct oemProduct = new OEMProduct();
                // Describes the source product for the loaded code; the install path and year come
                // from the plugin's source-version base product below.
                oemProduct.CompanyName = WelroVexApp.GetMigApp().CompanyName;
                oemProduct.ProductGuid = FromProductGuid;
                oemProduct.ProductName = WelroVexApp.GetMigApp().CurrentProduct;
                oemProduct.ProductConfig = WelroVexApp.GetMigApp().ConfigProduct;

                var basefrom = WelroVexApp.GetMigApp().MigrateContext.GetPluginBaseProductInfo (pluginHelper.FromVersion, WelroVexApp.GetMigApp().CurrentLanguage,FromProductGuid);
                // No base product info for the source version means its platform is not installed,
                // so the run stops here.
                if (basefrom == null)
                {
                    return false;
                }
                oemProduct.PlatInstallPath = basefrom.installPath;//插件的路径放入OEM
                string year = MigrateVersioning.VersionRegNames(pluginHelper.FromVersion);
                int iVear;
                // If the year text is not numeric, TryParse leaves iVear at 0 and Year is set to
                // 0.
                int.TryParse(year, out iVear);
                oemProduct.Year = iVear;
                oemProduct.Lan = pluginHelper.RegistryNameOfAppLan(WelroVexApp.GetMigApp().CurrentLanguage);

                // Overwrites the plain product ID with the serialized descriptor, so in plugin
                // mode FromProductGuid, as passed to OEMCustomMigrate, holds JSON rather than a
                // bare ID.
                FromProductGuid = PluginOEMMigrator.GetPluginOEMMigrator().GetResultJsonStr(oemProduct);


                //目的
                oemProduct = new OEMProduct();
                oemProduct.CompanyName = WelroVexApp.GetMigApp().CompanyName;
                oemProduct.ProductGuid = CurrentProductGuid;
                oemProduct.ProductName = WelroVexApp.GetMigApp().CurrentProduct;
                oemProduct.ProductConfig = WelroVexApp.GetMigApp().ConfigProduct;
                // Target-side base product info comes straight from the plugin helper instead of
                // from a version lookup through the migrate context.
                var curBase = pluginHelper.CurBasicPluginProductInfo;
                if (curBase == null)
                {
                    return false;
                }
                oemProduct.PlatInstallPath = curBase .installPath;//插件的路径放入OEM
                string year1 = MigrateVersioning.VersionRegNames(pluginHelper.CurrentVersion);
                int iVear1;
                int.TryParse(year1, out iVear1);
                oemProduct.Year = iVear1;
                oemProduct.Lan = pluginHelper.RegistryNameOfAppLan(WelroVexApp.GetMigApp().CurrentLanguage);

                // Same replacement as for the source: CurrentProductGuid now carries the
                // serialized target descriptor.
                CurrentProductGuid = PluginOEMMigrator.GetPluginOEMMigrator().GetResultJsonStr(oemProduct);

                return true;
            }
            else
            {

                // Outside plugin mode the assembly is expected next to the running application. A
                // missing file is logged and returns false here, so LoadOEM's own file check
                // throws only for a plugin path.
                DllFileName = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, OEMMigrate.assemblyName);

                if (!File.Exists(DllFileName))
                {
                    WelroVexApp.GetMigApp().MigrateContext.LogMedia.RecordError(
                        $"the file {DllFileName} is not exist");
                    return false;
                }
                // Plain product IDs for the source and target versions in the current language;
                // unlike the plugin branch, they are not wrapped in JSON.
                FromProductGuid = ZaldeLixProductId.ProductID(WelroVexApp.GetMigApp().FromVersion, WelroVexApp.GetMigApp().CurrentLanguage);
                CurrentProductGuid = ZaldeLixProductId.ProductID(WelroVexApp.GetMigApp().CurrentVersion, WelroVexApp.GetMigApp().CurrentLanguage);

                //主程序的OEM.dll只适用于ZWCAD，看后期ZWCAD 如何处理了
                //(针对主程序的OEM 处理),导入OEM 是要保护配置功能的
                return !WelroVexApp.GetMigApp().CurrentProduct.Equals("ZALDELIX");

            }
        }

        #endregion
        #region  迁移OEM 导入OEM 导出OEM 备份OEM功能 以及调用相应的 CuixAction 、PaletteAction等等


        /// <summary>
        /// Returns a fresh empty result, with Success false and an empty message list, when LoadOEM
        /// never created one, for example after Verificate returned false; callers therefore always
        /// get a non-null object.
        /// </summary>
        public OemResut GetResut()
        {
            if (m_Resut == null)
            {
                return new OemResut();
               
            }
            return m_Resut;
        }


        //反射调用OEMProductName()方法
        private void CallOEMProductName(Type type, object instance, out string productName)
        {
            // Assigned first so that every exit path, including the failure paths, leaves the out
            // parameter empty.
            productName = "";
            try
            {
                //属于这个集合的操作都需要 套接方法

                MethodInfo method = type.GetMethod("OEMProductName", Type.EmptyTypes);

                if (method == null)
                {
                    this.ctx.LogMedia.RecordFailOperation("The OEMProductName method was not find");
                    return;
                }

                // Called with no arguments; a non-string return value makes the cast throw, which
                // the catch below handles.
                productName = (string)(method.Invoke(instance, null));
            }
            catch (Exception ex)
            {
                ExceptionHandlerUtility.HandleSysException(ctx, ex);
            }
        }


        //反射调用OEMCustomMigrate()方法
        private void CallOEMCustomMigrate(Type type, object instance)
        {
            // Runs only for the Migrate operation; the other Call* methods guard their own
            // operations the same way.
            if (WelroVexApp.GetMigApp() == null
                || (WelroVexApp.GetMigApp().Operation != AppOperation.Migrate))
            {
                return;
            }

            try
            {
                List<string> LogTxts = null;

                // Index 3 matches a by-ref parameter, so MethodInfo.Invoke writes the callee's
                // final list back into param[3], which is read after the call. The migration
                // config is passed as its int value and the last argument is the plugin flag.
                object[] param = new object[5] { FromProductGuid, CurrentProductGuid, (int)this.ctx.MigrationConfig, LogTxts ,PluginHelper.GetMigPlugin ().IsPlugin};

                // GetMethod matches these parameter types exactly; MakeByRefType makes the fourth
                // parameter match a ref or out List<string>.
                MethodInfo method = type.GetMethod("OEMCustomMigrate",
                new Type[5]
                {
                    typeof (string),
                    typeof (string),
                    typeof (int),
                    typeof (List<string>).MakeByRefType(),
                    typeof(bool),
                });


                if (method == null)
                {
                    this.ctx.LogMedia.RecordFailOperation("The OEMCustomMigrate method was not find");
                    return;
                }
                // Delegates are installed only after the method is found and before it runs, so
                // the loaded code can call back during migration. Failures inside CallOemDelegate
                // are handled there, and the migrate call still proceeds.
                CallOemDelegate(type, instance);

                // The boxed bool is unboxed directly; a null or non-bool return throws into the
                // catch below.
                bool result = (bool)(method.Invoke(instance, param));

                LogTxts = (List<string>)param[3];

                m_Resut.Success = result;
                // LogTxts may still be null if the callee left it so; the MessageInfos getter
                // turns that into an empty list when it is next read.
                m_Resut.MessageInfos = LogTxts;

            }
            catch (Exception ex)
            {
                ExceptionHandlerUtility.HandleSysException(ctx, ex);
            }
        }

        /// <summary>
        /// For each known property name the loaded type exposes, wraps the matching method of this
        /// class in a delegate of that property's own declared type, bound to this object, and
        /// assigns it to the instance. All assignments share one try, so the first failure skips
        /// every property after it.
        /// </summary>
        private void CallOemDelegate(Type type, object instance)
        {
            try
            {

                 
                #region


                PropertyInfo propertyofUserProfilesAction = type.GetProperty(oemUserProfilesActionName);
                if (propertyofUserProfilesAction != null)
                {
                    // The local Func is used only to obtain the MethodInfo; its declared type also
                    // makes the compiler confirm the method's signature.
                    Func<string, string, string> f1 = UserProfilesActionDelegate;
                    var methodInfo = f1.Method;
                    // CreateDelegate converts the method into the property's delegate type, which
                    // need not be Func, and binds it to this instance. A signature mismatch throws
                    // ArgumentException.
                    var d1 = methodInfo.CreateDelegate(propertyofUserProfilesAction.PropertyType, this);
                    propertyofUserProfilesAction.SetValue(instance, d1);
                }



                PropertyInfo propertyofCuixAction = type.GetProperty(oemCuixActionName);
                if (propertyofCuixAction != null)
                {
                    Func<string, string, string,string> f1 = CuixActionDelegate;
                    var methodInfo = f1.Method;
                    var d1 = methodInfo.CreateDelegate(propertyofCuixAction.PropertyType, this);
                    propertyofCuixAction.SetValue(instance, d1);
                }

                PropertyInfo propertyofToolPaletteAction = type.GetProperty(oemToolPaletteActionName);
                if (propertyofToolPaletteAction != null)
                {
                    // Five parameters: three path lists, a support path and a plugin palette path,
                    // forwarded unchanged by ToolPaletteActionDelegate.
                    Func<List<string>, List<string>, List<string>, string, string,string> f2 = ToolPaletteActionDelegate;
                    var methodInfo = f2.Method;
                    var d1 = methodInfo.CreateDelegate(propertyofToolPaletteAction.PropertyType, this);
                    propertyofToolPaletteAction.SetValue(instance, d1);
                }

                PropertyInfo propertyofCommandAliasAction = type.GetProperty(oemCommandAliasActionName);
                if (propertyofCommandAliasAction != null)
                {
                    Func<string, string, string> f3 = CommandAliasActionDelegate;
                    var methodInfo = f3.Method;
                    var d1 = methodInfo.CreateDelegate(propertyofCommandAliasAction.PropertyType, this);
                    propertyofCommandAliasAction.SetValue(instance, d1);
                }

                PropertyInfo propertyofDWGTemplateAction = type.GetProperty(oemDWGTemplateActionName);
                if (propertyofDWGTemplateAction != null)
                {
                    Func<List<string>, List<string>, string> f4 = DWGTemplateActionDelegate;
                    var methodInfo = f4.Method;
                    var d1 = methodInfo.CreateDelegate(propertyofDWGTemplateAction.PropertyType, this);
                    propertyofDWGTemplateAction.SetValue(instance, d1);
                }

                PropertyInfo propertyofDefaultLocationAction = type.GetProperty(oemDefaultLocationActionName);
                if (propertyofDefaultLocationAction != null)
                {
                    // This callback takes a single element name and returns a location string.
                    Func<string, string> f5 = DefaultLocationActionDelegate;
                    var methodInfo = f5.Method;
                    var d1 = methodInfo.CreateDelegate(propertyofDefaultLocationAction.PropertyType, this);
                    propertyofDefaultLocationAction.SetValue(instance, d1);
                }

                PropertyInfo propertyofFontReplaceMappingAction = type.GetProperty(oemFontReplaceMappingActionName);
                if (propertyofFontReplaceMappingAction != null)
                {
                    Func<string, string, string> f6 = FontReplaceMappingActionDelegate;
                    var methodInfo = f6.Method;
                    var d1 = methodInfo.CreateDelegate(propertyofFontReplaceMappingAction.PropertyType, this);
                    propertyofFontReplaceMappingAction.SetValue(instance, d1);
                }

                PropertyInfo propertyofSearchPathAction = type.GetProperty(oemSearchPathActionName);
                if (propertyofSearchPathAction != null)
                {
                    Func<List<string>, List<string>, int, string> f7 = SearchPathActionDelegate;
                    var methodInfo = f7.Method;
                    var d1 = methodInfo.CreateDelegate(propertyofSearchPathAction.PropertyType, this);
                    propertyofSearchPathAction.SetValue(instance, d1);
                }

                PropertyInfo propertyofPrintStyleAction = type.GetProperty(oemPrintStyleActionName);
                if (propertyofPrintStyleAction != null)
                {
                    Func<string, string, string> f8 = PrintStyleActionDelegate;
                    var methodInfo = f8.Method;
                    var d1 = methodInfo.CreateDelegate(propertyofPrintStyleAction.PropertyType, this);
                    propertyofPrintStyleAction.SetValue(instance, d1);
                }

                PropertyInfo propertyofPlotStampAction = type.GetProperty(oemPlotStampActionName);
                if (propertyofPlotStampAction != null)
                {
                    Func<string, string, string> f9 = PlotStampActionDelegate;
                    var methodInfo = f9.Method;
                    var d1 = methodInfo.CreateDelegate(propertyofPlotStampAction.PropertyType, this);
                    propertyofPlotStampAction.SetValue(instance, d1);
                }

                PropertyInfo propertyofZwEnvironmentVarHandleAction = type.GetProperty(oemZwEnvironmentVarHandleActionName);
                if (propertyofZwEnvironmentVarHandleAction != null)
                {
                    // This callback receives a variable map plus a path, and is answered locally
                    // rather than through the plugin migrator.
                    Func<Dictionary<string, string>, string, string> f10 = ZwEnvironmentVarHandleActionDelegate;
                    var methodInfo = f10.Method;
                    var d1 = methodInfo.CreateDelegate(propertyofZwEnvironmentVarHandleAction.PropertyType, this);
                    propertyofZwEnvironmentVarHandleAction.SetValue(instance, d1);
                }

                PropertyInfo propertyofPlotConfigAction = type.GetProperty(oemPlotConfigActionName);
                if (propertyofPlotConfigAction != null)
                {
                    Func<string, string, int, string> f10 = PlotConfigActionDelegate;
                    var methodInfo = f10.Method;
                    var d1 = methodInfo.CreateDelegate(propertyofPlotConfigAction.PropertyType, this);
                    propertyofPlotConfigAction.SetValue(instance, d1);
                }

                PropertyInfo propertyofCustomDictionaryAction = type.GetProperty(oemCustomDictionaryActionName);
                if (propertyofCustomDictionaryAction != null)
                {
                    Func<string, string, string> f10 = CustomDictionaryActionDelegate;
                    var methodInfo = f10.Method;
                    var d1 = methodInfo.CreateDelegate(propertyofCustomDictionaryAction.PropertyType, this);
                    propertyofCustomDictionaryAction.SetValue(instance, d1);
                }

                PropertyInfo propertyofRegistryAction = type.GetProperty(oemRegistryActionName);
                if (propertyofRegistryAction != null)
                {
                    // Unlike the other callbacks this one returns a RegistryKey, opened by
                    // RegistryActionDelegate.
                    Func<string, bool, bool,RegistryKey> f10 = RegistryActionDelegate;
                    var methodInfo = f10.Method;
                    var d1 = methodInfo.CreateDelegate(propertyofRegistryAction.PropertyType, this);
                    propertyofRegistryAction.SetValue(instance, d1);
                }

                PropertyInfo propertyofSmartMouseAction = type.GetProperty(oemSmartMouseActionName);
                if (propertyofSmartMouseAction != null)
                {
                    Func<string, string, string> f11 = SmartMouseActionDelegate;
                    var methodInfo = f11.Method;
                    var d1 = methodInfo.CreateDelegate(propertyofSmartMouseAction.PropertyType, this);
                    propertyofSmartMouseAction.SetValue(instance, d1);
                }

                PropertyInfo propertyofPartialCuixAction = type.GetProperty(oemPartialCuixActionName);
                if (propertyofPartialCuixAction != null)
                {
                    Func<string, string> f12 = PartialCuixActionDelegate;
                    var methodInfo = f12.Method;
                    var d1 = methodInfo.CreateDelegate(propertyofPartialCuixAction.PropertyType, this);
                    propertyofPartialCuixAction.SetValue(instance, d1);
                }

                PropertyInfo propertyofStyleZusAction = type.GetProperty(oemStyleZusActionName);
                if (propertyofStyleZusAction != null)
                {
                     
                    Func<string, string,string> f13 = StyleZusActionDelegate;
                    var methodInfo = f13.Method;
                    var d1 = methodInfo.CreateDelegate(propertyofStyleZusAction.PropertyType, this);
                    propertyofStyleZusAction.SetValue(instance, d1);
                }

                PropertyInfo propertyofCorrespondingFilePathAction = type.GetProperty(oemCorrespondingFilePathActionName);
                if (propertyofCorrespondingFilePathAction != null)
                {
                     
                    // Passes a configuration string plus a list of string pairs to the plugin
                    // migrator.
                    Func<string, List<Tuple<string, string>>, string> f13 = CorrespondingFilePathActionDelegate;
                    var methodInfo = f13.Method;
                    var d1 = methodInfo.CreateDelegate(propertyofCorrespondingFilePathAction.PropertyType, this);
                    propertyofCorrespondingFilePathAction.SetValue(instance, d1);
                }

                PropertyInfo propertyofXrefDisplayAction = type.GetProperty(oemXrefDisplayActionName);
                if (propertyofXrefDisplayAction != null)
                {
                    Func<string, string, string> f14 = XrefDisplayActionDelegate;
                    var methodInfo = f14.Method;
                    var d1 = methodInfo.CreateDelegate(propertyofXrefDisplayAction.PropertyType, this);
                    propertyofXrefDisplayAction.SetValue(instance, d1);
                }

                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHandlerUtility.HandleSysException(ctx, ex);
            }
        }
        /// <summary>
        /// This and most of the following callbacks forward their arguments unchanged to the
        /// PluginOEMMigrator singleton and return its string; the exceptions are DefaultLocation,
        /// ZwEnvironmentVarHandle and Registry, which are handled locally.
        /// </summary>
        public string CuixActionDelegate(string srcName1, string srcName2, string destName)
        {
            return PluginOEMMigrator.GetPluginOEMMigrator().CuixActionDelegate(srcName1, srcName2, destName);
        }
        public string UserProfilesActionDelegate(string srcReg, string destReg)
        {
            return PluginOEMMigrator.GetPluginOEMMigrator().UserProfilesActionDelegate(srcReg, destReg);
        }

        public string ToolPaletteActionDelegate(List<string> srcPaths, List<string> destPaths, List<string> curentPaths, string supportPath, string initPlguinToolpalettePath)
        {
            return PluginOEMMigrator.GetPluginOEMMigrator().ToolPaletteActionDelegate(srcPaths, destPaths,curentPaths, supportPath,initPlguinToolpalettePath);
        }

        public string CommandAliasActionDelegate(string srcFile, string destFile)
        {
            return PluginOEMMigrator.GetPluginOEMMigrator().CommandAliasActionDelegate(srcFile, destFile);
        }
       
        public string DWGTemplateActionDelegate(List<string> srcPaths, List<string> destPaths)
        {
            return PluginOEMMigrator.GetPluginOEMMigrator().DWGTemplateActionDelegate(srcPaths, destPaths);
        }


        /// <summary>
        /// Resolved through QualeVio.AcquireMoudelDefaultLocationFromElmName rather than through
        /// the plugin migrator.
        /// </summary>
        public string DefaultLocationActionDelegate(string eleName)
        {
            return QualeVio.AcquireMoudelDefaultLocationFromElmName(eleName);
        }

        public string FontReplaceMappingActionDelegate(string srcFile, string destFile)
        {
            return PluginOEMMigrator.GetPluginOEMMigrator().FontReplaceMappingActionDelegate(srcFile, destFile);
        }
        
        public string SearchPathActionDelegate(List<string> srcPaths, List<string> destPaths, int fileType)
        {
            return PluginOEMMigrator.GetPluginOEMMigrator().SearchPathActionDelegate(srcPaths, destPaths, fileType);
        }

        public string PrintStyleActionDelegate(string srcPath, string destPath)
        {
            return PluginOEMMigrator.GetPluginOEMMigrator().PrintStyleActionDelegate(srcPath, destPath);
        }

        public string PlotStampActionDelegate(string srcPath, string destPath)
        {
            return PluginOEMMigrator.GetPluginOEMMigrator().PlotStampActionDelegate(srcPath, destPath);
        }

        /// <summary>
        /// Builds a ZwEnvironmentVarHandle from the supplied map and returns the path as its
        /// Replace method rewrites it; the map is not kept after the call.
        /// </summary>
        public string ZwEnvironmentVarHandleActionDelegate(Dictionary<string, string> vars, string path)
        {
            ZwEnvironmentVarHandle environmentVarHandle = new ZwWinBase.ZwEnvironmentVarHandle(vars);
            path = environmentVarHandle.Replace(path);
            return path;
        }

        public string PlotConfigActionDelegate(string srcPath, string destPath ,int fileType)
        {
            return PluginOEMMigrator.GetPluginOEMMigrator().PlotConfigActionDelegate(srcPath, destPath,fileType);
        }

        public string CustomDictionaryActionDelegate(string srcPath, string destPath)
        {
            return PluginOEMMigrator.GetPluginOEMMigrator().CustomDictionaryActionDelegate(srcPath, destPath);
        }

        /// <summary>
        /// Opens the key through SystemRegistry with the given read-only and create-if-missing
        /// flags; the returned key is handed to the caller and is not closed here.
        /// </summary>
        public RegistryKey RegistryActionDelegate(string regPath, bool bOpenReadOnly, bool bCreateIfNotExists)
        {
            RegistryKey rkKey = SystemRegistry.OpenRegistry(regPath,bOpenReadOnly,bCreateIfNotExists);
            return rkKey;
        }

        public string SmartMouseActionDelegate(string srcFile, string destFile)
        {
            return PluginOEMMigrator.GetPluginOEMMigrator().SmartMouseActionDelegate(srcFile, destFile);
        }

        public string XrefDisplayActionDelegate(string srcFile, string destFile)
        {
            return PluginOEMMigrator.GetPluginOEMMigrator().XrefDisplayActionDelegate(srcFile, destFile);
        }

        public string PartialCuixActionDelegate(string srcFile)
        {
            return PluginOEMMigrator.GetPluginOEMMigrator().PartialCuixActionDelegate(srcFile);
        }
       public string StyleZusActionDelegate(string srcFile, string destFile)
        {
            return PluginOEMMigrator.GetPluginOEMMigrator().StyleZusActionDelegate(srcFile, destFile);
        }

        public string CorrespondingFilePathActionDelegate(string configStr, List<Tuple<string,string>> tuples)
        {
            return PluginOEMMigrator.GetPluginOEMMigrator().CorrespondingFilePathActionDelegate(configStr, tuples);
        }

        /// <summary>
        /// 导出 OEM配置  
        /// </summary>
        private void CallOEMCustomExport(Type type,  object instance)
        {
            // Runs only for the Export operation; this is the only Call* method that also checks
            // type and instance for null.
            if (WelroVexApp.GetMigApp() == null
               || (WelroVexApp.GetMigApp().Operation != AppOperation.Export))
            {
                return;
            }

            if (type == null || instance == null)
            {
                return;
            }

            try
            { 
                string exportZipFile = null;
                List<string> LogTxts = null;

                // Indices 1 and 2 match by-ref parameters; after Invoke they hold the export zip
                // path and the messages produced by the callee.
                object[] param = new object[3] { CurrentProductGuid, exportZipFile, LogTxts };

                MethodInfo method = type.GetMethod("OEMCustomExport",
                new Type[3]
                {
                    typeof (string),
                    typeof (string).MakeByRefType(),
                    typeof (List<string>).MakeByRefType()
                });

                if (method == null)
                {
                    this.ctx.LogMedia.RecordFailOperation("The OEMCustomExport method was not find");
                    return;
                }

                bool result = (bool)(method.Invoke(instance, param));
                exportZipFile = (string)param[1];
                LogTxts = (List<string>)param[2];

                m_Resut.Success = result;
                // ZipFile is replaced with the path the callee wrote back, which may be null if
                // the callee left it unset.
                m_Resut.ZipFile = exportZipFile;
                m_Resut.MessageInfos = LogTxts;

            }
            catch (Exception ex)
            {
                ExceptionHandlerUtility.HandleSysException(ctx, ex);
            }
        }

        //反射调用OEMCustomImport()方法
        private void CallOEMCustomImport(Type type, object instance)
        {

            // Runs only for the Import operation.
            if (WelroVexApp.GetMigApp() == null
                || (WelroVexApp.GetMigApp().Operation != AppOperation.Import))
            {
                return;
            }

            try
            { 
                // Uses the plain product ID for the current version instead of CurrentProductGuid,
                // so the JSON form built in plugin mode never reaches the import call.
                string ProductGuid = ZaldeLixProductId.ProductID(WelroVexApp.GetMigApp().CurrentVersion, WelroVexApp.GetMigApp().CurrentLanguage);
                // The zip path stored by LoadOEM; it is passed by value here, so m_Resut.ZipFile
                // still holds the input path afterwards.
                string importZipFile = m_Resut.ZipFile;
                List<string> LogTxts = null;

                object[] param = new object[3] { ProductGuid, importZipFile, LogTxts };

                MethodInfo method = type.GetMethod("OEMCustomImport",
                new Type[3]
                {
                    typeof (string),
                    typeof (string),
                    typeof (List<string>).MakeByRefType()
                });
                
                if (method == null)
                {
                    this.ctx.LogMedia.RecordFailOperation("The OEMCustomImport method was not find");
                    return;
                }

                // Only index 2 is by-ref, so only the message list is read back.
                bool result = (bool)(method.Invoke(instance, param));
                LogTxts = (List<string>)param[2];

                m_Resut.Success = result;
                m_Resut.MessageInfos = LogTxts;

            }
            catch (Exception ex)
            {
                ExceptionHandlerUtility.HandleSysException(ctx, ex);
            }
        }

        //反射调用OEMCustomBackUp()方法
        private void CallOEMCustomBackUp(Type type, object instance)
        {

            // The backup step runs only under the Reset operation.
            if (WelroVexApp.GetMigApp() == null
                || (WelroVexApp.GetMigApp().Operation != AppOperation.Reset))
            {
                return;
            }

            try
            { 
                string backupZipFile = null;
                List<string> LogTxts = null;

                // As in export, indices 1 and 2 are by-ref and are read back after Invoke as the
                // backup zip path and the messages.
                object[] param = new object[3] { CurrentProductGuid, backupZipFile, LogTxts };

                MethodInfo method = type.GetMethod("OEMCustomBackUp",
                new Type[3]
                {
                    typeof (string),
                    typeof (string).MakeByRefType(),
                    typeof (List<string>).MakeByRefType()
                });

                if (method == null)
                {
                    this.ctx.LogMedia.RecordFailOperation("The OEMCustomBackUp method was not find");
                    return;
                }

                bool result = (bool)(method.Invoke(instance, param));
                backupZipFile = (string)param[1];
                LogTxts = (List<string>)param[2];

                m_Resut.Success = result;
                // ZipFile is overwritten with the backup path reported by the callee, which the
                // Reset branch of OEMHelper.LogOemInfo later logs.
                m_Resut.ZipFile = backupZipFile;
                m_Resut.MessageInfos = LogTxts;

            }
            catch (Exception ex)
            {
                ExceptionHandlerUtility.HandleSysException(ctx, ex);
            }
        }
        #endregion
    }

}
