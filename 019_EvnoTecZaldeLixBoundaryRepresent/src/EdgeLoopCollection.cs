using System.Collections.Generic;
using System.Windows;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.Geometry;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation {
  /// <summary>
  /// This class represents an enumerable collection of all BoundaryLoop objects that are on an Edge object.
  /// </summary>
  public sealed class EdgeLoopCollection : System.Collections.Generic.IEnumerable<BoundaryLoop> {
    /// <summary>
    /// Only the owning edge and start loop are kept. Each GetEnumerator call creates a new
    /// EdgeLoopEnumerator from them, edge first.
    /// </summary>
    private Edge m_edge;
    private BoundaryLoop m_loop;
    /// <summary>
    /// Returns an enumerator that can iterate through the collection.
    /// </summary>
    /// <returns>A System.Collections.IEnumerator.</returns>
    public EdgeLoopEnumerator GetEnumerator() {
      return new EdgeLoopEnumerator(m_edge, m_loop);
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return this.GetEnumerator();
    }
    System.Collections.Generic.IEnumerator<BoundaryLoop> System.Collections.Generic.IEnumerable<BoundaryLoop>.GetEnumerator() {
      return this.GetEnumerator();
    }
    /// <summary>
    /// loop may be null, which means start from the first loop on the edge.
    /// </summary>
    internal EdgeLoopCollection(Edge edge, BoundaryLoop loop) {
      m_edge = edge;
      m_loop = loop;
    }
  }
}
