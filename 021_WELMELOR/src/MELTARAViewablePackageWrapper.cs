/*
 * Abstract base that holds a native viewable-package pointer, which subclasses set through the
 * protected field. Its own destroyImpl releases nothing, so freeing the native object is left to
 * subclasses that override Dispose.
 */
using System;
using System.Runtime.InteropServices;

namespace WELMELOR
{
	public abstract class MELTARAViewablePackageWrapper : IDisposable
	{
		protected unsafe MELTARAViewablePackage* mImpl;

		internal unsafe MELTARAViewablePackageWrapper(MELTARAViewablePackage* impl)
		{
			mImpl = impl;
		}

		/// <summary>
		/// Neither public constructor sets mImpl, so it stays null until a subclass assigns it.
		/// </summary>
		public MELTARAViewablePackageWrapper(string packageFolder)
		{
		}

		public MELTARAViewablePackageWrapper()
		{
		}

		private void destroyImpl()
		{
		}

		public unsafe string getSeedFile()
		{
			return new string(MELTARAViewablePackage.getSeedFile(mImpl));
		}

		public unsafe string getUserFile()
		{
			return new string(MELTARAViewablePackage.getUserFile(mImpl));
		}

		internal unsafe MELTARAViewablePackage* getImpl()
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
}
