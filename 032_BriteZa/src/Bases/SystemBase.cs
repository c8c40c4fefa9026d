/*
 * Asks the Windows shell to refresh after file association changes: RefreshShell calls shell32's
 * SHChangeNotify with the association-changed event, ID-list flags and both item pointers zero.
 */
using System;
using System.Runtime.InteropServices;

namespace BriteZa.Bases;

internal class SystemBase
{
    [DllImport("shell32.dll")]
    public static extern void SHChangeNotify(
        uint wEventId, // 事件ID
        uint uFlags,   // 标志位
        IntPtr dwItem1,
        IntPtr dwItem2);

    private const uint SHCNE_ASSOCCHANGED = 0x08000000;
    private const uint SHCNF_IDLIST = 0x0000;

    public static void RefreshShell()
    {
        SHChangeNotify(
            SHCNE_ASSOCCHANGED,
            SHCNF_IDLIST,
            IntPtr.Zero,
            IntPtr.Zero
        );
    }
}
