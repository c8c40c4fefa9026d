/*
 * Specialises the viewable-package wrapper so its native object is created by and returned to the
 * doc-package API. The base class keeps the pointer, and the base cleanup runs after the native
 * destroy.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace WELMELOR
{
	/// <summary>
	/// The native object is created and destroyed through MELTARADocPackage, while the base class
	/// stores it as a viewable-package pointer.
	/// </summary>
	public class MELTARADocPackageWrapper : MELTARAViewablePackageWrapper
	{
		internal unsafe MELTARADocPackageWrapper(MELTARAViewablePackage* impl)
		{
			bool flag = false;
			// If the assignment throws, flag stays false and the finally runs the base cleanup
			// before the exception leaves the constructor.
			try
			{
				base.mImpl = impl;
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		public unsafe MELTARADocPackageWrapper()
		{
			bool flag = false;
			try
			{
				base.mImpl = (MELTARAViewablePackage*)MELTARADocPackage.create();
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		private unsafe void destroyImpl()
		{
			MELTARADocPackage.destroy((MELTARADocPackage*)base.mImpl);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				// The finally makes base.Dispose(true) run even if destroyImpl throws, and the
				// return then skips base.Dispose(false).
				try
				{
					destroyImpl();
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			base.Dispose(false);
		}
	}
}
