// Stand-in for the CAD host's native solid-topology engine: the traverser functions that the managed enumerators call.
using EvnoTec.ZaldeLix.Runtime;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation
{
    public static unsafe partial class Module1
    {
        public static bool ZcBrTraverser_brepChanged_get(ZcBrTraverser* traverser)
        {
            return false;
        }

        public static bool ZcBrTraverser_done_get(ZcBrTraverser* traverser)
        {
            TraverserState state = Topology.Get(traverser) as TraverserState;
            return null == state || state.Position >= state.Items.Count;
        }

        public static ErrorStatus ZcBrTraverser_next(ZcBrTraverser* traverser)
        {
            TraverserState state = Topology.Get(traverser) as TraverserState;
            if (null == state || state.Position >= state.Items.Count)
                return ErrorStatus.InvalidInput;
            state.Position++;
            return ErrorStatus.OK;
        }

        // Back to the first item, whatever the traverser was started from.
        public static ErrorStatus ZcBrTraverser_restart(ZcBrTraverser* traverser)
        {
            TraverserState state = Topology.Get(traverser) as TraverserState;
            if (null == state)
                return ErrorStatus.InvalidInput;
            state.Position = 0;
            return ErrorStatus.OK;
        }

        public static ErrorStatus ZcBrBrepComplexTraverser_setBrepAndComplex(ZcBrBrepComplexTraverser* traverser, ZcBrBrep* owner, ZcBrComplex* start)
        {
            return Topology.Set(traverser, owner, start, TopologyKind.Complex);
        }

        public static ErrorStatus ZcBrBrepComplexTraverser_getComplex(ZcBrBrepComplexTraverser* traverser, ZcBrComplex* result)
        {
            return Topology.Current(traverser, result);
        }

        public static ErrorStatus ZcBrBrepShellTraverser_setBrepAndShell(ZcBrBrepShellTraverser* traverser, ZcBrBrep* owner, ZcBrShell* start)
        {
            return Topology.Set(traverser, owner, start, TopologyKind.Shell);
        }

        public static ErrorStatus ZcBrBrepShellTraverser_getShell(ZcBrBrepShellTraverser* traverser, ZcBrShell* result)
        {
            return Topology.Current(traverser, result);
        }

        public static ErrorStatus ZcBrBrepFaceTraverser_setBrepAndFace(ZcBrBrepFaceTraverser* traverser, ZcBrBrep* owner, ZcBrFace* start)
        {
            return Topology.Set(traverser, owner, start, TopologyKind.Face);
        }

        public static ErrorStatus ZcBrBrepFaceTraverser_getFace(ZcBrBrepFaceTraverser* traverser, ZcBrFace* result)
        {
            return Topology.Current(traverser, result);
        }

        public static ErrorStatus ZcBrBrepEdgeTraverser_setBrepAndEdge(ZcBrBrepEdgeTraverser* traverser, ZcBrBrep* owner, ZcBrEdge* start)
        {
            return Topology.Set(traverser, owner, start, TopologyKind.Edge);
        }

        public static ErrorStatus ZcBrBrepEdgeTraverser_getEdge(ZcBrBrepEdgeTraverser* traverser, ZcBrEdge* result)
        {
            return Topology.Current(traverser, result);
        }

        public static ErrorStatus ZcBrBrepVertexTraverser_setBrepAndVertex(ZcBrBrepVertexTraverser* traverser, ZcBrBrep* owner, ZcBrVertex* start)
        {
            return Topology.Set(traverser, owner, start, TopologyKind.Vertex);
        }

        public static ErrorStatus ZcBrBrepVertexTraverser_getVertex(ZcBrBrepVertexTraverser* traverser, ZcBrVertex* result)
        {
            return Topology.Current(traverser, result);
        }

        public static ErrorStatus ZcBrComplexShellTraverser_setComplexAndShell(ZcBrComplexShellTraverser* traverser, ZcBrComplex* owner, ZcBrShell* start)
        {
            return Topology.Set(traverser, owner, start, TopologyKind.Shell);
        }

        public static ErrorStatus ZcBrComplexShellTraverser_getShell(ZcBrComplexShellTraverser* traverser, ZcBrShell* result)
        {
            return Topology.Current(traverser, result);
        }

        public static ErrorStatus ZcBrShellFaceTraverser_setShellAndFace(ZcBrShellFaceTraverser* traverser, ZcBrShell* owner, ZcBrFace* start)
        {
            return Topology.Set(traverser, owner, start, TopologyKind.Face);
        }

        public static ErrorStatus ZcBrShellFaceTraverser_getFace(ZcBrShellFaceTraverser* traverser, ZcBrFace* result)
        {
            return Topology.Current(traverser, result);
        }

        public static ErrorStatus ZcBrFaceLoopTraverser_setFaceAndLoop(ZcBrFaceLoopTraverser* traverser, ZcBrFace* owner, ZcBrLoop* start)
        {
            return Topology.Set(traverser, owner, start, TopologyKind.Loop);
        }

        public static ErrorStatus ZcBrFaceLoopTraverser_getLoop(ZcBrFaceLoopTraverser* traverser, ZcBrLoop* result)
        {
            return Topology.Current(traverser, result);
        }

        public static ErrorStatus ZcBrLoopEdgeTraverser_setLoopAndEdge(ZcBrLoopEdgeTraverser* traverser, ZcBrLoop* owner, ZcBrEdge* start)
        {
            return Topology.Set(traverser, owner, start, TopologyKind.Edge);
        }

        public static ErrorStatus ZcBrLoopEdgeTraverser_getEdge(ZcBrLoopEdgeTraverser* traverser, ZcBrEdge* result)
        {
            return Topology.Current(traverser, result);
        }

        public static ErrorStatus ZcBrLoopVertexTraverser_setLoopAndVertex(ZcBrLoopVertexTraverser* traverser, ZcBrLoop* owner, ZcBrVertex* start)
        {
            return Topology.Set(traverser, owner, start, TopologyKind.Vertex);
        }

        public static ErrorStatus ZcBrLoopVertexTraverser_getVertex(ZcBrLoopVertexTraverser* traverser, ZcBrVertex* result)
        {
            return Topology.Current(traverser, result);
        }

        public static ErrorStatus ZcBrEdgeLoopTraverser_setEdgeAndLoop(ZcBrEdgeLoopTraverser* traverser, ZcBrEdge* owner, ZcBrLoop* start)
        {
            return Topology.Set(traverser, owner, start, TopologyKind.Loop);
        }

        public static ErrorStatus ZcBrEdgeLoopTraverser_getLoop(ZcBrEdgeLoopTraverser* traverser, ZcBrLoop* result)
        {
            return Topology.Current(traverser, result);
        }

        public static ErrorStatus ZcBrVertexEdgeTraverser_setVertexAndEdge(ZcBrVertexEdgeTraverser* traverser, ZcBrVertex* owner, ZcBrEdge* start)
        {
            return Topology.Set(traverser, owner, start, TopologyKind.Edge);
        }

        public static ErrorStatus ZcBrVertexEdgeTraverser_getEdge(ZcBrVertexEdgeTraverser* traverser, ZcBrEdge* result)
        {
            return Topology.Current(traverser, result);
        }

        public static ErrorStatus ZcBrVertexLoopTraverser_setVertexAndLoop(ZcBrVertexLoopTraverser* traverser, ZcBrVertex* owner, ZcBrLoop* start)
        {
            return Topology.Set(traverser, owner, start, TopologyKind.Loop);
        }

        public static ErrorStatus ZcBrVertexLoopTraverser_getLoop(ZcBrVertexLoopTraverser* traverser, ZcBrLoop* result)
        {
            return Topology.Current(traverser, result);
        }

        public static ErrorStatus ZcBrMesh2dElement2dTraverser_setMesh2dAndElement2d(ZcBrMesh2dElement2dTraverser* traverser, ZcBrMesh2d* owner, ZcBrElement2d* start)
        {
            return Topology.Set(traverser, owner, start, TopologyKind.Element2d);
        }

        public static ErrorStatus ZcBrMesh2dElement2dTraverser_getElement2d(ZcBrMesh2dElement2dTraverser* traverser, ZcBrElement2d* result)
        {
            return Topology.Current(traverser, result);
        }

        public static ErrorStatus ZcBrElement2dNodeTraverser_setElement2dAndNode(ZcBrElement2dNodeTraverser* traverser, ZcBrElement2d* owner, ZcBrNode* start)
        {
            return Topology.Set(traverser, owner, start, TopologyKind.Node);
        }

        public static ErrorStatus ZcBrElement2dNodeTraverser_getNode(ZcBrElement2dNodeTraverser* traverser, ZcBrNode* result)
        {
            return Topology.Current(traverser, result);
        }
    }
}
