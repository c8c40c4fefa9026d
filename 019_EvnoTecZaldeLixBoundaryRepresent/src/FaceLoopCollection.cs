using System.Collections.Generic;
using System.Windows;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.Geometry;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation {
  /// <summary>
  /// This class represents an enumerable collection of all BoundaryLoop objects that are on a Face object.
  /// </summary>
  public sealed class FaceLoopCollection : System.Collections.Generic.IEnumerable<BoundaryLoop> {
    /// <summary>
    /// Only the owning face and start loop are kept. Every GetEnumerator call builds a new
    /// FaceLoopEnumerator, face first.
    /// </summary>
    private Face m_face;
    private BoundaryLoop m_loop;
    /// <summary>
    /// Returns an enumerator that can iterate through the collection.
    /// </summary>
    /// <returns>A System.Collections.IEnumerator.</returns>
    public FaceLoopEnumerator GetEnumerator() {
      return new FaceLoopEnumerator(m_face, m_loop);
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return this.GetEnumerator();
    }
    System.Collections.Generic.IEnumerator<BoundaryLoop> System.Collections.Generic.IEnumerable<BoundaryLoop>.GetEnumerator() {
      return this.GetEnumerator();
    }
    /// <summary>
    /// loop may be null, which starts at the face's first loop.
    /// </summary>
    internal FaceLoopCollection(Face Face, BoundaryLoop loop) {
      m_face = Face;
      m_loop = loop;
    }
  }
}
