using System.Collections.Generic;
using System.Windows;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.Geometry;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation {
  /// <summary>
  /// This class represents an enumerable collection of all Edge objects that are used by a BoundaryLoop.
  /// </summary>
  public sealed class LoopEdgeCollection : System.Collections.Generic.IEnumerable<Edge> {
    /// <summary>
    /// Only the start edge and owning loop are kept. The enumerator takes the loop first,
    /// regardless of field order.
    /// </summary>
    private Edge m_edge;
    private BoundaryLoop m_loop;

    /// <summary>
    /// Returns an enumerator that can iterate through the collection.
    /// </summary>
    /// <returns>A System.Collections.IEnumerator.</returns>
    public LoopEdgeEnumerator GetEnumerator() {
      // A new enumerator is built per call, so each foreach has its own.
      return new LoopEdgeEnumerator(m_loop, m_edge);
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return this.GetEnumerator();
    }
    System.Collections.Generic.IEnumerator<Edge> System.Collections.Generic.IEnumerable<Edge>.GetEnumerator() {
      return this.GetEnumerator();
    }
    internal LoopEdgeCollection(BoundaryLoop loop, Edge edge) {
      m_edge = edge;
      m_loop = loop;
    }
  }
}
