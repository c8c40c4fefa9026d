/*
 * Sets the culture used by the MidaVex resource strings to the name read from the host's VERLAN
 * system variable when the extension loads; Terminate does nothing.
 */
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.ApplicationServices.Core;
using MidaVex.Properties;
   
namespace MidaVex
{
    public class PlugInApplication : IExtensionApplication
    {
        public void Initialize()
        {
            string locale = Application.GetSystemVariable("VERLAN").ToString();
            // A name .NET does not recognize makes this constructor throw.
            MidaVexRes.Culture = new System.Globalization.CultureInfo(locale); // GetSystemVariable("VERLAN") number to string!!! as a normal LATIN alphabet
        }

        public void Terminate()
        {

        }
    }
}
