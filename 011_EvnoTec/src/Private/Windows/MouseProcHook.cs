/*
 * Wraps a WH_MOUSE hook scoped to the calling thread. Install registers the filter delegate once,
 * and the default filter CoreHookProc raises HookInvoked for non-negative codes. Every message is
 * passed on through CallNextHookEx.
 */
using System;
using System.Runtime.InteropServices;
using EvnoTec.Windows;

namespace EvnoTec.Private.Windows
{
  internal class MouseProcHook : WindowProcHook
  {
    /// <summary>
    /// The delegate is kept in a field so the garbage collector does not collect it while native
    /// code still calls it.
    /// </summary>
    protected MouseHookProc m_filterFunc;

    internal delegate int MouseHookProc(int code, IntPtr wParam, ref NativeMethods.MOUSEHOOKSTRUCT mouseStruct);

    internal delegate void MouseHookEventHandler(object sender, int code, IntPtr wParam, ref NativeMethods.MOUSEHOOKSTRUCT mouseStruct);

    [DllImport("user32.dll", EntryPoint = "SetWindowsHookEx")]
    public static extern IntPtr SetWindowsHookEx(NativeMethods.HookType code, MouseHookProc func, IntPtr instance, int threadID);

    [DllImport("user32.dll", EntryPoint = "CallNextHookEx")]
    public static extern int CallNextHookEx(IntPtr hook, int code, IntPtr wParam, ref NativeMethods.MOUSEHOOKSTRUCT mouseStruct);

    public event MouseHookEventHandler HookInvoked;

    public MouseProcHook()
      : base(NativeMethods.HookType.WH_MOUSE)
    {
      this.m_filterFunc = new MouseHookProc(this.CoreHookProc);
    }

    /// <summary>
    /// A custom filter replaces CoreHookProc, so HookInvoked fires only if that filter raises it.
    /// </summary>
    public MouseProcHook(MouseHookProc func)
      : base(NativeMethods.HookType.WH_MOUSE)
    {
      this.m_filterFunc = func;
    }

    public override void Install()
    {
      // A nonzero Hhook means the hook is already installed, so repeated calls never stack a
      // second hook.
      if (this.Hhook != IntPtr.Zero)
        return;
      int currentThreadId = NativeMethods.GetCurrentThreadId();
      this.Hhook = MouseProcHook.SetWindowsHookEx(this.HookType, this.m_filterFunc, IntPtr.Zero, currentThreadId);
    }

    protected int CoreHookProc(int code, IntPtr wParam, ref NativeMethods.MOUSEHOOKSTRUCT mouseStruct)
    {
      // Negative codes must go straight to the next hook without being processed, as the Windows
      // hook protocol requires.
      if (code < 0)
        return MouseProcHook.CallNextHookEx(this.Hhook, code, wParam, ref mouseStruct);
      this.OnHookInvoked(code, wParam, ref mouseStruct);
      return MouseProcHook.CallNextHookEx(this.Hhook, code, wParam, ref mouseStruct);
    }

    protected void OnHookInvoked(int code, IntPtr wParam, ref NativeMethods.MOUSEHOOKSTRUCT mouseStruct)
    {
      if (this.HookInvoked == null)
        return;
      this.HookInvoked((object) this, code, wParam, ref mouseStruct);
    }
  }
}
