/*
 * Wraps a native intersection hit object, taking an existing native address and passing the
 * autoDelete flag through to the base wrapper.
 */
using System;
using System.Windows;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.Geometry;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation {
  /// <summary>
  /// This class represents intersection hits in the BREP APIs.
  /// </summary>
  [Wrapper("ZcBrHit")]
  public sealed class Hit : RXObject {
    internal Hit(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) {
    }
    internal unsafe ZcBrHit* GetUnmanagedObject() {
      if(this == null)
        return null;
      return (ZcBrHit*)this.UnmanagedObject.ToPointer();
    }
    /// <summary>
    /// Hashes by native address, so wrappers over the same hit hash alike; the cast keeps only the
    /// low 32 bits of the 64-bit value.
    /// </summary>
    public sealed override int GetHashCode() {
      return (int)this.UnmanagedObject.ToInt64();
    }
  }
}
