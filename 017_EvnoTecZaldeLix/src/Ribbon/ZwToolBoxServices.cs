using System;

namespace EvnoTec.ZaldeLix.Ribbon
{
    internal static class ZwToolBoxServices
    {
        /// <summary>Hands a caught exception to the host's exception sink.</summary>
        public static void NetExceptionProcess(Exception ex)
        {
            EvnoTec.ZaldeLix.Windows.Data.RibbonUpdataEngine.NetExceptionProcess(ex);
        }
    }
}
