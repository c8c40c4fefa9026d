/*
 * Runs file, folder and registry migration actions and returns each outcome as a JSON string, so
 * callers get a status record instead of an exception. Each action builds a Result. Any early
 * validation exit or caught exception leaves Success false with the message in Info, and Success
 * becomes true only after the action's helper returns. Most actions first read the migration
 * context from the application object and stop with "migrateContext is null" when it is absent.
 * They then pass their paths to a profiles handler, an additional-files migrater or a utility
 * helper. GetResultJsonStr serializes every reply, and the class is reached through a lazily
 * created shared instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Text;
using WelroVex.Domian;
using WelroVex.ManifestHandlers;
using WelroVex.ManifestHandlers.ZaldelixMigrate;
using ZwWinBase;
using ZwXML;
using ZwXMLWin;

namespace WelroVex.OEMMigrator
{
    /// <summary>
    /// Status record that every action serializes. No names are given on the DataMember attributes,
    /// so the property names themselves become the JSON keys.
    /// </summary>
    [DataContract]
    class Result
    {
        /// <summary>
        /// Holds the validation text or exception message on failure. On some successes it holds a
        /// comma-joined list of helper errors.
        /// </summary>
        [DataMember]
        public string Info { get; set; }
        /// <summary>
        /// Starts false, so any path that returns before the explicit assignment reports failure.
        /// </summary>
        [DataMember]
        public bool Success { get; set; } = false;
        /// <summary>
        /// Extra payload. Only PartialCuixActionDelegate fills it, with a JSON array serialized as
        /// a string.
        /// </summary>
        [DataMember]
        public string Resultinfo { get; set; }
    }

    /// <summary>
    /// Product description as a data contract. Every property is a DataMember, so all of them
    /// appear in its JSON form.
    /// </summary>
    [DataContract]
    class OEMProduct
    {
        [DataMember]
        public string ProductGuid { get; set; }
        [DataMember]
        public string PlatInstallPath { get; set; }
        [DataMember]
        public int Year { get; set; }
        [DataMember]
        public string Lan { get; set; }
        [DataMember]
        public string CompanyName { get; set; }
        [DataMember]
        public string ProductName { get; set; }
        [DataMember]
        public string ProductConfig { get; set; }
    }

    // 插件迁移工具类
    class PluginOEMMigrator
    {
        /// <summary>
        /// Public and settable, so code elsewhere can replace the object that GetPluginOEMMigrator
        /// hands out.
        /// </summary>
        public static PluginOEMMigrator Instance;

        /// <summary>
        /// Protected, so instances come from GetPluginOEMMigrator or from subclasses.
        /// </summary>
        protected PluginOEMMigrator()
        {
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same object afterwards, unless
        /// Instance has been reassigned.
        /// </summary>
        public static PluginOEMMigrator GetPluginOEMMigrator()
        {
            if (Instance == null)
                Instance = new PluginOEMMigrator();

            return Instance;
        }

        /// <summary>
        /// Reads the application's migration context on every access instead of caching it, so it
        /// reflects whatever context the application holds at call time.
        /// </summary>
        public ZaldeLixMigrateContext ctx
        {
            get
            {
                return WelroVexApp.GetMigApp().MigrateContext;
            }
        }

        /// <summary>
        /// Serializes result with the data-contract JSON serializer for the compile-time type T and
        /// decodes the bytes as UTF-8. A null result gives "", and a serialization failure is
        /// handed to the system exception handler and also yields "". With T = Result, the output
        /// is an object with Info, Resultinfo and Success keys; with T = List&lt;string&gt;, it is
        /// a JSON array.
        /// </summary>
        public string GetResultJsonStr<T>(T result)
        {
            if(result == null)
            {
                return "";
            }
            string jsonStr = "";
            try
            {
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // 序列化对象到 MemoryStream
                    ser.WriteObject(memoryStream, result);
                    // ToArray copies only the bytes written, so the string has no trailing buffer
                    // content.
                    jsonStr = Encoding.UTF8.GetString(memoryStream.ToArray());
                }
            }
            catch (Exception e)
            {
                // The error is reported through the context's handler rather than rethrown, so the
                // caller receives the empty string instead of an exception.
                ExceptionHandlerUtility.HandleSysException(ctx, e);
            }
            return jsonStr;
        }


        /// <summary>
        /// srcName1 must exist on disk. srcName2 is only checked for being non-blank and becomes
        /// the handler's merge path, and destName is the target. The fixed name "ZALDELIX.CUIX" is
        /// passed as the handler's last argument.
        /// </summary>
        public string CuixActionDelegate(string srcName1, string srcName2, string destName)
        {
            Result result = new Result();
            try
            {
                // Whitespace-only values count as missing, just like null or empty ones.
                if (string.IsNullOrWhiteSpace(srcName1) || string.IsNullOrWhiteSpace(srcName2) || string.IsNullOrWhiteSpace(destName))
                {
                    result.Info = "params is null";
                    return GetResultJsonStr(result);
                }
                if (!File.Exists(srcName1))
                {
                    result.Info = "srcName1 is not exist";
                    return GetResultJsonStr(result);
                }

                PluginProfilesMigrateHandlers profilesMigrateHandlers = new PluginProfilesMigrateHandlers();
                // The merge path is a field on the handler, not an argument, so it has to be set
                // before CUIXPathHandler runs.
                profilesMigrateHandlers.mergeCuixPath = srcName2;
                // Uses the handler's own ctx, not this class's ctx property.
                profilesMigrateHandlers.CUIXPathHandler(profilesMigrateHandlers.ctx, srcName1, destName, "ZALDELIX.CUIX");

                result.Success = true;
            }
            catch (Exception e)
            {
                result.Info = e.Message;
            }
            return GetResultJsonStr(result);
        }

        /// <summary>
        /// Loads the registry tree at srcReg into an XML document and replays that document through
        /// a manifest reader bound to destReg. It then copies the raw registry values from srcReg
        /// to destReg as a separate step.
        /// </summary>
        public string UserProfilesActionDelegate(string srcReg, string destReg)
        {
            Result result = new Result();
            try
            {
                ZaldeLixMigrateContext mainCtx = WelroVexApp.GetMigApp().MigrateContext;

                if (mainCtx == null)
                {
                    result.Info = "migrateContext is null";
                    return GetResultJsonStr(result);
                }

                var srcKey = srcReg;
                // An empty srcReg, or a key that cannot be opened, skips all work and returns
                // Success false with no Info set.
                if (!string.IsNullOrEmpty(srcKey))
                {
                    var key = ZwWinBase.SystemRegistry.OpenRegistry(srcKey, true, false);
                    if (key != null)
                    {
                        var document = new ZwXML.Document(
                            new SystemRegistryValidatorFactory());
                        using (var deserializer = new ZwXMLWin.SystemRegisterDeserializer(key))
                        {
                            // The environment-variable handler is attached before Deserialize, so
                            // it is in place while the registry content is read. Its folders come
                            // from the context's current version and language.
                            var enviromentVarHandle = new ZwEnvironmentVarHandle(
                                MigrateFileUtility.GetZwEnvironmentVariablesFolders(
                                   mainCtx, mainCtx.CurrentVersion, mainCtx.CurrentLanguage));
                            deserializer.AddEnviromentVarHandle(enviromentVarHandle);
                            document.Deserialize(deserializer);
                        }

                        // The handler gets an unknown source version and destReg as its target.
                        // The document is serialized into the manifest reader only after the
                        // deserializer has been disposed.
                        var manifastHandler = new ZALDELIXMigrateHandlersBase(ZaldeLixVer.Unkown, mainCtx, null, destReg);

                        var mreader = new MigrateManifastReader(mainCtx, manifastHandler);
                        document.Serialize(mreader);

                        // Raw values are copied only after the manifest pass has finished.
                        MigrateRegistryUtility.MigrateRegistryValues(mainCtx, srcReg, destReg);
                        result.Success = true;
                    }
                }
            }
            catch (Exception e)
            {
                result.Info = e.Message;
            }
            return GetResultJsonStr(result);
        }
        /// <summary>
        /// Neither path is validated here. The null check is on mainCtx, but the migrater receives
        /// ctx, which reads the same application property again.
        /// </summary>
        public string CommandAliasActionDelegate(string srcFile, string destFile)
        {
            Result result = new Result();
            try
            {

                ZaldeLixMigrateContext mainCtx = WelroVexApp.GetMigApp().MigrateContext;

                if (mainCtx == null)
                {
                    result.Info = "migrateContext is null";
                    return GetResultJsonStr(result);
                }

                ZALDELIXAdditionalFilesMigrater zwmb = new ZALDELIXAdditionalFilesMigrater(ZaldeLixVer.Unkown, ctx, null);
                zwmb.MigrateToNewCommandAliasFile(ctx, srcFile, destFile, true, true);
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Info = e.Message;
            }
            return GetResultJsonStr(result);
        }
        /// <summary>
        /// Only srcPaths and destPaths are validated: both must be non-null, non-empty and the same
        /// length. currtentPaths, supportPath and initPlguinToolpalettePath are passed on
        /// unchecked, and no context check is made.
        /// </summary>
        public string ToolPaletteActionDelegate(List<string> srcPaths, List<string> destPaths, List<string> currtentPaths, string supportPath, string initPlguinToolpalettePath)
        {
            Result result = new Result();
            try
            {
                if (srcPaths == null || destPaths == null || srcPaths.Count != destPaths.Count || srcPaths.Count == 0)
                {
                    result.Info = "params invalid";
                    return GetResultJsonStr(result);
                }
                PluginProfilesMigrateHandlers profilesMigrateHandlers = new PluginProfilesMigrateHandlers();
                profilesMigrateHandlers.ToolPalettePathHandler(srcPaths, destPaths, currtentPaths, supportPath, initPlguinToolpalettePath);
                // Handler errors are collected rather than thrown. A run with failures still
                // reports Success true and lists them comma-joined in Info, and a run with no
                // errors leaves Info empty.
                result.Info = string.Join(",", profilesMigrateHandlers.errors);
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Info = e.Message;
            }
            return GetResultJsonStr(result);
        }

        /// <summary>
        /// Copies drawing template files for each source/destination pair, with pair i going from
        /// srcPaths[i] to destPaths[i].
        /// </summary>
        public string DWGTemplateActionDelegate(List<string> srcPaths, List<string> destPaths)
        {
            Result result = new Result();
            try
            {
                ZaldeLixMigrateContext mainCtx = WelroVexApp.GetMigApp().MigrateContext;

                if (mainCtx == null)
                {
                    result.Info = "migrateContext is null";
                    return GetResultJsonStr(result);
                }

                // For example, two sources with one destination fails here with "params invalid".
                if (srcPaths == null || destPaths == null || srcPaths.Count != destPaths.Count || srcPaths.Count == 0)
                {
                    result.Info = "params invalid";
                    return GetResultJsonStr(result);
                }

                PluginProfilesMigrateHandlers profilesMigrateHandlers = new PluginProfilesMigrateHandlers();
                // These patterns are searched recursively under each source folder.
                var searches = new string[] { "*.dwt", "*.dst", "*.dgn" };
                for (int i = 0; i < srcPaths.Count; i++)
                {
                    string currMigratedPath = null;
                    profilesMigrateHandlers.SimpleSearchPathCopyFileHandler(ctx, srcPaths[i], destPaths[i], FileType.DWGTemplate,
                        searches, SearchOption.AllDirectories, out currMigratedPath, true);

                }
                // One handler serves the whole loop, so its errors accumulate across all pairs.
                result.Info = string.Join(",", profilesMigrateHandlers.errors);
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Info = e.Message;
            }
            return GetResultJsonStr(result);
        }

        /// <summary>
        /// No path checks are made here. Whatever SimpleCombineMigrateFMP throws for bad paths ends
        /// up as the message in Info.
        /// </summary>
        public string FontReplaceMappingActionDelegate(string srcFile, string destFile)
        {
            Result result = new Result();
            try
            {

                ZaldeLixMigrateContext mainCtx = WelroVexApp.GetMigApp().MigrateContext;

                if (mainCtx == null)
                {
                    result.Info = "migrateContext is null";
                    return GetResultJsonStr(result);
                }

                MigrateFileUtility.SimpleCombineMigrateFMP(mainCtx, srcFile, destFile, true);
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Info = e.Message;
            }
            return GetResultJsonStr(result);
        }

        /// <summary>
        /// fileType is passed through as an int, together with the result object itself. Success is
        /// set true after the handler returns, whatever other fields the handler set on it.
        /// </summary>
        public string SearchPathActionDelegate(List<string> srcPaths, List<string> destPaths, int fileType)
        {
            Result result = new Result();
            try
            {
                ZaldeLixMigrateContext mainCtx = WelroVexApp.GetMigApp().MigrateContext;

                if (mainCtx == null)
                {
                    result.Info = "migrateContext is null";
                    return GetResultJsonStr(result);
                }

                if (srcPaths == null || destPaths == null || srcPaths.Count != destPaths.Count || srcPaths.Count == 0)
                {
                    result.Info = "params invalid";
                    return GetResultJsonStr(result);
                }
                PluginProfilesMigrateHandlers profilesMigrateHandlers = new PluginProfilesMigrateHandlers();
                profilesMigrateHandlers.SearchPathPathHandler(srcPaths, destPaths, fileType, result);
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Info = e.Message;
            }
            return GetResultJsonStr(result);
        }

        /// <summary>
        /// Copies *.ctb and *.stb files recursively. Only null paths are rejected; empty strings
        /// pass.
        /// </summary>
        public string PrintStyleActionDelegate(string srcPath, string destPath)
        {
            Result result = new Result();
            try
            {
                ZaldeLixMigrateContext mainCtx = WelroVexApp.GetMigApp().MigrateContext;

                if (mainCtx == null)
                {
                    result.Info = "migrateContext is null";
                    return GetResultJsonStr(result);
                }

                if ((srcPath == null) || (destPath == null))
                {
                    result.Info = "params invalid";
                    return GetResultJsonStr(result);
                }
                PluginProfilesMigrateHandlers profilesMigrateHandlers = new PluginProfilesMigrateHandlers();
                var searches = new string[] { "*.ctb", "*.stb" };
                string currMigratedPath = null;
                profilesMigrateHandlers.SimpleSearchPathCopyFileHandler(ctx, srcPath, destPath, FileType.PrintStyle,
                    searches, SearchOption.AllDirectories, out currMigratedPath, true);
                result.Info = string.Join(",", profilesMigrateHandlers.errors);
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Info = e.Message;
            }
            return GetResultJsonStr(result);
        }

        /// <summary>
        /// Copies a single file with its flag set to true. Only null paths are rejected.
        /// </summary>
        public string PlotStampActionDelegate(string srcFile, string destFile)
        {
            Result result = new Result();
            try
            {
                ZaldeLixMigrateContext mainCtx = WelroVexApp.GetMigApp().MigrateContext;

                if (mainCtx == null)
                {
                    result.Info = "migrateContext is null";
                    return GetResultJsonStr(result);
                }

                if ((srcFile == null) || (destFile == null))
                {
                    result.Info = "params invalid";
                    return GetResultJsonStr(result);
                }
                MigrateFileUtility.SimpleFileCopyMigrate(srcFile, destFile, true);
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Info = e.Message;
            }
            return GetResultJsonStr(result);
        }
        /// <summary>
        /// fileType picks one search pattern: PlotConfig selects "*.pc5" and Pmp selects "*.pmp".
        /// </summary>
        public string PlotConfigActionDelegate(string srcPath, string destPath, int fileType)
        {
            Result result = new Result();
            try
            {
                // The cast accepts any int. A value other than PlotConfig or Pmp leaves searches
                // empty, and after the context and path checks the method ends with "fileType is
                // invalid".
                var fileTypeEnum = (FileType)fileType;

                ZaldeLixMigrateContext mainCtx = WelroVexApp.GetMigApp().MigrateContext;

                if (mainCtx == null)
                {
                    result.Info = "migrateContext is null";
                    return GetResultJsonStr(result);
                }

                if ((srcPath == null) || (destPath == null))
                {
                    result.Info = "params invalid";
                    return GetResultJsonStr(result);
                }
                PluginProfilesMigrateHandlers profilesMigrateHandlers = new PluginProfilesMigrateHandlers();
                string searches = "";
                if (fileTypeEnum == FileType.PlotConfig)
                {
                    searches = "*.pc5";
                }
                else if (fileTypeEnum == FileType.Pmp)
                {
                    searches = "*.pmp";
                }
                if (string.IsNullOrWhiteSpace(searches))
                {
                    result.Info = "fileType is invalid";
                    return GetResultJsonStr(result);
                }
                string currMigratedPath = null;
                // Searches the top directory only, unlike the other folder copies here, which
                // recurse.
                profilesMigrateHandlers.SimpleSearchPathCopyFileHandler(ctx, srcPath, destPath, fileTypeEnum,
                    searches, SearchOption.TopDirectoryOnly, out currMigratedPath, true);

                // The conversion works on destPath, so it must come after the copy has placed the
                // .pmp files there.
                if(fileTypeEnum == FileType.Pmp)
                {
                    PlotConfigUpgradeHandler.ConvertPlotConfigFilesToCurrentVersion(ctx, destPath);
                }

                result.Info = string.Join(",", profilesMigrateHandlers.errors);
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Info = e.Message;
            }
            return GetResultJsonStr(result);
        }

        public string CustomDictionaryActionDelegate(string srcFile, string destFile)
        {
            // Same steps as the plot stamp action: a plain file copy with null checks.
            return PlotStampActionDelegate(srcFile, destFile);
        }

        public string SmartMouseActionDelegate(string srcFile, string destFile)
        {
            Result result = new Result();
            try
            {

                ZaldeLixMigrateContext mainCtx = WelroVexApp.GetMigApp().MigrateContext;

                if (mainCtx == null)
                {
                    result.Info = "migrateContext is null";
                    return GetResultJsonStr(result);
                }

                // The unknown source version is passed, and the paths go unvalidated to the
                // migrater.
                ZALDELIXAdditionalFilesMigrater zwmb = new ZALDELIXAdditionalFilesMigrater(ZaldeLixVer.Unkown, ctx, null);
                zwmb.MigrateToNewSmartMouseFiles(ctx, srcFile, destFile, true);
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Info = e.Message;
            }
            return GetResultJsonStr(result);
        }

        public string XrefDisplayActionDelegate(string srcFile, string destFile)
        {
            Result result = new Result();
            try
            {

                ZaldeLixMigrateContext mainCtx = WelroVexApp.GetMigApp().MigrateContext;

                if (mainCtx == null)
                {
                    result.Info = "migrateContext is null";
                    return GetResultJsonStr(result);
                }

                // Same pattern as the smart mouse action, but for xref display files.
                ZALDELIXAdditionalFilesMigrater zwmb = new ZALDELIXAdditionalFilesMigrater(ZaldeLixVer.Unkown, ctx, null);
                zwmb.MigrateToNewXrefDisplayFiles(ctx, srcFile, destFile, true);
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Info = e.Message;
            }
            return GetResultJsonStr(result);
        }

        /// <summary>
        /// Loads srcFile through the shared manager and lists the CUIX paths of the loaded named
        /// dictionaries that differ from the main database's path. A load status other than eOk
        /// skips this and still reports Success true, with Resultinfo left null.
        /// </summary>
        public string PartialCuixActionDelegate(string srcFile)
        {
            Result result = new Result();
            try
            {

                ZaldeLixMigrateContext mainCtx = WelroVexApp.GetMigApp().MigrateContext;
                if (mainCtx == null)
                {
                    result.Info = "migrateContext is null";
                    return GetResultJsonStr(result);
                }
                var migManager = Manager.GetManager();
                var status = migManager.loadCuix(srcFile);
                if (status == ZcUd.FilerStatus.eOk)
                {
                    Dictionary<string, string> pathDic = new Dictionary<string, string>();
                    // Entries are keyed by dictionary key, so two dictionaries sharing one path
                    // both appear. For example, with main a.cuix and dictionaries k1→a.cuix and
                    // k2→b.cuix, the list holds only b.cuix.
                    var dicts = migManager.InternalNamedDatabaseSet.NamedDicts;
                    if (dicts != null && migManager.MainDatabase != null)
                    {
                        foreach (var dict in dicts)
                        {
                            if (dict.Value == null)
                            {
                                continue;
                            }
                            if (dict.Value.CuixFilePathName != migManager.MainDatabase.CuixFilePathName)
                                pathDic[dict.Key] = dict.Value.CuixFilePathName;
                        }
                    }
                    // The list is stored as its own JSON string, so the reply nests JSON text
                    // inside JSON and the consumer must parse twice.
                    result.Resultinfo = GetResultJsonStr(pathDic.Values.ToList());
                    // Unloading happens only on the eOk branch, after the paths have been read.
                    migManager.unloadAllCuix();
                }
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Info = e.Message;
            }
            return GetResultJsonStr(result);
        }

        public string StyleZusActionDelegate(string srcFile, string destFile)
        {
            Result result = new Result();
            try
            {

                ZaldeLixMigrateContext mainCtx = WelroVexApp.GetMigApp().MigrateContext;

                if (mainCtx == null)
                {
                    result.Info = "migrateContext is null";
                    return GetResultJsonStr(result);
                }


                // Only the context is checked; both paths go unchecked to the helper.
                FixItemHelper.MigrateStyleZusFile(srcFile, destFile);
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Info = e.Message;
            }
            return GetResultJsonStr(result);
        }

        /// <summary>
        /// Unlike most actions, this one makes no null check on the context; the value read from
        /// the application is passed as is.
        /// </summary>
        public string CorrespondingFilePathActionDelegate(string configStr, List<Tuple<string, string>> tuples)
        {
            Result result = new Result();
            try
            {
                if (string.IsNullOrWhiteSpace(configStr))
                {
                    result.Info = string.Format("registry entry is null: \"{0}\"", configStr);
                    return GetResultJsonStr(result);
                }

                // TrimEnd removes every trailing backslash, so "Software\Key\\" becomes
                // "Software\Key".
                configStr = configStr.TrimEnd('\\');

                FixItemHelper.ConfigCorrespondingFilePath(configStr, tuples, WelroVexApp.GetMigApp().MigrateContext);
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Info = e.Message;
            }
            return GetResultJsonStr(result);
        }
    }
}
