/*
 * Wraps a native two-dimensional mesh filter in a disposable wrapper; GetUnmanagedObject
 * reinterprets the stored address as that native type for interop calls.
 */
using System.Windows;
using EvnoTec.ZaldeLix.Runtime;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation {
  /// <summary>
  /// This class represents a ZcBrMesh2dFilter object.
  /// </summary>
  [Wrapper("ZcBrMesh2dFilter")]
  public sealed class Mesh2dFilter : DisposableWrapper {
    internal unsafe ZcBrMesh2dFilter* GetUnmanagedObject() {
      if(this == null)
        return null;
      return (ZcBrMesh2dFilter*)this.UnmanagedObject.ToPointer();
    }
    protected sealed override unsafe void DeleteUnmanagedObject() {
      GetUnmanagedObject();
    }
  }
}
