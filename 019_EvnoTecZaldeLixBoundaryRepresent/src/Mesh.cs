using System;
using System.Reflection;
using System.Windows;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.Geometry;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation
{
  /// <summary>
  /// This class represents a ZcBrMeshEntity object.
  /// </summary>
  [Wrapper("ZcBrMeshEntity")]
  public abstract class MeshEntity : RXObject {
    /// <summary>
    /// Base of the mesh wrappers. Like BrepEntity it passes the pointer and autoDelete to RXObject
    /// unchanged, but it is a separate hierarchy, so mesh objects are not BrepEntity instances.
    /// </summary>
    internal MeshEntity(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) {
    }
    internal unsafe ZcBrMeshEntity* GetUnmanagedObject() {
      if(this == null)
        return null;
      return (ZcBrMeshEntity*)this.UnmanagedObject.ToPointer();
    }
    public override int GetHashCode() {
      return base.GetHashCode();
    }


    /// <summary>
    /// Indicates if the BREP has been changed.
    /// </summary>
    public unsafe bool IsBrepChanged {
      get {
        // Native code is queried on each read, and nothing is cached.
        return Module.MeshEntityBrepChanged(GetUnmanagedObject());
      }
    }
    /// <summary>
    /// Indicates if the BREP is null.
    /// </summary>
    public unsafe bool IsNull {
      get {
        // Native code is queried on each read, and nothing is cached.
        return Module.MeshEntityIsNull(GetUnmanagedObject());
      }
    }
  }

  /// <summary>
  /// This class represents a ZcBrMesh object.
  /// </summary>
  [Wrapper("ZcBrMesh")]
  public abstract class Mesh : MeshEntity {
    internal Mesh(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) {
    }
  }
}
