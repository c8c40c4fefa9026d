// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.Runtime): the host's dictionary of run-time classes.
using System.Collections;
using System.Collections.Generic;

namespace EvnoTec.ZaldeLix.Runtime
{
    public static partial class SystemObjects
    {
        public static ClassDictionary ClassDictionary { get; } = new ClassDictionary();
    }

    /// <summary>Class name to RXClass, holding every stand-in class of the DatabaseServices namespace.</summary>
    public partial class ClassDictionary : IEnumerable
    {
        private readonly Dictionary<string, RXClass> m_classes = new Dictionary<string, RXClass>();
        private bool m_loaded;

        internal void Register(RXClass cls)
        {
            lock (m_classes)
                m_classes[cls.Name] = cls;
        }

        private Dictionary<string, RXClass> Classes
        {
            get
            {
                if (!m_loaded)
                {
                    m_loaded = true;
                    // On first read, only public, non-abstract RXObject types of the
                    // DatabaseServices namespace in this assembly are handed to RXObject.GetClass,
                    // where the host's dictionary holds the run-time classes of every loaded
                    // module.
                    foreach (var type in typeof(ClassDictionary).Assembly.GetTypes())
                        if (type.IsPublic && !type.IsAbstract && type.Namespace == "EvnoTec.ZaldeLix.DatabaseServices" && typeof(RXObject).IsAssignableFrom(type))
                            RXObject.GetClass(type);
                }
                return m_classes;
            }
        }

        public int Count
        {
            get { return Classes.Count; }
        }

        public RXClass this[string name]
        {
            get { RXClass c; return Classes.TryGetValue(name, out c) ? c : null; }
        }

        public IDictionaryEnumerator GetEnumerator()
        {
            Hashtable copy;
            lock (m_classes)
                copy = new Hashtable(Classes);
            return copy.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
