using System.Collections.Generic;
using EvnoTec.ZaldeLix.Runtime;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation {
  /// <summary>
  /// This class represents an enumerable collection of all Shell objects that are used by a Complex.
  /// </summary>
  public sealed class ComplexShellCollection : System.Collections.Generic.IEnumerable<Shell> {
    /// <summary>
    /// Only the start shell and owning complex are kept. The enumerator takes the complex first,
    /// whatever order the fields are declared in.
    /// </summary>
    private Shell m_shell;
    private Complex m_complex;
    /// <summary>
    /// Returns an enumerator that can iterate through the collection.
    /// </summary>
    /// <returns>A System.Collections.IEnumerator.</returns>
    public ComplexShellEnumerator GetEnumerator() {
      // A new enumerator is built per call, and a null m_shell starts from the first shell.
      return new ComplexShellEnumerator(m_complex, m_shell);
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return this.GetEnumerator();
    }
    System.Collections.Generic.IEnumerator<Shell> System.Collections.Generic.IEnumerable<Shell>.GetEnumerator() {
      return this.GetEnumerator();
    }
    internal ComplexShellCollection(Complex complex, Shell shell) {
      m_shell = shell;
      m_complex = complex;
    }
  }
}
