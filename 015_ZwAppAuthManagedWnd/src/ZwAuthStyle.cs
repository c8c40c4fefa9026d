using System.Windows;

namespace ZwAppAuthManagedWnd
{
    /// <summary>
    /// The style dictionary that the dialogs merge before InitializeComponent: ZwAuthStyle.xaml
    /// in this assembly.
    /// </summary>
    public static class ZwAuthStyle
    {
        public static ResourceDictionary GetResource()
        {
            return new ResourceDictionary { Source = new System.Uri("/ZwAppAuthManagedWnd;component/src/ZwAuthStyle.xaml", System.UriKind.Relative) };
        }
    }

    /// <summary>
    /// Settings that the host hands to the dialogs. A non-empty AppCustomResFileName names the OEM
    /// resource file that ZwCustomRes reads.
    /// </summary>
    public static class CyvovelAppAuthInfo
    {
        public static string AppCustomResFileName = string.Empty;
    }

    /// <summary>
    /// The product edition that the host passes to Trial as an int.
    /// </summary>
    public enum Edition
    {
        kPlatform = 0,
        kMechEdition,
        kArchEdition,
        kGeoEdition
    }
}
