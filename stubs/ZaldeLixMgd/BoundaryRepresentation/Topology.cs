// Stand-in for the CAD host's native solid-topology engine: a topology graph (brep > complex > shell > face > loop >
// edge > vertex; mesh2d > element2d > node) and the traversers that walk it.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using EvnoTec.ZaldeLix.Runtime;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation
{
    public enum TopologyKind { Brep, Complex, Shell, Face, Loop, Edge, Vertex, Mesh2d = 10, Element2d, Node }

    public partial class TopologyNode
    {
        public TopologyNode(TopologyKind kind)
        {
            Kind = kind;
        }

        public TopologyKind Kind { get; private set; }
        public double[] Position;
        public readonly List<TopologyNode> Children = new List<TopologyNode>();
        public readonly List<TopologyNode> Parents = new List<TopologyNode>();

        public TopologyNode Add(TopologyNode child)
        {
            Children.Add(child);
            child.Parents.Add(this);
            return child;
        }

        // The nodes of a kind reached from here, down through the children or up through the parents, each once, in order.
        public List<TopologyNode> Related(TopologyKind kind)
        {
            List<TopologyNode> level = new List<TopologyNode> { this };
            while (level.Count > 0 && level[0].Kind != kind)
            {
                bool down = kind > level[0].Kind;
                List<TopologyNode> next = new List<TopologyNode>();
                foreach (TopologyNode n in level)
                    foreach (TopologyNode m in down ? n.Children : n.Parents)
                        if (!next.Contains(m))
                            next.Add(m);
                level = next;
            }
            return level;
        }
    }

    internal sealed class TraverserState
    {
        public List<TopologyNode> Items;
        public int Position;
    }

    public static unsafe partial class Topology
    {
        // The engine object held by a slot; null for a null pointer or an empty slot.
        public static object Get(void* slot)
        {
            IntPtr handle = null == slot ? IntPtr.Zero : *(IntPtr*)slot;
            return handle == IntPtr.Zero ? null : GCHandle.FromIntPtr(handle).Target;
        }

        public static ErrorStatus Put(void* slot, object value)
        {
            if (null == slot || null == value)
                return ErrorStatus.InvalidInput;
            *(IntPtr*)slot = GCHandle.ToIntPtr(GCHandle.Alloc(value));
            return ErrorStatus.OK;
        }

        // A new slot holding value, as the engine hands out new objects.
        public static void* New(object value)
        {
            void* slot = NativeHeap.New((ulong)IntPtr.Size);
            Put(slot, value);
            return slot;
        }

        // Sets a traverser on the nodes of a kind related to owner, from start on (from the first when start is null).
        internal static ErrorStatus Set(void* traverser, void* owner, void* start, TopologyKind kind)
        {
            TopologyNode node = Get(owner) as TopologyNode;
            if (null == node)
                return ErrorStatus.InvalidInput;
            TraverserState state = new TraverserState { Items = node.Related(kind) };
            if (null != start)
            {
                state.Position = state.Items.IndexOf(Get(start) as TopologyNode);
                if (state.Position < 0)
                    return ErrorStatus.InvalidInput;
            }
            return Put(traverser, state);
        }

        internal static ErrorStatus Current(void* traverser, void* result)
        {
            TraverserState state = Get(traverser) as TraverserState;
            if (null == state || state.Position >= state.Items.Count)
                return ErrorStatus.InvalidInput;
            return Put(result, state.Items[state.Position]);
        }

        // Builds a native brep of a polyhedral solid (one complex, one shell) from its corner points and its faces, each a ring of point
        // indices; faces that share two successive corners share that edge.
        public static IntPtr NewPolyhedron(double[][] points, int[][] faces)
        {
            TopologyNode brep = new TopologyNode(TopologyKind.Brep);
            TopologyNode shell = brep.Add(new TopologyNode(TopologyKind.Complex)).Add(new TopologyNode(TopologyKind.Shell));
            TopologyNode[] vertices = Array.ConvertAll(points, p => new TopologyNode(TopologyKind.Vertex) { Position = p });
            Dictionary<long, TopologyNode> edges = new Dictionary<long, TopologyNode>();
            foreach (int[] ring in faces)
            {
                TopologyNode loop = shell.Add(new TopologyNode(TopologyKind.Face)).Add(new TopologyNode(TopologyKind.Loop));
                for (int i = 0; i < ring.Length; i++)
                {
                    int a = ring[i], b = ring[(i + 1) % ring.Length];
                    long key = (long)Math.Min(a, b) * points.Length + Math.Max(a, b);
                    TopologyNode edge;
                    if (!edges.TryGetValue(key, out edge))
                    {
                        edges[key] = edge = new TopologyNode(TopologyKind.Edge);
                        edge.Add(vertices[a]);
                        edge.Add(vertices[b]);
                    }
                    loop.Add(edge);
                }
            }
            return (IntPtr)New(brep);
        }

        // Builds a native 2-D mesh from its elements, each a list of node indices.
        public static IntPtr NewMesh2d(int nodeCount, int[][] elements)
        {
            TopologyNode mesh = new TopologyNode(TopologyKind.Mesh2d);
            TopologyNode[] nodes = new TopologyNode[nodeCount];
            for (int i = 0; i < nodeCount; i++)
                nodes[i] = new TopologyNode(TopologyKind.Node);
            foreach (int[] element in elements)
            {
                TopologyNode e = mesh.Add(new TopologyNode(TopologyKind.Element2d));
                Array.ForEach(element, i => e.Add(nodes[i]));
            }
            return (IntPtr)New(mesh);
        }
    }
}
