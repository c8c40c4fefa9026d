// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.ApplicationServices): the application with its
// documents and system variables.
using System;
using System.Collections.Generic;
using EvnoTec.ZaldeLix.DatabaseServices;

namespace EvnoTec.ZaldeLix.ApplicationServices.Core
{
    public static partial class Application
    {
        private static readonly Dictionary<string, object> s_variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "VERLAN", "en-US" },
            { "CVPORT", 2 },
            { "TILEMODE", 1 },
            { "LUNITS", (short)2 },
            { "DWGPREFIX", "" },
        };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static object GetSystemVariable(string name)
        {
            object value;
            if (!s_variables.TryGetValue(name, out value))
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "no system variable " + name);
            return value;
        }

        /// <summary>Sets a system variable; an existing one keeps its type, as the host converts the value to it.</summary>
        public static void SetSystemVariable(string name, object value)
        {
            object old;
            if (s_variables.TryGetValue(name, out old) && old != null && value is IConvertible && value.GetType() != old.GetType())
                value = Convert.ChangeType(value, old.GetType(), System.Globalization.CultureInfo.InvariantCulture);
            s_variables[name] = value;
            RaiseSystemVariableChanged(name);
        }

        /// <summary>The value of a system variable; null when there is none of that name.</summary>
        public static object TryGetSystemVariable(string name)
        {
            object value;
            return s_variables.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>Raised when the host has no command running (the host stand-in raises it after each command).</summary>
        public static event EventHandler Idle;

        internal static void RaiseIdle()
        {
            var idle = Idle;
            if (idle != null)
                idle(null, EventArgs.Empty);
        }

        public static LongTransactionManager LongTransactionManager { get; } = new LongTransactionManager();
    }
}

namespace EvnoTec.ZaldeLix.ApplicationServices
{
    public partial class LongTransactionManager
    {
        /// <summary>The long transaction (reference edit) of a document: none in the stand-in.</summary>
        public ObjectId CurrentLongTransactionFor(Document document)
        {
            return ObjectId.Null;
        }
    }

    public enum DocumentLockMode
    {
        NotLocked = 0,
        AutoWrite = 1,
        NotLockedAutoWrite = 2,
        ProtectedAutoWrite = 4,
        Read = 8,
        Write = 16,
        ExclusiveWrite = 32,
    }

    public partial class DocumentLock : IDisposable
    {
        internal DocumentLock(Document document, DocumentLockMode mode)
        {
            Document = document;
            Mode = mode;
        }

        public Document Document { get; }

        public DocumentLockMode Mode { get; }

        public void Dispose()
        {
            Document.m_lockCount--;
        }
    }

    public partial class Document
    {
        internal int m_lockCount;

        internal Document(Database database, string name)
        {
            Database = database;
            Name = name;
            Editor = new EditorInput.Editor(this);
        }

        public Database Database { get; }

        public EditorInput.Editor Editor { get; }

        /// <summary>The drawing's file name, or a name such as "Drawing1.dwg" for one never saved.</summary>
        public string Name { get; internal set; }

        public bool IsNamedDrawing
        {
            get { return !string.IsNullOrEmpty(Database.Filename); }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public System.Collections.Hashtable UserData { get; } = new System.Collections.Hashtable();

        public DocumentLock LockDocument()
        {
            return LockDocument(DocumentLockMode.Write, null, null, true);
        }

        public DocumentLock LockDocument(DocumentLockMode lockMode, string globalCommandName, string localCommandName, bool promptIfFails)
        {
            m_lockCount++;
            return new DocumentLock(this, lockMode);
        }

        public bool IsLocked
        {
            get { return m_lockCount > 0; }
        }
    }

    public partial class DocumentCollection : IEnumerable<Document>
    {
        private readonly List<Document> m_documents = new List<Document>();

        public Document MdiActiveDocument { get; set; }

        public int Count
        {
            get { return m_documents.Count; }
        }

        public bool IsApplicationContext { get; private set; }

        /// <summary>Opens a document on a drawing (the host stand-in's start) and makes it the active one.</summary>
        internal Document Add(Database database, string name)
        {
            var doc = new Document(database, name);
            m_documents.Add(doc);
            MdiActiveDocument = doc;
            return doc;
        }

        /// <summary>Opens a drawing file of the stand-in's text form as the active document.</summary>
        public Document Open(string fileName)
        {
            var db = new Database(false, true);
            db.ReadDwgFile(fileName, System.IO.FileShare.ReadWrite, true, null);
            return Add(db, db.Filename);
        }

        public void ExecuteInApplicationContext(Action<object> callback, object data)
        {
            bool was = IsApplicationContext;
            IsApplicationContext = true;
            try
            {
                callback(data);
            }
            finally
            {
                IsApplicationContext = was;
            }
        }

        public IEnumerator<Document> GetEnumerator()
        {
            return m_documents.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
