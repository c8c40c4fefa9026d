/*
 * Hooks into the host's load and unload calls, and on load sets the culture of the resource
 * strings from the host's VERLAN system variable.
 */
using System.Windows;

using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.ApplicationServices;
using Application = EvnoTec.ZaldeLix.ApplicationServices.Core.Application;
using Document = EvnoTec.ZaldeLix.ApplicationServices.Document;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.Geometry;
using EvnoTec.ZaldeLix.EditorInput;
using Wnd = EvnoTec.ZaldeLix;
using EvnoTec.ZaldeLix.Windows;

namespace ElmeRia
{
    public class PlugInApplication : IExtensionApplication
    {
        /// <summary>
        /// The culture name comes from VERLAN converted to a string, so the plug-in's text follows
        /// the host's language setting.
        /// </summary>
        public void Initialize()
        {
            //Set the language of the plug's window accordingly
            ElmeRia.Properties.ElmeRiaRes.Culture = new System.Globalization.CultureInfo(Application.GetSystemVariable("VERLAN").ToString());
        }

        /// <summary>
        /// Nothing needs undoing on unload, because Initialize only sets the resource culture.
        /// </summary>
        public void Terminate()
        {
            
        }
    }

}
