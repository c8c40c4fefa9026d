using System.Collections.Generic;
using System.Windows;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.Geometry;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation {
  /// <summary>
  /// This class represents an enumerable collection of all BoundaryLoop objects that use a Vertex.
  /// </summary>
  public sealed class VertexLoopCollection : System.Collections.Generic.IEnumerable<BoundaryLoop> {
    /// <summary>
    /// Only the start loop and owning vertex are kept. The constructor takes the vertex first, the
    /// same order VertexLoopEnumerator expects.
    /// </summary>
    private BoundaryLoop m_loop;
    private Vertex m_vertex;
    /// <summary>
    /// Returns an enumerator that can iterate through the collection.
    /// </summary>
    /// <returns>A System.Collections.IEnumerator.</returns>
    public VertexLoopEnumerator GetEnumerator() {
      // Each call builds a new enumerator, so every foreach over one collection gets its own
      // enumerator object.
      return new VertexLoopEnumerator(m_vertex, m_loop);
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return this.GetEnumerator();
    }
    System.Collections.Generic.IEnumerator<BoundaryLoop> System.Collections.Generic.IEnumerable<BoundaryLoop>.GetEnumerator() {
      return this.GetEnumerator();
    }
    internal VertexLoopCollection(Vertex vertex, BoundaryLoop loop) {
      m_vertex = vertex;
      m_loop = loop;
    }
  }

  /// <summary>
  /// This class represents an enumerable collection of all Edge objects that are used by a Vertex.
  /// </summary>
  public sealed class VertexEdgeCollection : System.Collections.Generic.IEnumerable<Edge> {
    /// <summary>
    /// Only the owning vertex and start edge are kept, and both go to VertexEdgeEnumerator with the
    /// vertex first.
    /// </summary>
    private Edge m_edge;
    private Vertex m_vertex;

    /// <summary>
    /// Returns an enumerator that can iterate through the collection.
    /// </summary>
    /// <returns>A System.Collections.IEnumerator.</returns>
    public VertexEdgeEnumerator GetEnumerator() {
      return new VertexEdgeEnumerator(m_vertex, m_edge);
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return this.GetEnumerator();
    }
    System.Collections.Generic.IEnumerator<Edge> System.Collections.Generic.IEnumerable<Edge>.GetEnumerator() {
      return this.GetEnumerator();
    }
    internal VertexEdgeCollection(Vertex vertex, Edge edge) {
      m_vertex = vertex;
      m_edge = edge;
    }
  }

}
