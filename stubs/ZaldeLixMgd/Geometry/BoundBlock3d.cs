// Stand-in for the CAD host's managed API: EvnoTec.ZaldeLix.Geometry.BoundBlock3d over its native box (ZcGeBoundBlock3d).
using System;
using EvnoTec.ZaldeLix.Runtime;

namespace EvnoTec.ZaldeLix.Geometry
{
    public partial struct ZcGeBoundBlock3d
    {
        public double MinX, MinY, MinZ, MaxX, MaxY, MaxZ;
    }

    public partial class BoundBlock3d : DisposableWrapper
    {
        public unsafe BoundBlock3d()
            : base(new IntPtr(NativeHeap.New((ulong)sizeof(ZcGeBoundBlock3d))), true)
        {
        }

        protected override unsafe void DeleteUnmanagedObject()
        {
            NativeHeap.Delete(UnmanagedObject.ToPointer(), 0);
        }
    }
}
