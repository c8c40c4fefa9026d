// Stand-in for the CAD host's managed API: EvnoTec.ZaldeLix.Runtime.DisposableWrapper, a managed object that owns a native pointer.
using System;

namespace EvnoTec.ZaldeLix.Runtime
{
    public abstract partial class DisposableWrapper : IDisposable
    {
        private IntPtr m_unmanagedObject;
        private bool m_autoDelete;

        protected DisposableWrapper()
        {
        }

        protected DisposableWrapper(IntPtr unmanagedPointer, bool autoDelete)
        {
            m_unmanagedObject = unmanagedPointer;
            m_autoDelete = autoDelete;
        }

        public IntPtr UnmanagedObject
        {
            get { return m_unmanagedObject; }
        }

        // Frees the native object; called once by Dispose when the wrapper owns it.
        protected abstract void DeleteUnmanagedObject();

        public void Dispose()
        {
            if (m_autoDelete && m_unmanagedObject != IntPtr.Zero)
                DeleteUnmanagedObject();
            m_unmanagedObject = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }
    }
}
