using System;
using System.Globalization;

namespace WelnoRa.View
{
    /// <summary>
    /// The updater's texts (Properties/Resources.resx) in the language passed by /language.
    /// </summary>
    static class ZwUpdateResourceManager
    {
        public static string GetLanguageResource(string id)
        {
            CultureInfo culture = CultureInfo.InvariantCulture;
            try
            {
                culture = CultureInfo.GetCultureInfo(Model.LocalConfig.Instance.Language);
            }
            catch (Exception)
            {
                // An unknown language shows the default texts.
            }
            return Properties.Resources.ResourceManager.GetString(id, culture) ?? id;
        }
    }
}
