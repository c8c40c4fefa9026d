/*
 * Walks the nodes of a 2D element through a native ZcBrElement2dNodeTraverser that the constructor
 * allocates and binds; each read of Current asks the native side to fill a new Node.
 */
using EvnoTec.ZaldeLix.Runtime;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation
{
    [Wrapper("ZcBrElement2dNodeTraverser")]
    public sealed class Element2dNodeEnumerator : EnumeratorBase, global::System.Collections.Generic.IEnumerator<Node>
    {
        /// <summary>
        /// Sizes the native block to the traverser struct and gives the base ownership with
        /// autoDelete set to true.
        /// </summary>
        internal unsafe Element2dNodeEnumerator(Element2d element, Node node)
          : base(new global::System.IntPtr(NativeHeap.New((ulong)sizeof(ZcBrElement2dNodeTraverser))), true)
        {
            // Binds the element and an optional starting node; a null node becomes a null pointer,
            // and the returned status goes through Interop.Check.
            Interop.Check(Module1.ZcBrElement2dNodeTraverser_setElement2dAndNode(GetUnmanagedObject(), element.GetUnmanagedObject(), null == node ? null : node.GetUnmanagedObject()));
        }

        internal unsafe ZcBrElement2dNodeTraverser * GetUnmanagedObject ()
        {
            if(null == this)
            {
                return null;
            }
            global::System.IntPtr value = this.UnmanagedObject;
            return ((ZcBrElement2dNodeTraverser *) value.ToPointer());
        }


        public unsafe Node Current
        {
            get
            {
                Node retValue = new Node();
                Interop.Check(Module1.ZcBrElement2dNodeTraverser_getNode(GetUnmanagedObject(), retValue.GetUnmanagedObject()));
                return retValue;
            }
        }


	protected sealed override object IEnumeratorCurrent { get { return this.Current; } }
    }
}
