/*
 * Static front end for an OEMMigrate run: StartExcute marks the log as OEM-related, builds a new
 * OEMMigrate and runs LoadOEM with ImportPath, and LogOemInfo then writes a one-line summary plus
 * every returned message to the log. ImportPath must be set before StartExcute for an import;
 * LogOemInfo reads the result kept in oemMigrate.
 */
using WelroVex.OEMMigrator;

namespace WelroVex.Domian
{
    /// <summary>
    /// 对OEM 调用的一些相关操作  返回一些相关的日志信息实在上下文中进行信息保存到日志文件LofMedia中
    /// </summary>
    public class OEMHelper
    {
        /// <summary>
        /// The IsOEM flag on the log is set before loading and cleared after LoadOEM returns, so
        /// records made during the run are marked as OEM ones.
        /// </summary>
        public static void StartExcute()
        {
            if (WelroVexApp.GetMigApp().MigrateContext?.LogMedia != null)
                WelroVexApp.GetMigApp().MigrateContext.LogMedia.IsOEM = true;

            // Cleared first so that a run blocked by Verificate leaves GetOemResut returning null,
            // and LogOemInfo then logs nothing.
            oemMigrate = null;

            if (!Verificate())
            {
                return;
            }
            oemMigrate = new OEMMigrate();
            oemMigrate.LoadOEM(ImportPath);
            if (WelroVexApp.GetMigApp().MigrateContext?.LogMedia != null)
                WelroVexApp.GetMigApp().MigrateContext.LogMedia.IsOEM = false;
        }

        private static bool Verificate()
        {
            PluginHelper pluginHelper = PluginHelper.GetMigPlugin();
            
            // In plugin mode only Migrate is allowed; every operation is allowed otherwise.
            if (pluginHelper.IsPlugin && WelroVexApp.GetMigApp().Operation != AppOperation.Migrate)
            {//插件 且只能是迁移的操作
                return false;
            }

            return true;

        }


        public static OEMMigrate.OemResut GetOemResut()
        {
            // Null when the last StartExcute was blocked; otherwise OEMMigrate.GetResut, which
            // itself never returns null.
            return oemMigrate?.GetResut();
            
        }

         

        

        //记录OEM信息
        public static void LogOemInfo()
        {
            ZaldeLixMigrateContext ctx = WelroVexApp.GetMigApp().MigrateContext;
            if (ctx == null)
            {
                return;
            }

            OEMMigrate.OemResut result = GetOemResut();
            if (result != null)
            {
                switch (WelroVexApp.GetMigApp().Operation)
                {
                    case AppOperation.Import:
                        // Import logs the input ImportPath, Export and Reset log the zip path the
                        // loaded code returned, and Migrate logs no file.
                        ctx.LogMedia.RecordOperation(
                            string.Format("{0},{1},File:{2},{3}", "OEM", WelroVexApp.GetMigApp().Operation.ToString(),
                            ImportPath, result.Success), FileExtensionType.OEMData.ToString());
                        break;

                    case AppOperation.Migrate:
                        ctx.LogMedia.RecordOperation(
                            string.Format("{0},{1},{2}", "OEM", WelroVexApp.GetMigApp().Operation.ToString(),
                            result.Success), FileExtensionType.OEMData.ToString());
                        break;
                    
                    case AppOperation.Export:
                    case AppOperation.Reset:
                        ctx.LogMedia.RecordOperation(
                           string.Format("{0},{1},File:{2},{3}", "OEM", WelroVexApp.GetMigApp().Operation.ToString(),
                            result.ZipFile, result.Success), FileExtensionType.OEMData.ToString());
                        break;
                }

                // MessageInfos never returns null, so this loop runs zero times when no messages
                // came back.
                for (int i = 0; i < result.MessageInfos.Count; i++)
                {
                    ctx.LogMedia.RecordOperation(result.MessageInfos[i], FileExtensionType.OEMData.ToString());
                }
            }
        }

        /// <summary>
        /// 调用OEM导出 OEM 操作返回结果
        /// </summary>
        public static OEMMigrate oemMigrate = null;
        /// <summary>
        /// Path passed to LoadOEM; it is only used for Import and is stored and logged as given.
        /// </summary>
        public static string ImportPath = string.Empty;
    }
}
