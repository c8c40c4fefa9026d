using System.Windows;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.Geometry;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation
{
  /// <summary>
  /// This class represents a Node in a BREP.
  /// </summary>
  [Wrapper("ZcBrNode")]
  public class Node : MeshEntity {
    internal unsafe Node() : base(new System.IntPtr(NativeHeap.New((ulong)sizeof(ZcBrNode))), true) {
    }
    internal unsafe ZcBrNode* GetUnmanagedObject() {
      if(this == null)
        return null;
      // Same address viewed as a ZcBrNode, hiding the MeshEntity version.
      return (ZcBrNode*)this.UnmanagedObject.ToPointer();
    }
  }
}
