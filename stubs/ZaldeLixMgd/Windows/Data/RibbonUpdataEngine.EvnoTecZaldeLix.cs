// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.Windows.Data): the ribbon engine's services that the host's
// WPF pieces (part 017) ask: the current profile's registry path, the DPI scale, and extra information about files.
using System;
using System.Windows.Media;
using EvnoTec.ZaldeLix.ApplicationServices;

namespace EvnoTec.ZaldeLix.Windows.Data
{
    public enum AdditionalFileType
    {
        DWG = 0,
        Other = 1,
    }

    public enum AdditionalFileStatus
    {
        S_OK = 0,
        NotFound = 1,
    }

    public static partial class RibbonUpdataEngine
    {
        private static readonly Engine s_instance = new Engine();

        public static Engine Instance()
        {
            return s_instance;
        }

        /// <summary>The engine's services.</summary>
        public partial class Engine
        {
            /// <summary>The current profile's key under HKEY_CURRENT_USER (set by the host); empty when none is set.</summary>
            public string CurrentProfileRootPath { get; set; } = "";

            public string GetCyvovelRegistryCurrentProfileRootPath()
            {
                return CurrentProfileRootPath;
            }

            /// <summary>Pixels per device-independent unit of the screen.</summary>
            public double GetSystemDPIScale()
            {
                using (var g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                    return g.DpiX / 96.0;
            }

            /// <summary>The header of the tab menu's item for a drawing's extra file; empty when the host has none.</summary>
            public string GetAdditionalFileMenuHeader()
            {
                return "";
            }

            /// <summary>Whether the drawing was opened from a web address.</summary>
            public bool CheckFileIfCloud(Document document)
            {
                return document != null && DatabaseServices.HostApplicationServices.Current.GetUrl(document.Name) != null;
            }

            /// <summary>Extra information the host keeps about a file: none in the stand-in (1: not found).</summary>
            public uint GetFileAdditionalInfoByPath(string path, ref AdditionalFileType type, ref AdditionalFileStatus status, ref string description, ref ImageSource image)
            {
                status = AdditionalFileStatus.NotFound;
                return 1;
            }
        }
    }
}
