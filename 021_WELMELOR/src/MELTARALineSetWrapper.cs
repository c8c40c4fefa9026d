/*
 * Wraps a native line set of vertices and index pairs. addVertice passes a point wrapper's pointer
 * in, addLine stores two vertex indices, and getVertice returns a point in a newly allocated
 * native block.
 */
using System;
using System.Runtime.InteropServices;

namespace WELMELOR
{
	public class MELTARALineSetWrapper : IDisposable
	{
		private unsafe MELTARALineSet* mImpl;

		internal unsafe MELTARALineSetWrapper(MELTARALineSet* impl)
		{
			mImpl = impl;
		}

		public unsafe MELTARALineSetWrapper()
		{
			mImpl = MELTARALineSet.create();
		}

		public unsafe string getGeometryId()
		{
			return new string(MELTARALineSet.getGeometryId(mImpl));
		}

		public unsafe int getVerticeCount()
		{
			return MELTARALineSet.getVerticeCount(mImpl);
		}

		public unsafe MELTARAFloat3Wrapper getVertice(int index)
		{
			// A fresh block is allocated and, if that succeeds, passed with the stored vertex to
			// Assign. If Assign throws, the block is freed; if allocation returns null, the result
			// wraps a null pointer.
			MELTARAFloat3* @new = (MELTARAFloat3*)NativeHeap.New(8uL);
			bool constructed = false;
			MELTARAFloat3* invokeInstance;
			try
			{
				if (@new != null)
				{
					invokeInstance = MELTARAFloat3.Assign(@new, MELTARALineSet.getVertice(mImpl, index));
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

		public unsafe void addVertice(MELTARAFloat3Wrapper v)
		{
			MELTARALineSet.addVertice(mImpl, v.getImpl());
		}

		public unsafe int getLineCount()
		{
			return MELTARALineSet.getLineCount(mImpl);
		}

		public unsafe void addLine(int i1, int i2)
		{
			// The indices are reinterpreted as unsigned, so -1 reaches the native call as
			// 4294967295.
			MELTARALineSet.addLine(mImpl, (uint)i1, (uint)i2);
		}

		internal unsafe MELTARALineSet* getImpl()
		{
			return mImpl;
		}

		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				MELTARALineSet.destroy(mImpl);
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
