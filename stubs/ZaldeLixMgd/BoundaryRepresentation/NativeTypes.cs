// Stand-in for the CAD host's native solid-topology engine: its objects as the managed wrappers see them. Each is one
// slot on NativeHeap that holds a handle to the engine's managed object (zero: a null object), so one pointer may be
// viewed as any of these types.
using System;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation
{
    public partial struct ZcBrEntity { public IntPtr Handle; }
    public partial struct ZcBrBrep { public IntPtr Handle; }
    public partial struct ZcBrComplex { public IntPtr Handle; }
    public partial struct ZcBrShell { public IntPtr Handle; }
    public partial struct ZcBrFace { public IntPtr Handle; }
    public partial struct ZcBrLoop { public IntPtr Handle; }
    public partial struct ZcBrEdge { public IntPtr Handle; }
    public partial struct ZcBrVertex { public IntPtr Handle; }
    public partial struct ZcBrHit { public IntPtr Handle; }
    public partial struct ZcBrMeshEntity { public IntPtr Handle; }
    public partial struct ZcBrMesh2d { public IntPtr Handle; }
    public partial struct ZcBrElement2d { public IntPtr Handle; }
    public partial struct ZcBrNode { public IntPtr Handle; }
    public partial struct ZcBrMeshControl { public IntPtr Handle; }
    public partial struct ZcBrMesh2dControl { public IntPtr Handle; }
    public partial struct ZcBrMesh2dFilter { public IntPtr Handle; }
    public partial struct ZcBrTraverser { public IntPtr Handle; }
    public partial struct ZcBrBrepComplexTraverser { public IntPtr Handle; }
    public partial struct ZcBrBrepShellTraverser { public IntPtr Handle; }
    public partial struct ZcBrBrepFaceTraverser { public IntPtr Handle; }
    public partial struct ZcBrBrepEdgeTraverser { public IntPtr Handle; }
    public partial struct ZcBrBrepVertexTraverser { public IntPtr Handle; }
    public partial struct ZcBrComplexShellTraverser { public IntPtr Handle; }
    public partial struct ZcBrShellFaceTraverser { public IntPtr Handle; }
    public partial struct ZcBrFaceLoopTraverser { public IntPtr Handle; }
    public partial struct ZcBrLoopEdgeTraverser { public IntPtr Handle; }
    public partial struct ZcBrLoopVertexTraverser { public IntPtr Handle; }
    public partial struct ZcBrEdgeLoopTraverser { public IntPtr Handle; }
    public partial struct ZcBrVertexEdgeTraverser { public IntPtr Handle; }
    public partial struct ZcBrVertexLoopTraverser { public IntPtr Handle; }
    public partial struct ZcBrMesh2dElement2dTraverser { public IntPtr Handle; }
    public partial struct ZcBrElement2dNodeTraverser { public IntPtr Handle; }
}
