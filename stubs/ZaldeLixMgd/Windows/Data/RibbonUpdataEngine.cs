// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.Windows.Data): the host's sink for exceptions that
// plug-ins catch; the stand-in writes them to standard error (with their stack when ZALDELIX_TRACE is set).
using System;

namespace EvnoTec.ZaldeLix.Windows.Data
{
    public static partial class RibbonUpdataEngine
    {
        public static void NetExceptionProcess(Exception exception)
        {
            if (exception != null)
                Console.Error.WriteLine("; exception: " + (Environment.GetEnvironmentVariable("ZALDELIX_TRACE") == null
                    ? exception.GetType().FullName + ": " + exception.Message
                    : exception.ToString()));
        }
    }
}
