// Stand-in for the CAD host's native MELTARA scene library: the instance tree and the model tree.
using System;
using System.Collections.Generic;

public unsafe partial struct MELTARAInstanceTreeNode
{
    public IntPtr Handle;

    public enum NodeType { NT_Node, NT_Object, NT_Geometry }

    private sealed class State
    {
        public NodeType Type;
        public IntPtr Transform;
        public readonly List<IntPtr> Children = new List<IntPtr>();
        public readonly string DatabaseId = MeltaraObjects.NewId("N");
        public string MaterialId = "", GeometryId = "";
    }

    public static MELTARAInstanceTreeNode* createNode() { return createNode(null); }

    // The node keeps its own copy of the transform (the identity when there is none).
    public static MELTARAInstanceTreeNode* createNode(MELTARAAffineTransform* transform)
    {
        return MeltaraObjects.New<MELTARAInstanceTreeNode>(new State { Transform = (IntPtr)MELTARAAffineTransform.Copy(transform) });
    }

    public static bool destroyNode(MELTARAInstanceTreeNode* p)
    {
        if (null == p)
            return false;
        MELTARAAffineTransform.destroy((MELTARAAffineTransform*)MeltaraObjects.Get<State>(p).Transform);
        return MeltaraObjects.Free(p);
    }

    public static bool addChild(MELTARAInstanceTreeNode* p, MELTARAInstanceTreeNode* child) { return MeltaraObjects.AddChild(MeltaraObjects.Get<State>(p).Children, p, child); }

    public static int getChildCount(MELTARAInstanceTreeNode* p) { return MeltaraObjects.Get<State>(p).Children.Count; }
    public static bool isLeaf(MELTARAInstanceTreeNode* p) { return 0 == getChildCount(p); }
    public static MELTARAAffineTransform* getLocalTransform(MELTARAInstanceTreeNode* p) { return MELTARAAffineTransform.Copy((MELTARAAffineTransform*)MeltaraObjects.Get<State>(p).Transform); }
    public static sbyte* getDatabaseId(MELTARAInstanceTreeNode* p) { return MeltaraObjects.Text(MeltaraObjects.Get<State>(p).DatabaseId); }
    public static sbyte* getMaterialId(MELTARAInstanceTreeNode* p) { return MeltaraObjects.Text(MeltaraObjects.Get<State>(p).MaterialId); }
    public static sbyte* getGeometryId(MELTARAInstanceTreeNode* p) { return MeltaraObjects.Text(MeltaraObjects.Get<State>(p).GeometryId); }
    public static NodeType getType(MELTARAInstanceTreeNode* p) { return MeltaraObjects.Get<State>(p).Type; }
    public static void setType(MELTARAInstanceTreeNode* p, NodeType type) { MeltaraObjects.Get<State>(p).Type = type; }
}

public unsafe partial struct MELTARAModelTreeNode
{
    public IntPtr Handle;

    public enum NodeType { NODE, MODEL, LAYER, ASSEMBLY, OBJECT, GEOMETRY }

    private sealed class State
    {
        public NodeType Type;
        public readonly List<IntPtr> Children = new List<IntPtr>();
        public readonly string DatabaseId = MeltaraObjects.NewId("M");
        public string Name = "";
    }

    // Constructs a node in the allocated slot p.
    public static MELTARAModelTreeNode* create(MELTARAModelTreeNode* p, NodeType type)
    {
        return (MELTARAModelTreeNode*)MeltaraObjects.Put(p, new State { Type = type });
    }

    public static MELTARAModelTreeNode* createNode(NodeType type) { return MeltaraObjects.New<MELTARAModelTreeNode>(new State { Type = type }); }
    public static bool destroyNode(MELTARAModelTreeNode* p) { return MeltaraObjects.Free(p); }

    public static bool addChild(MELTARAModelTreeNode* p, MELTARAModelTreeNode* child) { return MeltaraObjects.AddChild(MeltaraObjects.Get<State>(p).Children, p, child); }

    public static int getChildCount(MELTARAModelTreeNode* p) { return MeltaraObjects.Get<State>(p).Children.Count; }
    public static sbyte* getDatabaseId(MELTARAModelTreeNode* p) { return MeltaraObjects.Text(MeltaraObjects.Get<State>(p).DatabaseId); }
    public static sbyte* getNodeName(MELTARAModelTreeNode* p) { return MeltaraObjects.Text(MeltaraObjects.Get<State>(p).Name); }
    public static void setNodeType(MELTARAModelTreeNode* p, NodeType type) { MeltaraObjects.Get<State>(p).Type = type; }
    public static NodeType getNodeType(MELTARAModelTreeNode* p) { return MeltaraObjects.Get<State>(p).Type; }
}
