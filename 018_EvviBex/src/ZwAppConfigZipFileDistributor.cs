/*
 * Zip-based distributor that adds no behaviour of its own. Its constructor passes the zip path,
 * progress service, profile name prefix and optional finish callback to its base class.
 */
using WelroVex;
using WelroVex.Distributor;


using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

namespace EvviBex
{
    public class ZwAppConfigZipFileDistributor : ZwAppConfigDistributorBase
    {
        public ZwAppConfigZipFileDistributor(string zipFilePath, ProgressService progressSvc, 
            string profilenameInMDLG="Migration_Files_", WelroVex.ManifestHandler.FinishDistributingDelegate finishDistributingFun=null)
            : base(zipFilePath, progressSvc, 
                profilenameInMDLG, finishDistributingFun)
        {
        }
    }
}
