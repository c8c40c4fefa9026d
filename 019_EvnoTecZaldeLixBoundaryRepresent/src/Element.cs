using System;
using System.Collections.Generic;
using System.Windows;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.Geometry;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation
{
  /// <summary>
  /// This class represents a ZcBrElement object.
  /// </summary>
  [Wrapper("ZcBrElement")]
  public abstract class Element : MeshEntity {
    internal Element(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) {
    }
  }

  /// <summary>
  /// This class represents a Element2d in a BREP.
  /// </summary>
  [Wrapper("ZcBrElement2d")]
  public sealed class Element2d : Element {
    internal unsafe Element2d() : base(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrElement2d))), true) {
    }
    internal unsafe ZcBrElement2d* GetUnmanagedObject() {
      if(this == null)
        return null;
      // Same address viewed as a ZcBrElement2d, hiding the MeshEntity version.
      return (ZcBrElement2d*)this.UnmanagedObject.ToPointer();
    }
    #region Collections
    /// <summary>
    /// Starting at startFrom iterate through all of the nodes that are on this element
    /// </summary>
    /// <param name="startFrom">null means start from the beginning, non-null means start from the startFrom</param>
    /// <returns>An enumerable collection that can be used with the foreach construct.</returns>
    public Element2dNodeCollection GetNodesStartingFrom(Node startFrom) {
      // Builds a new collection holding this element and startFrom. Creating it makes no native
      // call.
      return new Element2dNodeCollection(this, startFrom);
    }

    #endregion
    #region Properties
    /// <summary>
    /// An enumerable collection of all nodes on this element that can be used with the foreach construct.
    /// </summary>
    public Element2dNodeCollection Nodes {
      get {
        return new Element2dNodeCollection(this, null);
      }
    }
    #endregion
  }

  /// <summary>
  /// Enumerable collection of the Node objects on an Element2d. It starts from a given node or,
  /// when that is null, from the first.
  /// </summary>
  public sealed class Element2dNodeCollection : System.Collections.Generic.IEnumerable<Node> {
    private Element2d m_element;
    private Node m_node;
    /// <summary>
    /// Returns an enumerator used by the foreach construct to iterate through all of the nodes for a given element
    /// </summary>
    /// <returns>The enumerator.</returns>
    public Element2dNodeEnumerator GetEnumerator() {
      // foreach binds to this concrete type, and the interface versions below return the same
      // enumerator.
      return new Element2dNodeEnumerator(m_element, m_node);
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return this.GetEnumerator();
    }
    System.Collections.Generic.IEnumerator<Node> System.Collections.Generic.IEnumerable<Node>.GetEnumerator() {
      return this.GetEnumerator();
    }
    internal Element2dNodeCollection(Element2d element, Node node) {
      m_element = element;
      m_node = node;
    }
  }
}
