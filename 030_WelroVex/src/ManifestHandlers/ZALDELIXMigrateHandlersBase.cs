/*
 * Registers registry-writing handlers with the manifest-handler base class. Each manifest element
 * is passed to MigrateRegistryUtility.WriteRegistry under the registry root given at construction,
 * while element-begin callbacks do nothing.
 */
using System;
using ZwXML;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shell;

namespace WelroVex.ManifestHandlers
{
    public class ZALDELIXMigrateHandlersBase :
        ZALDELIXMigrateFuncManifestHandlerBase
    {
        /// <summary>
        /// Static, so every instance and both static handlers share it; the root from the most
        /// recently constructed instance applies to all.
        /// </summary>
        static String registryRoot = "";
        //驱动器参数定义
        public ZALDELIXMigrateHandlersBase(ZaldeLixVer handleVer, ZaldeLixMigrateContext ctx, ProgressService ProgressSvc, String registryroot)
            :
            base(handleVer, ctx, ProgressSvc, DefaultBeginElmHandler, DefaultManifestHandler)
        {
            registryRoot = registryroot;
        }

        protected static void DefaultManifestHandler(ZaldeLixMigrateContext ctx, Element elm, XMLPath xPath)
        {
            // A null, empty or whitespace root makes the handler a no-op, so no registry data is
            // written.
            if (String.IsNullOrWhiteSpace(registryRoot))
            {
                return;
            }

            MigrateRegistryUtility.WriteRegistry(ctx, elm, registryRoot);
        }

        protected static void DefaultBeginElmHandler(ZaldeLixMigrateContext ctx, Element elm, XMLPath xPath)
        {

        }


        public override void InitializeHandlers()
        {
        }

        /// <summary>
        /// Read from the application object on each access rather than from the version passed to
        /// the constructor.
        /// </summary>
        public override ZaldeLixVer CurrentVersion
        {
            get
            {
                return WelroVexApp.GetMigApp().CurrentVersion;
            }
        }

        public override ZaldeLixVer FromVersion
        {
            get
            {
                return WelroVexApp.GetMigApp().FromVersion;
            }
        }

    }
}
