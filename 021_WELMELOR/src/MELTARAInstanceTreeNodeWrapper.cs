/*
 * Wraps a native instance-tree node. Factories and createChildNode build native nodes, addChild
 * links a child under a parent, and the getters turn native ids and types into managed strings and
 * enums. Each wrapper's Dispose calls destroyNode on the pointer it holds, including wrappers
 * returned by createChildNode whose node was also added under this parent. A null wrapper argument
 * throws NullReferenceException when its pointer is read.
 */
using System;
using System.Runtime.InteropServices;

namespace WELMELOR
{
	public class MELTARAInstanceTreeNodeWrapper : IDisposable
	{
		/// <summary>
		/// Values 0, 1 and 2 are cast directly to and from the native enum, so the casts rely on
		/// the native enum using the same numbers.
		/// </summary>
		public enum NodeType
		{
			NT_Node,
			NT_Object,
			NT_Geometry
		}

		private unsafe MELTARAInstanceTreeNode* mImpl;

		internal unsafe MELTARAInstanceTreeNodeWrapper(MELTARAInstanceTreeNode* impl)
		{
			mImpl = impl;
		}

		public unsafe MELTARAInstanceTreeNodeWrapper()
		{
			mImpl = MELTARAInstanceTreeNode.createNode();
		}

		public static unsafe MELTARAInstanceTreeNodeWrapper createNode(MELTARAAffineTransformWrapper transform)
		{
			return new MELTARAInstanceTreeNodeWrapper(MELTARAInstanceTreeNode.createNode(transform.getImpl()));
		}

		public static unsafe MELTARAInstanceTreeNodeWrapper createNode()
		{
			return new MELTARAInstanceTreeNodeWrapper(MELTARAInstanceTreeNode.createNode());
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static unsafe bool destroyNode(MELTARAInstanceTreeNodeWrapper node)
		{
			return MELTARAInstanceTreeNode.destroyNode(node.mImpl);
		}

		public unsafe MELTARAInstanceTreeNodeWrapper createChildNode(MELTARAAffineTransformWrapper transform)
		{
			// The result of addChild is ignored, so the new child wrapper is returned even if
			// linking reports failure.
			MELTARAInstanceTreeNodeWrapper meltaRaInstanceTreeNodeWrapper = new MELTARAInstanceTreeNodeWrapper(MELTARAInstanceTreeNode.createNode(transform.getImpl()));
			MELTARAInstanceTreeNode.addChild(mImpl, meltaRaInstanceTreeNodeWrapper.mImpl);
			return meltaRaInstanceTreeNodeWrapper;
		}

		public unsafe MELTARAInstanceTreeNodeWrapper createChildNode()
		{
			MELTARAInstanceTreeNodeWrapper meltaRaInstanceTreeNodeWrapper = new MELTARAInstanceTreeNodeWrapper(MELTARAInstanceTreeNode.createNode());
			MELTARAInstanceTreeNode.addChild(mImpl, meltaRaInstanceTreeNodeWrapper.mImpl);
			return meltaRaInstanceTreeNodeWrapper;
		}

		public unsafe MELTARAAffineTransformWrapper getLocalTransform()
		{
			return new MELTARAAffineTransformWrapper(MELTARAInstanceTreeNode.getLocalTransform(mImpl));
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool isLeaf()
		{
			return MELTARAInstanceTreeNode.isLeaf(mImpl);
		}

		public unsafe string getDatabaseId()
		{
			// new string(char*) copies characters up to the first null into a managed string, and
			// a null pointer yields an empty string.
			return new string(MELTARAInstanceTreeNode.getDatabaseId(mImpl));
		}

		public unsafe string getMaterialId()
		{
			return new string(MELTARAInstanceTreeNode.getMaterialId(mImpl));
		}

		public unsafe string getGeometryId()
		{
			return new string(MELTARAInstanceTreeNode.getGeometryId(mImpl));
		}

		public unsafe NodeType getType()
		{
			// The cast is unchecked, so a native type outside 0 to 2 becomes an unnamed NodeType
			// value.
			return (NodeType)MELTARAInstanceTreeNode.getType(mImpl);
		}

		public unsafe void setType(NodeType nodeType)
		{
			MELTARAInstanceTreeNode.setType(mImpl, (MELTARAInstanceTreeNode.NodeType)nodeType);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool addChild(MELTARAInstanceTreeNodeWrapper child)
		{
			MELTARAInstanceTreeNode* invokeInstance = child.mImpl;
			// The child's pointer is read before the call, so a null child throws before anything
			// reaches native code.
			return MELTARAInstanceTreeNode.addChild(mImpl, invokeInstance);
		}

		public unsafe int getChildCount()
		{
			return MELTARAInstanceTreeNode.getChildCount(mImpl);
		}

		internal unsafe MELTARAInstanceTreeNode* getImpl()
		{
			return mImpl;
		}

		/// <summary>
		/// Only the disposing path calls destroyNode; passing false does nothing.
		/// </summary>
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				MELTARAInstanceTreeNode.destroyNode(mImpl);
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
