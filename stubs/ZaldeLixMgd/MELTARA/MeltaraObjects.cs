// Stand-in for the CAD host's native MELTARA scene library: each of its objects is an 8-byte slot on NativeHeap that
// holds a handle to the library's managed state; these helpers make, read and free such slots.
using System;
using System.Runtime.InteropServices;

internal static unsafe class MeltaraObjects
{
    private static int s_lastId;

    public static T* New<T>(object state) where T : unmanaged
    {
        return (T*)Put(NativeHeap.New(8), state);
    }

    // Places state into an allocated slot and returns the slot.
    public static void* Put(void* slot, object state)
    {
        *(IntPtr*)slot = GCHandle.ToIntPtr(GCHandle.Alloc(state));
        return slot;
    }

    public static T Get<T>(void* slot) where T : class
    {
        return (T)GCHandle.FromIntPtr(*(IntPtr*)slot).Target;
    }

    public static bool Free(void* slot)
    {
        if (null == slot)
            return false;
        GCHandle.FromIntPtr(*(IntPtr*)slot).Free();
        NativeHeap.Delete(slot, 8);
        return true;
    }

    // Puts child once under a tree node; false for no child, the node itself or a child already there.
    public static bool AddChild(System.Collections.Generic.List<IntPtr> children, void* node, void* child)
    {
        if (null == child || child == node || children.Contains((IntPtr)child))
            return false;
        children.Add((IntPtr)child);
        return true;
    }

    // Text handed to callers as a native string that lives as long as the process.
    public static sbyte* Text(string text)
    {
        return (sbyte*)Marshal.StringToHGlobalAnsi(text ?? "");
    }

    // A new identifier, e.g. "G12", unique within the process.
    public static string NewId(string prefix)
    {
        return prefix + System.Threading.Interlocked.Increment(ref s_lastId);
    }
}
