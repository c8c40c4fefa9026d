// Strongly typed access to ZwAppAuthResources.resx (the strings the dialogs read).
namespace ZwAppAuthManagedWnd.Properties
{
    internal class ZwAppAuthResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("ZwAppAuthManagedWnd.Properties.ZwAppAuthResources", typeof(ZwAppAuthResources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string ID_Retry_Msg => ResourceManager.GetString("ID_Retry_Msg", Culture);
        internal static string ID_Trial_buywebsiteCad => ResourceManager.GetString("ID_Trial_buywebsiteCad", Culture);
        internal static string ID_Trial_buywebsiteCadM => ResourceManager.GetString("ID_Trial_buywebsiteCadM", Culture);
        internal static string ID_Trial_buywebsiteCadA => ResourceManager.GetString("ID_Trial_buywebsiteCadA", Culture);
        internal static string ID_Trial_buywebsiteCadGeo => ResourceManager.GetString("ID_Trial_buywebsiteCadGeo", Culture);
        internal static string ID_License_buywebsiteCad => ResourceManager.GetString("ID_License_buywebsiteCad", Culture);
        internal static string ID_License_buywebsiteCadM => ResourceManager.GetString("ID_License_buywebsiteCadM", Culture);
        internal static string ID_License_buywebsiteCadA => ResourceManager.GetString("ID_License_buywebsiteCadA", Culture);
        internal static string ID_License_buywebsiteCadGeo => ResourceManager.GetString("ID_License_buywebsiteCadGeo", Culture);
        internal static string ID_Trial_Sub_Renewal => ResourceManager.GetString("ID_Trial_Sub_Renewal", Culture);
        internal static string ID_Trial_Sub_message1 => ResourceManager.GetString("ID_Trial_Sub_message1", Culture);
        internal static string ID_Trial_Sub_message3 => ResourceManager.GetString("ID_Trial_Sub_message3", Culture);
        internal static string ID_Trial_Title => ResourceManager.GetString("ID_Trial_Title", Culture);
        internal static string ID_Trial_Sub_tb_title => ResourceManager.GetString("ID_Trial_Sub_tb_title", Culture);
        internal static string ID_Trial_tb_title => ResourceManager.GetString("ID_Trial_tb_title", Culture);
        internal static string ProgramVersionSring => ResourceManager.GetString("ProgramVersionSring", Culture);
        internal static string ID_Trial_ended => ResourceManager.GetString("ID_Trial_ended", Culture);
        internal static string ID_Trial_30day => ResourceManager.GetString("ID_Trial_30day", Culture);
        internal static string ID_Genuine_ended => ResourceManager.GetString("ID_Genuine_ended", Culture);
        internal static string ID_Trial_CannotFindFile => ResourceManager.GetString("ID_Trial_CannotFindFile", Culture);
    }
}
