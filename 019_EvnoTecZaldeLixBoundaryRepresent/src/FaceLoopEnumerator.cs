/*
 * Exposes a native ZcBrFaceLoopTraverser as a typed IEnumerator<BoundaryLoop>, working on the
 * native handle that EnumeratorBase keeps.
 */
using EvnoTec.ZaldeLix.Runtime;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation
{
    public sealed partial class FaceLoopEnumerator : EnumeratorBase, global::System.Collections.Generic.IEnumerator<BoundaryLoop>
    {
        internal unsafe ZcBrFaceLoopTraverser * GetUnmanagedObject ()
        {
            if(null == this)
            {
                return null;
            }
            global::System.IntPtr value = this.UnmanagedObject;
            return ((ZcBrFaceLoopTraverser *) value.ToPointer());
        }


	/// <summary>
	/// Answers the non-generic IEnumerator.Current by returning the typed Current property as an
	/// object.
	/// </summary>
	protected sealed override object IEnumeratorCurrent { get { return this.Current; } }
    }
}
