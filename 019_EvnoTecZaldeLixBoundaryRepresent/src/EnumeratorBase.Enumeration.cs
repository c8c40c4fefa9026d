/*
 * Drives a native traverser through IEnumerator: every MoveNext after the first steps the
 * traverser, and Reset restarts it so the next MoveNext stays on the first item.
 */
using System.Collections;
using EvnoTec.ZaldeLix.Runtime;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation
{
    public abstract partial class EnumeratorBase
    {
        // True until the first MoveNext, which then stays on the traverser's first item.
        private bool m_bBeforeFirst;

        protected abstract object IEnumeratorCurrent { get; }

        object IEnumerator.Current
        {
            get { return IEnumeratorCurrent; }
        }

        public unsafe bool MoveNext()
        {
            if (m_bBeforeFirst)
                m_bBeforeFirst = false;
            else
                Interop.Check(Module1.ZcBrTraverser_next(GetUnmanagedObject()));
            // Done is read after any step, so an empty traverser gives false even on the first
            // call.
            return !Module1.ZcBrTraverser_done_get(GetUnmanagedObject());
        }

        public unsafe void Reset()
        {
            Interop.Check(Module1.ZcBrTraverser_restart(GetUnmanagedObject()));
            m_bBeforeFirst = true;
        }
    }
}
