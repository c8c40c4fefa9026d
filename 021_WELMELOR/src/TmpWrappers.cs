/*
 * Defines disposable wrappers for native colours, two- and three-component float and int values,
 * model-tree nodes, cameras and materials. Every class stores one native pointer in mImpl,
 * forwards each call with that pointer first, exposes it to other wrappers through getImpl, and
 * destroys it in Dispose(true). Managed enums are cast to their native counterparts by numeric
 * value, except in setColor, which maps texture types by name. Wrapper arguments are read for
 * their pointer before any native call, so a null argument throws NullReferenceException.
 */
using System;
using System.Runtime.InteropServices;

namespace WELMELOR
{
	public class MELTARAColorWrapper : IDisposable
	{
		private unsafe MELTARAColor* mImpl;

		/// <summary>
		/// Takes ownership: the pointer is destroyed when this wrapper is disposed, whoever created
		/// it.
		/// </summary>
		internal unsafe MELTARAColorWrapper(MELTARAColor* impl)
		{
			mImpl = impl;
		}

		/// <summary>
		/// v's pointer is passed to create, and the pointer create returns belongs to this wrapper,
		/// so it is destroyed on this wrapper's Dispose independently of v.
		/// </summary>
		public unsafe MELTARAColorWrapper(MELTARAColorWrapper v)
		{
			MELTARAColor* instance = v.mImpl;
			mImpl = MELTARAColor.create(instance);
		}

		public unsafe MELTARAColorWrapper(float r, float g, float b, float a)
		{
			mImpl = MELTARAColor.create(r, g, b, a);
		}

		/// <summary>
		/// Default colour has r, g and b at zero and alpha at one.
		/// </summary>
		public unsafe MELTARAColorWrapper()
		{
			mImpl = MELTARAColor.create(0f, 0f, 0f, 1f);
		}

		private unsafe void destroyImpl()
		{
			MELTARAColor.destroy(mImpl);
		}

		public unsafe void Set(int i, float s)
		{
			// i is passed to the native Set without any range check on the managed side, and the
			// same holds for Get.
			MELTARAColor.Set(mImpl, i, s);
		}

		public unsafe void SetValue(float r, float g, float b, float a)
		{
			MELTARAColor.SetValue(mImpl, r, g, b, a);
		}

		public unsafe float Get(int i)
		{
			return MELTARAColor.Get(mImpl, i);
		}

		public unsafe float GetR()
		{
			return MELTARAColor.GetR(mImpl);
		}

		public unsafe float GetG()
		{
			return MELTARAColor.GetG(mImpl);
		}

		public unsafe float GetB()
		{
			return MELTARAColor.GetB(mImpl);
		}

		public unsafe float GetA()
		{
			return MELTARAColor.GetA(mImpl);
		}

		internal unsafe MELTARAColor* getImpl()
		{
			return mImpl;
		}

		/// <summary>
		/// Only the disposing path releases the native colour; passing false does nothing. The
		/// class declares no finalizer, so SuppressFinalize matters only for a subclass that adds
		/// one.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				destroyImpl();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	/// <summary>
	/// Three-float counterpart with the same ownership rules; the line-set and camera wrappers read
	/// its pointer through getImpl.
	/// </summary>
	public class MELTARAFloat3Wrapper : IDisposable
	{
		private unsafe MELTARAFloat3* mImpl;

		internal unsafe MELTARAFloat3Wrapper(MELTARAFloat3* impl)
		{
			mImpl = impl;
		}

		public unsafe MELTARAFloat3Wrapper(MELTARAFloat3Wrapper v)
		{
			MELTARAFloat3* instance = v.mImpl;
			mImpl = MELTARAFloat3.create(instance);
		}

		public unsafe MELTARAFloat3Wrapper(float x, float y, float z)
		{
			mImpl = MELTARAFloat3.create(x, y, z);
		}

