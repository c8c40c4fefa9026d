/*
 * Plug-in entry point: Initialize sets the resource class culture from the VERLAN system variable,
 * so its prompt strings are looked up in that culture.
 */
using EvnoTec.ZaldeLix.Runtime;
using Application = EvnoTec.ZaldeLix.ApplicationServices.Core.Application;

namespace DallaRel
{
    public class PlugInApplication : IExtensionApplication
    {
        /// <summary>
        /// 坐标标注XData的注册应用名
        /// </summary>
        public const string AppName = "DallaRel";

        public void Initialize()
        {
            //Set the language of the plug's texts accordingly
            DallaRel.Properties.DallaRelRes.Culture = new System.Globalization.CultureInfo(Application.GetSystemVariable("VERLAN").ToString());
        }

        public void Terminate()
        {
        }
    }
}
