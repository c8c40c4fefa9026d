using System;
using System.Windows;
using System.Windows.Interop;
using EvnoTec.ZaldeLix.Ribbon;

namespace EvnoTec.ZaldeLix.ViewModel.DocumentSwitch
{
    public static class DocumentSwitchServices
    {
        /// <summary>
        /// Size of the palette set whose window handle is given; an empty size when the handle is
        /// no palette set of this application.
        /// </summary>
        public static Size GetPaletteSetSize(IntPtr hWnd)
        {
            if (System.Windows.Application.Current != null && hWnd != IntPtr.Zero)
            {
                foreach (Window window in System.Windows.Application.Current.Windows)
                {
                    if (window is ZwToolBoxPaletteSet && new WindowInteropHelper(window).Handle == hWnd)
                    {
                        return new Size(window.ActualWidth, window.ActualHeight);
                    }
                }
            }
            return new Size(0, 0);
        }
    }
}