		public unsafe MELTARAFloat3Wrapper()
		{
			mImpl = MELTARAFloat3.create(0f, 0f, 0f);
		}

		private unsafe void destroyImpl()
		{
			MELTARAFloat3.destroy(mImpl);
		}

		public unsafe void SetValue(float a, float b, float c)
		{
			MELTARAFloat3.SetValue(mImpl, a, b, c);
		}

		public unsafe float GetX()
		{
			return MELTARAFloat3.GetX(mImpl);
		}

		public unsafe float GetY()
		{
			return MELTARAFloat3.GetY(mImpl);
		}

		public unsafe float GetZ()
		{
			return MELTARAFloat3.GetZ(mImpl);
		}

		internal unsafe MELTARAFloat3* getImpl()
		{
			return mImpl;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				destroyImpl();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	/// <summary>
	/// Two-float counterpart; the constructor argument yz is passed as the second component.
	/// </summary>
	public class MELTARAFloat2Wrapper : IDisposable
	{
		private unsafe MELTARAFloat2* mImpl;

		internal unsafe MELTARAFloat2Wrapper(MELTARAFloat2* impl)
		{
			mImpl = impl;
		}

		public unsafe MELTARAFloat2Wrapper(MELTARAFloat2Wrapper v)
		{
			MELTARAFloat2* instance = v.mImpl;
			mImpl = MELTARAFloat2.create(instance);
		}

		public unsafe MELTARAFloat2Wrapper(float x, float yz)
		{
			mImpl = MELTARAFloat2.create(x, yz);
		}

		public unsafe MELTARAFloat2Wrapper()
		{
			mImpl = MELTARAFloat2.create(0f, 0f);
		}

		private unsafe void destroyImpl()
		{
			MELTARAFloat2.destroy(mImpl);
		}

		public unsafe void SetValue(float a, float b)
		{
			MELTARAFloat2.SetValue(mImpl, a, b);
		}

		public unsafe float GetX()
		{
			return MELTARAFloat2.GetX(mImpl);
		}

		public unsafe float GetY()
		{
			return MELTARAFloat2.GetY(mImpl);
		}

		internal unsafe MELTARAFloat2* getImpl()
		{
			return mImpl;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				destroyImpl();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	/// <summary>
	/// Integer counterpart that adds indexed Set and Get, with i passed to native code unchecked.
	/// </summary>
	public class MELTARAInt3Wrapper : IDisposable
	{
		private unsafe MELTARAInt3* mImpl;

		internal unsafe MELTARAInt3Wrapper(MELTARAInt3* impl)
		{
			mImpl = impl;
		}

		public unsafe MELTARAInt3Wrapper(MELTARAInt3Wrapper v)
		{
			MELTARAInt3* instance = v.mImpl;
			mImpl = MELTARAInt3.create(instance);
		}

		public unsafe MELTARAInt3Wrapper(int x, int y, int z)
		{
			mImpl = MELTARAInt3.create(x, y, z);
		}

		public unsafe MELTARAInt3Wrapper()
		{
			mImpl = MELTARAInt3.create(0, 0, 0);
		}

		private unsafe void destroyImpl()
		{
			MELTARAInt3.destroy(mImpl);
		}

		public unsafe void Set(int i, int s)
		{
			MELTARAInt3.Set(mImpl, i, s);
		}

		public unsafe void SetValue(int a, int b, int c)
		{
			MELTARAInt3.SetValue(mImpl, a, b, c);
		}

		public unsafe int Get(int i)
		{
			return MELTARAInt3.Get(mImpl, i);
		}

		public unsafe int GetX()
		{
			return MELTARAInt3.GetX(mImpl);
		}

		public unsafe int GetY()
		{
			return MELTARAInt3.GetY(mImpl);
		}

		public unsafe int GetZ()
		{
			return MELTARAInt3.GetZ(mImpl);
		}

		internal unsafe MELTARAInt3* getImpl()
		{
			return mImpl;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				destroyImpl();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	/// <summary>
	/// Two-integer form of the same pattern.
	/// </summary>
	public class MELTARAInt2Wrapper : IDisposable
	{
		private unsafe MELTARAInt2* mImpl;

		internal unsafe MELTARAInt2Wrapper(MELTARAInt2* impl)
		{
			mImpl = impl;
		}

		public unsafe MELTARAInt2Wrapper(MELTARAInt2Wrapper v)
		{
			MELTARAInt2* instance = v.mImpl;
			mImpl = MELTARAInt2.create(instance);
		}

		public unsafe MELTARAInt2Wrapper(int x, int y)
		{
			mImpl = MELTARAInt2.create(x, y);
		}

		public unsafe MELTARAInt2Wrapper()
		{
			mImpl = MELTARAInt2.create(0, 0);
		}

		private unsafe void destroyImpl()
		{
			MELTARAInt2.destroy(mImpl);
		}

		public unsafe void Set(int i, int s)
		{
			MELTARAInt2.Set(mImpl, i, s);
		}

		public unsafe void SetValue(int a, int b)
		{
			MELTARAInt2.SetValue(mImpl, a, b);
		}

		public unsafe int Get(int i)
		{
			return MELTARAInt2.Get(mImpl, i);
		}

		public unsafe int GetX()
		{
			return MELTARAInt2.GetX(mImpl);
		}

		public unsafe int GetY()
		{
			return MELTARAInt2.GetY(mImpl);
		}

		internal unsafe MELTARAInt2* getImpl()
		{
			return mImpl;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				destroyImpl();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	public class MELTARAModelTreeNodeWrapper : IDisposable
	{
		/// <summary>
		/// Every method casts these values straight to or from the native enum, so the casts rely
		/// on the native enum numbering NODE as 0 through GEOMETRY as 5.
		/// </summary>
		public enum NodeType
		{
			NODE,
			MODEL,
			LAYER,
			ASSEMBLY,
			OBJECT,
			GEOMETRY
		}

		private unsafe MELTARAModelTreeNode* mImpl;

		internal unsafe MELTARAModelTreeNodeWrapper(MELTARAModelTreeNode* impl)
		{
			mImpl = impl;
		}

		public unsafe MELTARAModelTreeNodeWrapper(NodeType type)
		{
			// This constructor allocates a native block itself and passes it with type to create.
			// If create throws, the block is freed; if allocation returns null, mImpl stays null.
			MELTARAModelTreeNode* @new = (MELTARAModelTreeNode*)NativeHeap.New(8uL);
			bool constructed = false;
			MELTARAModelTreeNode* invokeInstance;
			try
			{
				if (@new != null)
				{
					invokeInstance = MELTARAModelTreeNode.create(@new, (MELTARAModelTreeNode.NodeType)type);
				}
				else
				{
					invokeInstance = null;
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					NativeHeap.Delete(@new, 8uL);
				}
			}
			mImpl = invokeInstance;
		}

		/// <summary>
		/// Without an argument the node is a MODEL, while the static createNode() and
		/// createChildNode() default to NODE.
		/// </summary>
		public unsafe MELTARAModelTreeNodeWrapper()
		{
			mImpl = MELTARAModelTreeNode.createNode(MELTARAModelTreeNode.NodeType.MODEL);
		}

		public static unsafe MELTARAModelTreeNodeWrapper createNode(NodeType type)
		{
			return new MELTARAModelTreeNodeWrapper(MELTARAModelTreeNode.createNode((MELTARAModelTreeNode.NodeType)type));
		}

		public static unsafe MELTARAModelTreeNodeWrapper createNode()
		{
			return new MELTARAModelTreeNodeWrapper(MELTARAModelTreeNode.createNode(MELTARAModelTreeNode.NodeType.NODE));
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static unsafe bool destroyNode(MELTARAModelTreeNodeWrapper root)
		{
			return MELTARAModelTreeNode.destroyNode(root.mImpl);
		}

		public unsafe MELTARAModelTreeNodeWrapper createChildNode(NodeType type)
		{
			// As in the instance tree, the result of addChild is not checked before the child
			// wrapper is returned.
			MELTARAModelTreeNodeWrapper meltaRaModelTreeNodeWrapper = new MELTARAModelTreeNodeWrapper(MELTARAModelTreeNode.createNode((MELTARAModelTreeNode.NodeType)type));
			MELTARAModelTreeNode.addChild(mImpl, meltaRaModelTreeNodeWrapper.mImpl);
			return meltaRaModelTreeNodeWrapper;
		}

		public MELTARAModelTreeNodeWrapper createChildNode()
		{
			return createChildNode(NodeType.NODE);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool addChild(MELTARAModelTreeNodeWrapper child)
		{
			MELTARAModelTreeNode* invokeInstance = child.mImpl;
			return MELTARAModelTreeNode.addChild(mImpl, invokeInstance);
		}

		public unsafe int getChildCount()
		{
			return MELTARAModelTreeNode.getChildCount(mImpl);
		}

		public unsafe string getDatabaseId()
		{
			// The id and name are copied up to the first null character, and a null native pointer
			// gives an empty string.
			return new string(MELTARAModelTreeNode.getDatabaseId(mImpl));
		}

		public unsafe string getNodeName()
		{
			return new string(MELTARAModelTreeNode.getNodeName(mImpl));
		}

		public unsafe void setNodeType(NodeType type)
		{
			MELTARAModelTreeNode.setNodeType(mImpl, (MELTARAModelTreeNode.NodeType)type);
		}

		public unsafe NodeType getNodeType()
		{
			return (NodeType)MELTARAModelTreeNode.getNodeType(mImpl);
		}

		internal unsafe MELTARAModelTreeNode* getImpl()
		{
			return mImpl;
		}

		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				// Dispose calls destroyNode, the same call the static destroyNode makes, so a
				// wrapper passed to destroyNode is not to be disposed as well.
				MELTARAModelTreeNode.destroyNode(mImpl);
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	public class MELTARACameraWrapper : IDisposable
	{
		/// <summary>
		/// Cast by value: PR_Perspective is 0 and PR_Orthographic is 1.
		/// </summary>
		public enum Projection
		{
			PR_Perspective,
			PR_Orthographic
		}

		private unsafe MELTARACamera* mImpl;

		internal unsafe MELTARACameraWrapper(MELTARACamera* impl)
		{
			mImpl = impl;
		}

		public unsafe MELTARACameraWrapper(Projection projection)
		{
			mImpl = MELTARACamera.create((MELTARACamera.Projection)projection);
		}

		public unsafe MELTARACameraWrapper()
		{
			// Without an argument the camera is orthographic.
			mImpl = MELTARACamera.create(MELTARACamera.Projection.PR_Orthographic);
		}

		public unsafe void setCameraPosition(MELTARAFloat3Wrapper eye)
		{
			MELTARACamera.setCameraPosition(mImpl, eye.getImpl());
		}

		public unsafe MELTARAFloat3Wrapper getCameraPosition()
		{
			// A fresh native block is passed to Assign with the camera's position, and the wrapper
			// holds the pointer Assign returns. The block is freed if Assign throws, and the
			// result wraps null if allocation fails. Disposing the result is the caller's job.
			MELTARAFloat3* @new = (MELTARAFloat3*)NativeHeap.New(8uL);
			bool constructed = false;
			MELTARAFloat3* invokeInstance;
			try
			{
				if (@new != null)
				{
					invokeInstance = MELTARAFloat3.Assign(@new, MELTARACamera.getCameraPosition(mImpl));
				}
				else
				{
					invokeInstance = null;
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					NativeHeap.Delete(@new, 8uL);
				}
			}
			return new MELTARAFloat3Wrapper(invokeInstance);
		}

		public unsafe MELTARAFloat3Wrapper getTargetPosition()
		{
			// Same steps as getCameraPosition, applied to the target position.
			MELTARAFloat3* @new = (MELTARAFloat3*)NativeHeap.New(8uL);
			bool constructed = false;
			MELTARAFloat3* invokeInstance;
			try
			{
				if (@new != null)
				{
					invokeInstance = MELTARAFloat3.Assign(@new, MELTARACamera.getTargetPosition(mImpl));
				}
				else
				{
					invokeInstance = null;
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					NativeHeap.Delete(@new, 8uL);
				}
			}
			return new MELTARAFloat3Wrapper(invokeInstance);
		}

		public unsafe void setTargetPosition(MELTARAFloat3Wrapper target)
		{
			MELTARACamera.setTargetPosition(mImpl, target.getImpl());
		}

		public unsafe void setUpDirection(MELTARAFloat3Wrapper up)
		{
			MELTARACamera.setUpDirection(mImpl, up.getImpl());
		}

		public unsafe MELTARAFloat3Wrapper getUpDirection()
		{
			// Same steps as getCameraPosition, applied to the up direction.
			MELTARAFloat3* @new = (MELTARAFloat3*)NativeHeap.New(8uL);
			bool constructed = false;
			MELTARAFloat3* invokeInstance;
			try
			{
				if (@new != null)
				{
					invokeInstance = MELTARAFloat3.Assign(@new, MELTARACamera.getUpDirection(mImpl));
				}
				else
				{
					invokeInstance = null;
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					NativeHeap.Delete(@new, 8uL);
				}
			}
			return new MELTARAFloat3Wrapper(invokeInstance);
		}

		public unsafe void setAspectRatio(float aspectRatio)
		{
			MELTARACamera.setAspectRatio(mImpl, aspectRatio);
		}

		public unsafe float getAspectRatio()
		{
			return MELTARACamera.getAspectRatio(mImpl);
		}

		public unsafe void setFOV(float fov)
		{
			MELTARACamera.setFOV(mImpl, fov);
		}

		public unsafe float getFOV()
		{
			return MELTARACamera.getFOV(mImpl);
		}

		public unsafe void setProjection(Projection proj)
		{
			MELTARACamera.setProjection(mImpl, (MELTARACamera.Projection)proj);
		}

		public unsafe Projection getProjection()
		{
			return (Projection)MELTARACamera.getProjection(mImpl);
		}

		public unsafe void setOrthoHeight(float height)
		{
			MELTARACamera.setOrthoHeight(mImpl, height);
		}

		public unsafe float getOrthoHeight()
		{
			return MELTARACamera.getOrthoHeight(mImpl);
		}

		internal unsafe MELTARACamera* getImpl()
		{
			return mImpl;
		}

		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				MELTARACamera.destroy(mImpl);
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	public class MELTARAMaterialWrapper : IDisposable
	{
		/// <summary>
		/// getColor and the texture-transform methods cast these values by number, while setColor
		/// maps each one by name.
		/// </summary>
		public enum TexType
		{
			Ambient,
			Diffuse,
			Specular,
			Emissive
		}

		private unsafe MELTARAMaterial* mImpl;

		internal unsafe MELTARAMaterialWrapper(MELTARAMaterial* impl)
		{
			mImpl = impl;
		}

		public unsafe MELTARAMaterialWrapper(MELTARAMaterialWrapper other)
		{
			// The pointer create returns from other's material belongs to this wrapper and is
			// destroyed on its own Dispose.
			mImpl = MELTARAMaterial.create(other.mImpl);
		}

		public unsafe MELTARAMaterialWrapper()
		{
			mImpl = MELTARAMaterial.create();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool isSameAs(MELTARAMaterialWrapper rhs)
		{
			// Both pointers go to the native comparison, so a null rhs throws before the call.
			return MELTARAMaterial.isSameAs(mImpl, rhs.mImpl);
		}

		public unsafe string getId()
		{
			return new string(MELTARAMaterial.getId(mImpl));
		}

		public unsafe string getName()
		{
			return new string(MELTARAMaterial.getName(mImpl));
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool getBackfaceCull()
		{
			return MELTARAMaterial.getBackfaceCull(mImpl);
		}

		public unsafe void setBackfaceCull([MarshalAs(UnmanagedType.U1)] bool backfaceCull)
		{
			MELTARAMaterial.setBackfaceCull(mImpl, backfaceCull);
		}

		public unsafe float getTransparency()
		{
			return MELTARAMaterial.getTransparency(mImpl);
		}

		public unsafe void setTransparency(float transparency)
		{
			MELTARAMaterial.setTransparency(mImpl, transparency);
		}

		public unsafe float getSpecularPower()
		{
			return MELTARAMaterial.getSpecularPower(mImpl);
		}

		public unsafe void setSpecularPower(float specularPower)
		{
			MELTARAMaterial.setSpecularPower(mImpl, specularPower);
		}

		public unsafe MELTARAColorWrapper getColor(TexType type)
		{
			// Returns null when the native side gives no data for type. Otherwise the data pointer
			// is read as a colour, and its four channels are set on a wrapper built by the
			// parameterless constructor. Disposing the result destroys that wrapper's own colour,
			// not the material's data.
			MELTARAMaterial.TextureData* color = MELTARAMaterial.getColor(mImpl, (MELTARAMaterial.TexType)type);
			if (color == null)
			{
				return null;
			}
			MELTARAColorWrapper meltaRaColorWrapper = new MELTARAColorWrapper();
			meltaRaColorWrapper.SetValue(MELTARAColor.GetR((MELTARAColor*)color), MELTARAColor.GetG((MELTARAColor*)color), MELTARAColor.GetB((MELTARAColor*)color), MELTARAColor.GetA((MELTARAColor*)color));
			return meltaRaColorWrapper;
		}

		public unsafe void setColor(TexType type, MELTARAColorWrapper color)
		{
			// Starts from Diffuse, so any value outside the four names, such as (TexType)7, is
			// stored as Diffuse. Specular is matched last, inside the nested branch.
			MELTARAMaterial.TexType texType = MELTARAMaterial.TexType.Diffuse;
			if (type == TexType.Ambient)
			{
				texType = MELTARAMaterial.TexType.Ambient;
			}
			else if (type == TexType.Diffuse)
			{
				texType = MELTARAMaterial.TexType.Diffuse;
			}
			else if (type == TexType.Emissive)
			{
				texType = MELTARAMaterial.TexType.Emissive;
			}
			else
			{
				MELTARAMaterial.TexType texType2;
				if (type != TexType.Specular)
				{
					texType2 = texType;
				}
				else
				{
					MELTARAMaterial.TexType texType3 = MELTARAMaterial.TexType.Specular;
					texType2 = texType3;
				}
				texType = texType2;
			}
			MELTARAMaterial.setColor(mImpl, texType, color.getImpl());
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool getTextureTransform(TexType type, float* scaleU, float* scaleV, float* offsetU, float* offsetV, float* angleW)
		{
			// The five pointers must be writable caller storage; the bool is whatever the native
			// call reports.
			return MELTARAMaterial.getTextureTransform(mImpl, (MELTARAMaterial.TexType)type, scaleU, scaleV, offsetU, offsetV, angleW);
		}

		public unsafe void setTextureTransform(TexType type, float scaleU, float scaleV, float offsetU, float offsetV, float angleW)
		{
			MELTARAMaterial.setTextureTransform(mImpl, (MELTARAMaterial.TexType)type, scaleU, scaleV, offsetU, offsetV, angleW);
		}

		internal unsafe MELTARAMaterial* getImpl()
		{
			return mImpl;
		}

		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Only the disposing path destroys the native material; passing false does nothing.
			if (disposing)
			{
				MELTARAMaterial.destroy(mImpl);
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
