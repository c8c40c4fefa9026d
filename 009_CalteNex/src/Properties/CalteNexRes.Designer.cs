namespace CalteNex.Properties
{
    /// <summary>
    /// The texts of the keep-user-data question, per language (CHS, CHT, ENU), from CalteNexRes.resx.
    /// </summary>
    internal class CalteNexRes
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("CalteNex.Properties.CalteNexRes", typeof(CalteNexRes).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string IDS_MSG_BTN_NO_CHS { get { return ResourceManager.GetString("IDS_MSG_BTN_NO_CHS", Culture); } }
        internal static string IDS_MSG_BTN_NO_CHT { get { return ResourceManager.GetString("IDS_MSG_BTN_NO_CHT", Culture); } }
        internal static string IDS_MSG_BTN_NO_ENU { get { return ResourceManager.GetString("IDS_MSG_BTN_NO_ENU", Culture); } }
        internal static string IDS_MSG_BTN_YES_CHS { get { return ResourceManager.GetString("IDS_MSG_BTN_YES_CHS", Culture); } }
        internal static string IDS_MSG_BTN_YES_CHT { get { return ResourceManager.GetString("IDS_MSG_BTN_YES_CHT", Culture); } }
        internal static string IDS_MSG_BTN_YES_ENU { get { return ResourceManager.GetString("IDS_MSG_BTN_YES_ENU", Culture); } }
        internal static string IDS_MSG_KEEPUSERDATA_CHS { get { return ResourceManager.GetString("IDS_MSG_KEEPUSERDATA_CHS", Culture); } }
        internal static string IDS_MSG_KEEPUSERDATA_CHT { get { return ResourceManager.GetString("IDS_MSG_KEEPUSERDATA_CHT", Culture); } }
        internal static string IDS_MSG_KEEPUSERDATA_ENU { get { return ResourceManager.GetString("IDS_MSG_KEEPUSERDATA_ENU", Culture); } }
        internal static string IDS_MSG_TITLE_CHS { get { return ResourceManager.GetString("IDS_MSG_TITLE_CHS", Culture); } }
        internal static string IDS_MSG_TITLE_CHT { get { return ResourceManager.GetString("IDS_MSG_TITLE_CHT", Culture); } }
        internal static string IDS_MSG_TITLE_ENU { get { return ResourceManager.GetString("IDS_MSG_TITLE_ENU", Culture); } }
    }
}
