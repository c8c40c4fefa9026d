using System.Collections.Generic;
using System.Windows;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.Geometry;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation
{
  /// <summary>
  /// This class represents an enumerable collection of all Face objects that are used by a Shell.
  /// </summary>
  public sealed class ShellFaceCollection : System.Collections.Generic.IEnumerable<Face> {
    /// <summary>
    /// Only the owning shell and start face are kept. Each GetEnumerator call builds a new
    /// ShellFaceEnumerator, shell first.
    /// </summary>
    private Shell m_shell;
    private Face m_face;
    /// <summary>
    /// Returns an enumerator that can iterate through the collection.
    /// </summary>
    /// <returns>A System.Collections.IEnumerator.</returns>
    public ShellFaceEnumerator GetEnumerator() {
      return new ShellFaceEnumerator(m_shell, m_face);
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return this.GetEnumerator();
    }
    System.Collections.Generic.IEnumerator<Face> System.Collections.Generic.IEnumerable<Face>.GetEnumerator() {
      return this.GetEnumerator();
    }
    /// <summary>
    /// face may be null, which starts the walk at the shell's first face.
    /// </summary>
    internal ShellFaceCollection(Shell shell, Face face) {
      m_shell = shell;
      m_face = face;
    }
  }
}
