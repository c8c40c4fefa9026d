using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace EvnoTec.Private.Windows
{
    /// <summary>
    /// Wraps a native window handle so WPF can place the native menu window in its layout.
    /// </summary>
    internal class MFCMenuHost : HwndHost
    {
        private IntPtr mHwnd;

        /// <summary>
        /// When overridden in a derived class, creates the window to be hosted.
        /// </summary>
        /// <param name="hwndParent">The parent window for the child window.</param>
        /// <returns>The handle to the child window.</returns>
        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            // No window is created here; whatever handle mHwnd holds is handed to WPF as the
            // hosted window.
            return new HandleRef(this, mHwnd);
        }

        /// <summary>
        /// When overridden in a derived class, destroys the hosted window.
        /// </summary>
        /// <param name="hwnd">A structure that contains the window handle.</param>
        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            // Only the stored handle is cleared; the native window itself is not destroyed here.
            mHwnd = IntPtr.Zero;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MFCMenuHost"/> class.
        /// </summary>
        public MFCMenuHost()
        {

        }
    }
}
