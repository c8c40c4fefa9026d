/*
 * Wraps a native affine transform pointer in a disposable managed object. The static factories
 * call the matching native constructor and pass the resulting pointer to the internal constructor.
 * Instance methods pass that pointer as the first argument to the matching native call, and
 * Dispose(true) destroys it. Other wrappers reach the pointer through getImpl.
 */
using System;
using System.Runtime.InteropServices;

namespace WELMELOR
{
	public class MELTARAAffineTransformWrapper : IDisposable
	{
		private unsafe MELTARAAffineTransform* mImpl;

		/// <summary>
		/// Takes ownership of impl, because Dispose destroys whatever pointer it holds no matter
		/// where that pointer came from.
		/// </summary>
		internal unsafe MELTARAAffineTransformWrapper(MELTARAAffineTransform* impl)
		{
			mImpl = impl;
		}

		public unsafe MELTARAAffineTransformWrapper()
		{
			mImpl = MELTARAAffineTransform.create();
		}

		/// <summary>
		/// The nine s values and three t values are passed through in order as floats, while
		/// createTranslate, setValues and getValues carry the three translation values as doubles.
		/// </summary>
		public static unsafe MELTARAAffineTransformWrapper create(float s00, float s01, float s02, float s10, float s11, float s12, float s20, float s21, float s22, float t1, float t2, float t3)
		{
			return new MELTARAAffineTransformWrapper(MELTARAAffineTransform.create(s00, s01, s02, s10, s11, s12, s20, s21, s22, t1, t2, t3));
		}

		public static unsafe MELTARAAffineTransformWrapper createIdentityTransform()
		{
			return new MELTARAAffineTransformWrapper(MELTARAAffineTransform.createIdentityTransform());
		}

		public static unsafe MELTARAAffineTransformWrapper createRotation(float wAngle, float vx, float vy, float vz)
		{
			return new MELTARAAffineTransformWrapper(MELTARAAffineTransform.createRotation(wAngle, vx, vy, vz));
		}

		public static unsafe MELTARAAffineTransformWrapper createScale(float scalex, float scaley, float scalez)
		{
			return new MELTARAAffineTransformWrapper(MELTARAAffineTransform.createScale(scalex, scaley, scalez));
		}

		public static unsafe MELTARAAffineTransformWrapper createTranslate(double tx, double ty, double tz)
		{
			return new MELTARAAffineTransformWrapper(MELTARAAffineTransform.createTranslate(tx, ty, tz));
		}

		public static unsafe MELTARAAffineTransformWrapper createRotationNScale(float wAngle, float vx, float vy, float vz, float scalex, float scaley, float scalez)
		{
			return new MELTARAAffineTransformWrapper(MELTARAAffineTransform.createRotationNScale(wAngle, vx, vy, vz, scalex, scaley, scalez));
		}

		public static unsafe MELTARAAffineTransformWrapper createTransform(float wAngle, float vx, float vy, float vz, float scalex, float scaley, float scalez, double tx, double ty, double tz)
		{
			return new MELTARAAffineTransformWrapper(MELTARAAffineTransform.createTransform(wAngle, vx, vy, vz, scalex, scaley, scalez, tx, ty, tz));
		}

		/// <summary>
		/// Passes this transform as the first operand and transform as the second, then discards
		/// the pointer the native mult returns. Only what the native call does to its operands
		/// stays visible.
		/// </summary>
		public unsafe void mult(MELTARAAffineTransformWrapper transform)
		{
			MELTARAAffineTransform.mult(mImpl, transform.mImpl);
		}

		/// <summary>
		/// The pointer returned by the native mult is wrapped in a new wrapper that destroys it on
		/// Dispose. Neither argument wrapper is changed on the managed side.
		/// </summary>
		public static unsafe MELTARAAffineTransformWrapper mult(MELTARAAffineTransformWrapper transform1, MELTARAAffineTransformWrapper transform2)
		{
			MELTARAAffineTransform* instance = transform1.mImpl;
			MELTARAAffineTransform* invokeInstance = transform2.mImpl;
			return new MELTARAAffineTransformWrapper(MELTARAAffineTransform.mult(instance, invokeInstance));
		}

		/// <summary>
		/// Destroys the native object but leaves transform's mImpl in place, so that wrapper is not
		/// to be used or disposed afterwards.
		/// </summary>
		public static unsafe void destroy(MELTARAAffineTransformWrapper transform)
		{
			MELTARAAffineTransform.destroy(transform.mImpl);
		}

		public unsafe void setValues(float s00, float s01, float s02, float s10, float s11, float s12, float s20, float s21, float s22, double t1, double t2, double t3)
		{
			MELTARAAffineTransform.setValues(mImpl, s00, s01, s02, s10, s11, s12, s20, s21, s22, t1, t2, t3);
		}

		/// <summary>
		/// Each argument must point to writable caller storage, which the native call fills from
		/// mImpl.
		/// </summary>
		public unsafe void getValues(float* s00, float* s01, float* s02, float* s10, float* s11, float* s12, float* s20, float* s21, float* s22, double* t1, double* t2, double* t3)
		{
			MELTARAAffineTransform.getValues(mImpl, s00, s01, s02, s10, s11, s12, s20, s21, s22, t1, t2, t3);
		}

		internal unsafe MELTARAAffineTransform* getImpl()
		{
			return mImpl;
		}

		/// <summary>
		/// Only the disposing path releases the native transform; passing false does nothing, and
		/// the class declares no finalizer.
		/// </summary>
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				MELTARAAffineTransform.destroy(mImpl);
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
