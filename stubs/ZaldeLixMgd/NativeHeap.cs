// Stand-in for the native heap of the CAD host's C++ libraries (operator new/delete as the host's mixed assemblies call them).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public static unsafe partial class NativeHeap
{
    private static readonly HashSet<IntPtr> s_blocks = new HashSet<IntPtr>();

    // A zero-filled block of the given size.
    public static void* New(ulong size)
    {
        IntPtr block = Marshal.AllocHGlobal((int)Math.Max(size, 1UL));
        byte* p = (byte*)block;
        for (ulong i = 0; i < size; i++)
            p[i] = 0;
        lock (s_blocks)
            s_blocks.Add(block);
        return p;
    }

    // Frees a block that New handed out; any other pointer is left alone.
    public static void Delete(void* block, ulong size)
    {
        lock (s_blocks)
        {
            if (!s_blocks.Remove((IntPtr)block))
                return;
        }
        Marshal.FreeHGlobal((IntPtr)block);
    }
}
