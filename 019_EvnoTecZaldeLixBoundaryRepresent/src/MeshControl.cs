/*
 * Wraps native mesh-control objects with an abstract base and a sealed two-dimensional subclass.
 * Both are built around an existing native pointer, plus a flag for the base wrapper. Each level
 * casts the same stored address to its own native type for interop calls.
 */
using System;
using System.Windows;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.Geometry;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation
{
  /// <summary>
  /// This class represents a ZcBrMeshControl object.
  /// </summary>
  [Wrapper("ZcBrMeshControl")]
  public abstract class MeshControl : RXObject {
    internal MeshControl(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) {
    }
    internal unsafe ZcBrMeshControl* GetUnmanagedObject() {
      if(this == null)
        return null;
      return (ZcBrMeshControl*)this.UnmanagedObject.ToPointer();
    }
    public override int GetHashCode() {
      return base.GetHashCode();
    }
  }

  /// <summary>
  /// This class represents a ZcBrMesh2dControl object.
  /// </summary>
  [Wrapper("ZcBrMesh2dControl")]
  public sealed class Mesh2dControl : MeshControl {
    internal Mesh2dControl(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) {
    }
    /// <summary>
    /// This method hides the base method of the same name, so code holding a MeshControl reference
    /// still gets the base pointer type.
    /// </summary>
    internal unsafe ZcBrMesh2dControl* GetUnmanagedObject() {
      if(this == null)
        return null;
      return (ZcBrMesh2dControl*)this.UnmanagedObject.ToPointer();
    }
  }
}
