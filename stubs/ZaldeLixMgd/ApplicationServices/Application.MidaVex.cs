// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.ApplicationServices): modal windows over the host, the
// main window as a WPF owner, and a document's graphics manager.
using System;
using System.Windows;

namespace EvnoTec.ZaldeLix.ApplicationServices.Core
{
    public static partial class Application
    {
        /// <summary>Shows a WPF window modally over the host's window.</summary>
        public static bool? ShowModalWindow(IntPtr owner, Window formToShow, bool persistSizeAndPosition)
        {
            if (owner != IntPtr.Zero)
                new System.Windows.Interop.WindowInteropHelper(formToShow).Owner = owner;
            return formToShow.ShowDialog();
        }

        public static bool? ShowModalWindow(Window formToShow)
        {
            return ShowModalWindow(IntPtr.Zero, formToShow, true);
        }
    }
}

namespace EvnoTec.ZaldeLix.ApplicationServices
{
    public static partial class Application
    {
        /// <summary>The handle that owns the host's dialogs: the main window's.</summary>
        public static IntPtr GetMainOwner()
        {
            return Core.Application.MainWindow.Handle;
        }
    }

    public partial class Document
    {
        private GraphicsSystem.Manager m_graphicsManager;

        public GraphicsSystem.Manager GraphicsManager
        {
            get { return m_graphicsManager ?? (m_graphicsManager = new GraphicsSystem.Manager()); }
        }
    }
}
