using System.Collections.Generic;
using System.Windows;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.Geometry;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation {
    /// <summary>
    /// This class represents an enumerable collection of all Element2d objects that are owned by a Mesh2d.
    /// </summary>
    public sealed class Mesh2dElement2dCollection : System.Collections.Generic.IEnumerable<Element2d> {
        /// <summary>
        /// Only the owning mesh and start element are kept. Every GetEnumerator call builds a new
        /// Mesh2dElement2dEnumerator, mesh first.
        /// </summary>
        private Mesh2d m_mesh;
        private Element2d m_element;
        /// <summary>
        /// Returns an enumerator that can iterate through the collection.
        /// </summary>
        /// <returns>A System.Collections.IEnumerator.</returns>
        public Mesh2dElement2dEnumerator GetEnumerator() {
            return new Mesh2dElement2dEnumerator(m_mesh, m_element);
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return this.GetEnumerator();
        }
        System.Collections.Generic.IEnumerator<Element2d> System.Collections.Generic.IEnumerable<Element2d>.GetEnumerator() {
            return this.GetEnumerator();
        }
        /// <summary>
        /// element may be null, which starts at the mesh's first element.
        /// </summary>
        internal Mesh2dElement2dCollection(Mesh2d mesh, Element2d element) {
            m_mesh = mesh;
            m_element = element;
        }
    }

}
