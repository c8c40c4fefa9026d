/*
 * Common base for the traverser wrappers: it holds the native ZcBrTraverser handle through
 * RXObject and reports whether the underlying brep has changed.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using EvnoTec.ZaldeLix.Runtime;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation
{
    [Wrapper("ZcBrTraverser")]
    public abstract partial class EnumeratorBase : RXObject, IEnumerator
    {
        internal EnumeratorBase (IntPtr unmanagedPointer, [MarshalAs(UnmanagedType.U1)] bool autoDelete)
          : base (unmanagedPointer, autoDelete)
        {
            // New enumerators start positioned before the first item.
            m_bBeforeFirst = true;
        }

        internal unsafe ZcBrTraverser * GetUnmanagedObject ()
        {
            if(null == this)
            {
                return null;
            }
            IntPtr value = this.UnmanagedObject;
            return ((ZcBrTraverser *) value.ToPointer());
        }

        public unsafe bool BrepChanged
        {
            // The native flag comes back as a single byte and is marshalled to bool.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return Module1.ZcBrTraverser_brepChanged_get(GetUnmanagedObject());}
        }
    }
}
