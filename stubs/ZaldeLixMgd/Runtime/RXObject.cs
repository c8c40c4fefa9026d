// Stand-in for the CAD host's managed API: EvnoTec.ZaldeLix.Runtime.RXObject, base of the wrappers of native runtime objects.
using System;

namespace EvnoTec.ZaldeLix.Runtime
{
    public abstract partial class RXObject : DisposableWrapper
    {
        protected internal RXObject(IntPtr unmanagedPointer, bool autoDelete)
            : base(unmanagedPointer, autoDelete)
        {
        }

        // Native objects of the stand-in live on NativeHeap, which frees only what it allocated.
        protected override unsafe void DeleteUnmanagedObject()
        {
            NativeHeap.Delete(UnmanagedObject.ToPointer(), 0);
        }
    }
}
