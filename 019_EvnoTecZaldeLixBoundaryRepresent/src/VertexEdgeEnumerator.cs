/*
 * Exposes a native ZcBrVertexEdgeTraverser as a typed IEnumerator<Edge>, working on the native
 * handle that EnumeratorBase keeps.
 */
using EvnoTec.ZaldeLix.Runtime;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation
{
    public sealed partial class VertexEdgeEnumerator : EnumeratorBase, global::System.Collections.Generic.IEnumerator<Edge>
    {
        internal unsafe ZcBrVertexEdgeTraverser * GetUnmanagedObject ()
        {
            if(null == this)
            {
                return null;
            }
            global::System.IntPtr value = this.UnmanagedObject;
            // Casts the stored IntPtr to the vertex-edge traverser struct so native calls can take
            // it directly.
            return ((ZcBrVertexEdgeTraverser *) value.ToPointer());
        }


	protected sealed override object IEnumeratorCurrent { get { return this.Current; } }
    }
}
