/*
 * Exposes a native ZcBrComplexShellTraverser as a typed IEnumerator<Shell>, working on the native
 * handle that EnumeratorBase keeps.
 */
using EvnoTec.ZaldeLix.Runtime;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation
{
    public sealed partial class ComplexShellEnumerator : EnumeratorBase, global::System.Collections.Generic.IEnumerator<Shell>
    {
        internal unsafe ZcBrComplexShellTraverser * GetUnmanagedObject ()
        {
            if(null == this)
            {
                return null;
            }
            global::System.IntPtr value = this.UnmanagedObject;
            // Casts the stored IntPtr to the complex-shell traverser struct so native calls can
            // take it directly.
            return ((ZcBrComplexShellTraverser *) value.ToPointer());
        }


	protected sealed override object IEnumeratorCurrent { get { return this.Current; } }
    }
}
