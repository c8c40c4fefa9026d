/*
 * Walks the 2D elements of a 2D mesh through a native ZcBrMesh2dElement2dTraverser that the
 * constructor allocates and binds; each read of Current has the native side fill a new Element2d.
 */
using System;
using System.Collections.Generic;

using EvnoTec.ZaldeLix.Runtime;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation
{
    [Wrapper("ZcBrMesh2dElement2dTraverser")]
    public sealed class Mesh2dElement2dEnumerator : EnumeratorBase, global::System.Collections.Generic.IEnumerator<Element2d>
    {
        /// <summary>
        /// Sizes the native block to the traverser struct and gives the base ownership with
        /// autoDelete set to true.
        /// </summary>
        internal unsafe Mesh2dElement2dEnumerator(Mesh2d mesh, Element2d element)
          : base(new global::System.IntPtr(NativeHeap.New((ulong)sizeof(ZcBrMesh2dElement2dTraverser))), true)
        {
            // Binds the mesh and an optional starting element; a null element becomes a null
            // pointer, and the returned status goes through Interop.Check.
            Interop.Check(Module1.ZcBrMesh2dElement2dTraverser_setMesh2dAndElement2d(GetUnmanagedObject(), mesh.GetUnmanagedObject(), null == element ? null : element.GetUnmanagedObject()));
        }

        internal unsafe ZcBrMesh2dElement2dTraverser * GetUnmanagedObject ()
        {
            if(null == this)
            {
                return null;
            }
            global::System.IntPtr value = this.UnmanagedObject;
            return ((ZcBrMesh2dElement2dTraverser *) value.ToPointer());
        }


        public unsafe Element2d Current
        {
            get
            {
                Element2d retValue = new Element2d();
                Interop.Check(Module1.ZcBrMesh2dElement2dTraverser_getElement2d(GetUnmanagedObject(), retValue.GetUnmanagedObject()));
                return retValue;
            }
        }

	protected sealed override object IEnumeratorCurrent { get { return this.Current; } }
    }
}
