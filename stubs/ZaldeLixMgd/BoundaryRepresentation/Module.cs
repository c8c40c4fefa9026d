// Stand-in for the CAD host's native solid-topology engine: the entity functions that the managed wrappers call.
using EvnoTec.ZaldeLix.Geometry;
using EvnoTec.ZaldeLix.Runtime;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation
{
    public static unsafe partial class Module
    {
        // Topology made by the stand-in never changes after it is built.
        public static bool BrepEntityBrepChanged(ZcBrEntity* entity)
        {
            return false;
        }

        public static bool MeshEntityBrepChanged(ZcBrMeshEntity* entity)
        {
            return false;
        }

        public static bool MeshEntityIsNull(ZcBrMeshEntity* entity)
        {
            return null == Topology.Get(entity);
        }

        // The box around the entity's vertices.
        public static ErrorStatus BrepEntityGetBoundBlock(ZcBrEntity* entity, ZcGeBoundBlock3d* block)
        {
            TopologyNode node = Topology.Get(entity) as TopologyNode;
            if (null == node || null == block)
                return ErrorStatus.InvalidInput;
            double[] min = { double.MaxValue, double.MaxValue, double.MaxValue }, max = { double.MinValue, double.MinValue, double.MinValue };
            foreach (TopologyNode v in node.Related(TopologyKind.Vertex))
                for (int i = 0; i < 3; i++)
                {
                    min[i] = System.Math.Min(min[i], v.Position[i]);
                    max[i] = System.Math.Max(max[i], v.Position[i]);
                }
            *block = new ZcGeBoundBlock3d { MinX = min[0], MinY = min[1], MinZ = min[2], MaxX = max[0], MaxY = max[1], MaxZ = max[2] };
            return ErrorStatus.OK;
        }

        public static ErrorStatus FaceGetShell(ZcBrFace* face, ZcBrShell* shell)
        {
            TopologyNode node = Topology.Get(face) as TopologyNode;
            return null == node ? ErrorStatus.InvalidInput : Topology.Put(shell, node.Related(TopologyKind.Shell)[0]);
        }
    }
}
