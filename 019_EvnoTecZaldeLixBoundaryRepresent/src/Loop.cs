using System;
using System.Collections.Generic;
using System.Windows;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.Geometry;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation {
  /// <summary>
  /// This class represents a boundary loop in a BREP.
  /// </summary>
  [Wrapper("ZcBrLoop")]
  public sealed class BoundaryLoop : BrepEntity {
    internal unsafe ZcBrLoop* GetUnmanagedObject() {
      if(this == null)
        return null;
      // Same address as BrepEntity.GetUnmanagedObject, viewed as a ZcBrLoop. It hides the base
      // method rather than overriding it.
      return (ZcBrLoop*)this.UnmanagedObject.ToPointer();
    }
    internal BoundaryLoop(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) {
    }
    #region Collections
    /// <summary>
    /// Starting at startFrom iterate through edges in this loop.
    /// </summary>
    /// <param name="startFrom">null means start from the beginning, non-null means start from the startFrom</param>
    /// <returns>An enumerable collection that can be used with the for-each construct.</returns>
    public LoopEdgeCollection GetEdgesStartingFrom(Edge startFrom) {
      // Builds a new collection holding only this loop and startFrom. Creating it makes no native
      // call.
      return new LoopEdgeCollection(this, startFrom);
    }
    /// <summary>
    /// Starting at startFrom iterate through vertices in this loop.
    /// </summary>
    /// <param name="startFrom">null means start from the beginning, non-null means start from the startFrom</param>
    /// <returns>An enumerable collection that can be used with the for-each construct.</returns>
    public LoopVertexCollection GetVerticesStartingFrom(Vertex startFrom) {
      return new LoopVertexCollection(this, startFrom);
    }
    #endregion
    #region Properties
    /// <summary>
    /// An enumerable collection of all edges in this loop that can be used with the foreach construct.
    /// </summary>
    public LoopEdgeCollection Edges {
      get {
        // Same as GetEdgesStartingFrom(null), with a new collection on each read.
        return new LoopEdgeCollection(this, null);
      }
    }
    /// <summary>
    /// An enumerable collection of all vertices in this loop that can be used with the foreach construct.
    /// </summary>
    public LoopVertexCollection Vertices {
      get {
        // Same as GetVerticesStartingFrom(null), with a new collection on each read.
        return new LoopVertexCollection(this, null);
      }
    }
    #endregion
  }

  /// <summary>
  /// This class represents an enumerable collection of all Vertex objects that are used by a BoundaryLoop.
  /// </summary>
  public sealed class LoopVertexCollection : System.Collections.Generic.IEnumerable<Vertex> {
    /// <summary>
    /// Only the start vertex and owning loop are kept. The constructor takes the loop first,
    /// matching the LoopVertexEnumerator argument order.
    /// </summary>
    private Vertex m_vertex;
    private BoundaryLoop m_loop;
    /// <summary>
    /// Returns an enumerator that can iterate through the collection.
    /// </summary>
    /// <returns>A System.Collections.IEnumerator.</returns>
    public LoopVertexEnumerator GetEnumerator() {
      // foreach binds to this concrete return type, and the explicit interface versions below hand
      // out the same enumerator.
      return new LoopVertexEnumerator(m_loop, m_vertex);
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return this.GetEnumerator();
    }
    System.Collections.Generic.IEnumerator<Vertex> System.Collections.Generic.IEnumerable<Vertex>.GetEnumerator() {
      return this.GetEnumerator();
    }
    internal LoopVertexCollection(BoundaryLoop loop, Vertex vertex) {
      m_vertex = vertex;
      m_loop = loop;
    }
  }
}
