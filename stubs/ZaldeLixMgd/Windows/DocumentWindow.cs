// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.Windows): the windows of open drawings and the host's main
// window, as the host's WPF pieces (part 017) see them.
using System;
using System.Collections.Generic;
using EvnoTec.ZaldeLix.ApplicationServices;

namespace EvnoTec.ZaldeLix.Windows
{
    /// <summary>A top-level host window: its handle and size in device-independent units.</summary>
    public partial class HostWindow
    {
        public IntPtr Handle { get; set; }

        public System.Windows.Size DeviceIndependentSize { get; set; } = new System.Windows.Size(1280, 1024);
    }

    /// <summary>The window of one drawing.</summary>
    public partial class DocumentWindow
    {
        private object m_document;

        public DocumentWindow(object document)
        {
            m_document = document;
        }

        /// <summary>The drawing shown (a Document); null until it is loaded.</summary>
        public object Document
        {
            get { return m_document; }
            set
            {
                bool loaded = m_document == null && value != null;
                m_document = value;
                if (loaded)
                    DocumentWindowLoaded?.Invoke(this, EventArgs.Empty);
                else
                    DocumentWindowUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool CanClose { get; set; } = true;

        public event EventHandler DocumentWindowLoaded;

        public event EventHandler DocumentWindowUpdated;

        /// <summary>Makes this the active window and its drawing the active document.</summary>
        public void Activate()
        {
            Application.DocumentWindowCollection.Activate(this);
        }
    }

    /// <summary>The drawing windows, with the active one.</summary>
    public partial class MultiDocWindowCollection : IEnumerable<DocumentWindow>
    {
        private readonly List<DocumentWindow> m_windows = new List<DocumentWindow>();

        public DocumentWindow ActiveDocumentWindow { get; private set; }

        public int Count
        {
            get { return m_windows.Count; }
        }

        public event EventHandler<DocumentWindowEventArgs> DocumentWindowAdded;

        public event EventHandler<DocumentWindowEventArgs> DocumentWindowRemoved;

        public event EventHandler<DocumentWindowEventArgs> DocumentWindowActivated;

        /// <summary>Opens a window on a document (the host does this for each drawing it opens) and activates it.</summary>
        public DocumentWindow Add(Document document)
        {
            var window = new DocumentWindow(document);
            m_windows.Add(window);
            DocumentWindowAdded?.Invoke(this, new DocumentWindowEventArgs(window));
            Activate(window);
            return window;
        }

        internal void Remove(DocumentWindow window)
        {
            if (!m_windows.Remove(window))
                return;
            DocumentWindowRemoved?.Invoke(this, new DocumentWindowEventArgs(window));
            if (ActiveDocumentWindow == window)
            {
                ActiveDocumentWindow = null;
                if (m_windows.Count > 0)
                    Activate(m_windows[m_windows.Count - 1]);
            }
        }

        internal void Activate(DocumentWindow window)
        {
            if (ActiveDocumentWindow == window)
                return;
            ActiveDocumentWindow = window;
            var doc = window.Document as Document;
            if (doc != null)
                ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument = doc;
            DocumentWindowActivated?.Invoke(this, new DocumentWindowEventArgs(window));
        }

        public IEnumerator<DocumentWindow> GetEnumerator()
        {
            return m_windows.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public partial class DocumentWindowEventArgs : EventArgs
    {
        public DocumentWindowEventArgs(DocumentWindow window)
        {
            DocumentWindow = window;
        }

        public DocumentWindow DocumentWindow { get; }
    }
}
