namespace EvnoTec.Private.Windows.ToolBars
{
    using System;
    using System.Windows.Interop;

    /// <summary>
    /// A <b>HwndSource</b> that must be displayed and rendered by <see cref="ToolBarControl"/>.
    /// </summary>
    public class ToolBarHwndSource : HwndSource
    {
        private const int WM_GETDLGCODE = 0x0087;

        private const int DLGC_WANTALLKEYS = 0x0004;

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolBarHwndSource"/> class.
        /// </summary>
        /// <param name="srcParams">
        /// The initialization parameters for the new instance of <see cref="ToolBarHwndSource"/>.
        /// </param>
        public ToolBarHwndSource(HwndSourceParameters srcParams) : base(srcParams)
        {
            // The hook is added in the constructor so that it sees window messages from the time
            // the source is created.
            AddHook(new HwndSourceHook(HwndHook));
        }

        private static IntPtr HwndHook(
            IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            RibbonUtil.UnreferencedParameter(hwnd);
            RibbonUtil.UnreferencedParameter(wParam);
            RibbonUtil.UnreferencedParameter(lParam);

            // Ask for all keyboard input to be delivered to the toolbar.
            if (msg == WM_GETDLGCODE)
            {
                handled = true;
                return new IntPtr(DLGC_WANTALLKEYS);
            }

            // Any other message is left unhandled and goes on to default processing.
            return IntPtr.Zero;
        }
    }
}
