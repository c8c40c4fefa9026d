/*
 * Exposes a native ZcBrBrepFaceTraverser as a typed IEnumerator<Face>, working on the native
 * handle that EnumeratorBase keeps.
 */
using EvnoTec.ZaldeLix.Runtime;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation
{
    public sealed partial class BrepFaceEnumerator : EnumeratorBase, global::System.Collections.Generic.IEnumerator<Face>
    {
        internal unsafe ZcBrBrepFaceTraverser * GetUnmanagedObject ()
        {
            if(null == this)
            {
                return null;
            }
            global::System.IntPtr value = this.UnmanagedObject;
            return ((ZcBrBrepFaceTraverser *) value.ToPointer());
        }


	/// <summary>
	/// Answers the non-generic IEnumerator.Current by returning the typed Current property as an
	/// object.
	/// </summary>
	protected sealed override object IEnumeratorCurrent { get { return this.Current; } }
    }
}
