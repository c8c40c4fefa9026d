/*
 * Holds the handle of a Windows hook of a given type. Install is virtual and empty, left for
 * subclasses to set Hhook. Uninstall releases a nonzero handle with UnhookWindowsHookEx and resets
 * it to zero, so repeated calls do nothing.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using EvnoTec.Windows;

namespace EvnoTec.Private.Windows
{
    internal class WindowProcHook : IDisposable
    {
        protected NativeMethods.HookType HookType { get; private set; }

        protected IntPtr Hhook { get; set; } = IntPtr.Zero;

        public WindowProcHook(NativeMethods.HookType type)
        {
            HookType = type;
        }

        /// <summary>Install the Hook</summary>
        public virtual void Install()
        {
        }

        /// <summary>Uninstall the hook</summary>
        public void Uninstall()
        {
            if (Hhook != IntPtr.Zero)
            {
                NativeMethods.UnhookWindowsHookEx(Hhook);
                Hhook = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
