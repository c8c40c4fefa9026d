/*
 * Typed enumerators over boundary-representation topology: from a brep to its complexes, shells,
 * faces, edges and vertices, from a complex to shells, a shell to faces, a face to loops, a loop
 * to edges and vertices, and from edges and vertices back to loops and edges. Each constructor
 * sizes its native traverser block with sizeof of that traverser's struct, hands it to the base
 * with true, and binds it to owner and item in one setter call whose result goes through
 * Interop.Check. Stepping and restarting come from EnumeratorBase; these classes add only setup
 * and the typed Current.
 */
using System;
using EvnoTec.ZaldeLix.Runtime;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation
{
    // The constructors and typed Current of the partial enumerators: each owns a native traverser set on its owner
    // and starting item (the first when that is null), and each read of Current fills a new wrapper.

    public sealed partial class BrepComplexEnumerator
    {
        /// <summary>
        /// The brep's handle is taken without a null check, so brep must be non-null; a null
        /// complex reaches the native setter as a null pointer.
        /// </summary>
        internal unsafe BrepComplexEnumerator(Brep brep, Complex complex)
          : base(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrBrepComplexTraverser))), true)
        {
            Interop.Check(Module1.ZcBrBrepComplexTraverser_setBrepAndComplex(GetUnmanagedObject(), brep.GetUnmanagedObject(), null == complex ? null : complex.GetUnmanagedObject()));
        }

        /// <summary>
        /// Each read allocates a ZcBrComplex-sized block, wraps it with true like the traverser,
        /// and lets getComplex write the current item into it.
        /// </summary>
        public unsafe Complex Current
        {
            get
            {
                Complex retValue = new Complex(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrComplex))), true);
                Interop.Check(Module1.ZcBrBrepComplexTraverser_getComplex(GetUnmanagedObject(), retValue.GetUnmanagedObject()));
                return retValue;
            }
        }
    }

    public sealed partial class BrepShellEnumerator
    {
        /// <summary>
        /// Same setup as the complex walk, one level down: shells of a brep, with brep required and
        /// shell optional.
        /// </summary>
        internal unsafe BrepShellEnumerator(Brep brep, Shell shell)
          : base(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrBrepShellTraverser))), true)
        {
            Interop.Check(Module1.ZcBrBrepShellTraverser_setBrepAndShell(GetUnmanagedObject(), brep.GetUnmanagedObject(), null == shell ? null : shell.GetUnmanagedObject()));
        }

        /// <summary>
        /// Current never steps the traverser; only MoveNext in the base moves it, so two reads in
        /// one step give two separate Shell wrappers, each filled by its own getShell call.
        /// </summary>
        public unsafe Shell Current
        {
            get
            {
                Shell retValue = new Shell(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrShell))), true);
                Interop.Check(Module1.ZcBrBrepShellTraverser_getShell(GetUnmanagedObject(), retValue.GetUnmanagedObject()));
                return retValue;
            }
        }
    }

    public sealed partial class BrepFaceEnumerator
    {
        /// <summary>
        /// Faces of a whole brep; brep is dereferenced directly, while face may be null.
        /// </summary>
        internal unsafe BrepFaceEnumerator(Brep brep, Face face)
          : base(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrBrepFaceTraverser))), true)
        {
            Interop.Check(Module1.ZcBrBrepFaceTraverser_setBrepAndFace(GetUnmanagedObject(), brep.GetUnmanagedObject(), null == face ? null : face.GetUnmanagedObject()));
        }

        /// <summary>
        /// The block is sized by sizeof(ZcBrFace), the struct that getFace is handed to fill.
        /// </summary>
        public unsafe Face Current
        {
            get
            {
                Face retValue = new Face(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrFace))), true);
                Interop.Check(Module1.ZcBrBrepFaceTraverser_getFace(GetUnmanagedObject(), retValue.GetUnmanagedObject()));
                return retValue;
            }
        }
    }

    public sealed partial class BrepEdgeEnumerator
    {
        /// <summary>
        /// Edges of a whole brep; only the edge argument may be null.
        /// </summary>
        internal unsafe BrepEdgeEnumerator(Brep brep, Edge edge)
          : base(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrBrepEdgeTraverser))), true)
        {
            Interop.Check(Module1.ZcBrBrepEdgeTraverser_setBrepAndEdge(GetUnmanagedObject(), brep.GetUnmanagedObject(), null == edge ? null : edge.GetUnmanagedObject()));
        }

        /// <summary>
        /// A new Edge is created before getEdge runs, and the wrapper is returned only after
        /// Interop.Check has seen the call's result.
        /// </summary>
        public unsafe Edge Current
        {
            get
            {
                Edge retValue = new Edge(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrEdge))), true);
                Interop.Check(Module1.ZcBrBrepEdgeTraverser_getEdge(GetUnmanagedObject(), retValue.GetUnmanagedObject()));
                return retValue;
            }
        }
    }

    public sealed partial class BrepVertexEnumerator
    {
        /// <summary>
        /// Vertices of a whole brep, bound in one checked native call on a block sized by
        /// ZcBrBrepVertexTraverser.
        /// </summary>
        internal unsafe BrepVertexEnumerator(Brep brep, Vertex vertex)
          : base(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrBrepVertexTraverser))), true)
        {
            Interop.Check(Module1.ZcBrBrepVertexTraverser_setBrepAndVertex(GetUnmanagedObject(), brep.GetUnmanagedObject(), null == vertex ? null : vertex.GetUnmanagedObject()));
        }

        /// <summary>
        /// Builds a Vertex over a newly allocated ZcBrVertex block and passes it to getVertex to
        /// fill.
        /// </summary>
        public unsafe Vertex Current
        {
            get
            {
                Vertex retValue = new Vertex(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrVertex))), true);
                Interop.Check(Module1.ZcBrBrepVertexTraverser_getVertex(GetUnmanagedObject(), retValue.GetUnmanagedObject()));
                return retValue;
            }
        }
    }

    public sealed partial class ComplexShellEnumerator
    {
        /// <summary>
        /// Shells of one complex rather than of a whole brep; complex must be non-null, shell may
        /// be null.
        /// </summary>
        internal unsafe ComplexShellEnumerator(Complex complex, Shell shell)
          : base(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrComplexShellTraverser))), true)
        {
            Interop.Check(Module1.ZcBrComplexShellTraverser_setComplexAndShell(GetUnmanagedObject(), complex.GetUnmanagedObject(), null == shell ? null : shell.GetUnmanagedObject()));
        }

        /// <summary>
        /// Gives the same Shell type as BrepShellEnumerator, but filled by the complex-shell
        /// traverser.
        /// </summary>
        public unsafe Shell Current
        {
            get
            {
                Shell retValue = new Shell(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrShell))), true);
                Interop.Check(Module1.ZcBrComplexShellTraverser_getShell(GetUnmanagedObject(), retValue.GetUnmanagedObject()));
                return retValue;
            }
        }
    }

    public sealed partial class ShellFaceEnumerator
    {
        /// <summary>
        /// Faces of one shell; the shell's handle is read without a null check.
        /// </summary>
        internal unsafe ShellFaceEnumerator(Shell shell, Face face)
          : base(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrShellFaceTraverser))), true)
        {
            Interop.Check(Module1.ZcBrShellFaceTraverser_setShellAndFace(GetUnmanagedObject(), shell.GetUnmanagedObject(), null == face ? null : face.GetUnmanagedObject()));
        }

        /// <summary>
        /// Same Face wrapper as BrepFaceEnumerator.Current, filled from the shell-face traverser
        /// instead.
        /// </summary>
        public unsafe Face Current
        {
            get
            {
                Face retValue = new Face(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrFace))), true);
                Interop.Check(Module1.ZcBrShellFaceTraverser_getFace(GetUnmanagedObject(), retValue.GetUnmanagedObject()));
                return retValue;
            }
        }
    }

    public sealed partial class FaceLoopEnumerator
    {
        /// <summary>
        /// Loops of one face; face is required, and a null loop is passed on as a null pointer.
        /// </summary>
        internal unsafe FaceLoopEnumerator(Face face, BoundaryLoop loop)
          : base(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrFaceLoopTraverser))), true)
        {
            Interop.Check(Module1.ZcBrFaceLoopTraverser_setFaceAndLoop(GetUnmanagedObject(), face.GetUnmanagedObject(), null == loop ? null : loop.GetUnmanagedObject()));
        }

        /// <summary>
        /// Loops are exposed as BoundaryLoop, while the native block under each is sized by
        /// ZcBrLoop.
        /// </summary>
        public unsafe BoundaryLoop Current
        {
            get
            {
                BoundaryLoop retValue = new BoundaryLoop(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrLoop))), true);
                Interop.Check(Module1.ZcBrFaceLoopTraverser_getLoop(GetUnmanagedObject(), retValue.GetUnmanagedObject()));
                return retValue;
            }
        }
    }

    public sealed partial class LoopEdgeEnumerator
    {
        /// <summary>
        /// Edges around one loop; loop must be non-null, edge may be null.
        /// </summary>
        internal unsafe LoopEdgeEnumerator(BoundaryLoop loop, Edge edge)
          : base(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrLoopEdgeTraverser))), true)
        {
            Interop.Check(Module1.ZcBrLoopEdgeTraverser_setLoopAndEdge(GetUnmanagedObject(), loop.GetUnmanagedObject(), null == edge ? null : edge.GetUnmanagedObject()));
        }

        /// <summary>
        /// Each read yields a new Edge over its own ZcBrEdge block, filled by the loop-edge
        /// traverser.
        /// </summary>
        public unsafe Edge Current
        {
            get
            {
                Edge retValue = new Edge(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrEdge))), true);
                Interop.Check(Module1.ZcBrLoopEdgeTraverser_getEdge(GetUnmanagedObject(), retValue.GetUnmanagedObject()));
                return retValue;
            }
        }
    }

    public sealed partial class LoopVertexEnumerator
    {
        /// <summary>
        /// Vertices around one loop, the vertex counterpart of LoopEdgeEnumerator.
        /// </summary>
        internal unsafe LoopVertexEnumerator(BoundaryLoop loop, Vertex vertex)
          : base(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrLoopVertexTraverser))), true)
        {
            Interop.Check(Module1.ZcBrLoopVertexTraverser_setLoopAndVertex(GetUnmanagedObject(), loop.GetUnmanagedObject(), null == vertex ? null : vertex.GetUnmanagedObject()));
        }

        /// <summary>
        /// A new Vertex per read, filled by getVertex of the loop-vertex traverser.
        /// </summary>
        public unsafe Vertex Current
        {
            get
            {
                Vertex retValue = new Vertex(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrVertex))), true);
                Interop.Check(Module1.ZcBrLoopVertexTraverser_getVertex(GetUnmanagedObject(), retValue.GetUnmanagedObject()));
                return retValue;
            }
        }
    }

    public sealed partial class EdgeLoopEnumerator
    {
        /// <summary>
        /// The reverse of LoopEdgeEnumerator's pairing: the edge is the owner and loops are the
        /// items.
        /// </summary>
        internal unsafe EdgeLoopEnumerator(Edge edge, BoundaryLoop loop)
          : base(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrEdgeLoopTraverser))), true)
        {
            Interop.Check(Module1.ZcBrEdgeLoopTraverser_setEdgeAndLoop(GetUnmanagedObject(), edge.GetUnmanagedObject(), null == loop ? null : loop.GetUnmanagedObject()));
        }

        /// <summary>
        /// Same BoundaryLoop over a ZcBrLoop block as FaceLoopEnumerator.Current, filled by the
        /// edge-loop traverser.
        /// </summary>
        public unsafe BoundaryLoop Current
        {
            get
            {
                BoundaryLoop retValue = new BoundaryLoop(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrLoop))), true);
                Interop.Check(Module1.ZcBrEdgeLoopTraverser_getLoop(GetUnmanagedObject(), retValue.GetUnmanagedObject()));
                return retValue;
            }
        }
    }

    public sealed partial class VertexEdgeEnumerator
    {
        /// <summary>
        /// The vertex is the owner and edges are the items; vertex must be non-null.
        /// </summary>
        internal unsafe VertexEdgeEnumerator(Vertex vertex, Edge edge)
          : base(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrVertexEdgeTraverser))), true)
        {
            Interop.Check(Module1.ZcBrVertexEdgeTraverser_setVertexAndEdge(GetUnmanagedObject(), vertex.GetUnmanagedObject(), null == edge ? null : edge.GetUnmanagedObject()));
        }

        /// <summary>
        /// Each read gives a new Edge filled by the vertex-edge traverser.
        /// </summary>
        public unsafe Edge Current
        {
            get
            {
                Edge retValue = new Edge(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrEdge))), true);
                Interop.Check(Module1.ZcBrVertexEdgeTraverser_getEdge(GetUnmanagedObject(), retValue.GetUnmanagedObject()));
                return retValue;
            }
        }
    }

    public sealed partial class VertexLoopEnumerator
    {
        /// <summary>
        /// The vertex is the owner and loops are the items; a null loop reaches the setter as a
        /// null pointer.
        /// </summary>
        internal unsafe VertexLoopEnumerator(Vertex vertex, BoundaryLoop loop)
          : base(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrVertexLoopTraverser))), true)
        {
            Interop.Check(Module1.ZcBrVertexLoopTraverser_setVertexAndLoop(GetUnmanagedObject(), vertex.GetUnmanagedObject(), null == loop ? null : loop.GetUnmanagedObject()));
        }

        /// <summary>
        /// Each read gives a new BoundaryLoop filled by the vertex-loop traverser.
        /// </summary>
        public unsafe BoundaryLoop Current
        {
            get
            {
                BoundaryLoop retValue = new BoundaryLoop(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrLoop))), true);
                Interop.Check(Module1.ZcBrVertexLoopTraverser_getLoop(GetUnmanagedObject(), retValue.GetUnmanagedObject()));
                return retValue;
            }
        }
    }
}
