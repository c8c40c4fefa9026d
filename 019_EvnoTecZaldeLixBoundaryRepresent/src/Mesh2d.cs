using System.Windows;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.Geometry;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation
{
  /// <summary>
  /// This class represents a Mesh2d in a ZcBrMesh object.
  /// </summary>
  [Wrapper("ZcBrMesh2d")]
  public sealed class Mesh2d : Mesh {
    internal Mesh2d(System.IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) {
    }
    internal unsafe ZcBrMesh2d* GetUnmanagedObject() {
      if(this == null)
        return null;
      // Same address viewed as a ZcBrMesh2d, hiding the MeshEntity version.
      return (ZcBrMesh2d*)this.UnmanagedObject.ToPointer();
    }
    #region Collections
    /// <summary>
    /// Starting at startFrom iterate through all elements on this Mesh2d.
    /// </summary>
    /// <param name="startFrom">null means start from the beginning, non-null means start from the startFrom</param>
    /// <returns>An enumerable collection that can be used with the foreach construct.</returns>
    public Mesh2dElement2dCollection GetElement2dsStartingFrom(Element2d startFrom) {
      // Builds a new collection holding this mesh and startFrom. Creating it makes no native call.
      return new Mesh2dElement2dCollection(this, startFrom);
    }
    #endregion
    #region Properties
    /// <summary>
    /// An enumerable collection of all elements on this Mesh2d that can be used with the foreach construct.
    /// </summary>
    public Mesh2dElement2dCollection Element2ds {
      get {
        // Same as GetElement2dsStartingFrom(null), with a new collection on each read.
        return new Mesh2dElement2dCollection(this, null);
      }
    }
    #endregion
  }
}
