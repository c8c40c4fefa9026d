// Stand-in for the product's ZwXML library: a tree of elements (class, id, name, value, attributes) that deserializers fill and serializers walk.
using System.Collections.Generic;
using System.Linq;

namespace ZwXML
{
    public static class Constan
    {
        public static readonly string s_strPathSpliter = "\\";
    }

    /// <summary>Makes names and values valid for the kind of document (file or registry).</summary>
    public interface IValidatorFactory
    {
        string Validate(string text);
    }

    public interface IDeserializer
    {
        void Deserialize(Document doc);
    }

    public interface ISerializer
    {
        void Serialize(Document doc);
    }

    /// <summary>A path of element names from the root, joined by Constan.s_strPathSpliter.</summary>
    public class XMLPath
    {
        private List<string> m_parts = new List<string>();

        public XMLPath() { }

        public XMLPath(string path) { SetPath(path); }

        public void SetPath(string path)
        {
            m_parts = string.IsNullOrEmpty(path) ? new List<string>()
                : path.Split(Constan.s_strPathSpliter[0]).Where(s => s.Length > 0).ToList();
        }

        public int Count { get { return m_parts.Count; } }

        public string GetAt(int i) { return m_parts[i]; }

        public XMLPath RemoveFirst() { return From(m_parts.Skip(1)); }

        public XMLPath RemoveLast() { return From(m_parts.Take(System.Math.Max(0, m_parts.Count - 1))); }

        public XMLPath Append(string name) { return From(m_parts.Concat(new[] { name })); }

        private static XMLPath From(IEnumerable<string> parts) { return new XMLPath { m_parts = parts.ToList() }; }

        public override string ToString() { return string.Join(Constan.s_strPathSpliter, m_parts); }
    }

    public class Element
    {
        private Dictionary<string, string> m_atts = new Dictionary<string, string>();
        private Dictionary<string, Element> m_subs = new Dictionary<string, Element>();

        public string Class { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public Element Parent { get; private set; }

        public Dictionary<string, string> Attributs { get { return m_atts; } }

        /// <summary>Sub-elements by id, in the order they were added.</summary>
        public Dictionary<string, Element> SubElements { get { return m_subs; } }

        public void SetAttribut(string name, string value) { m_atts[name] = value; }

        public void AddSubElement(Element e)
        {
            e.Parent = this;
            m_subs.Add(e.Id, e);
        }

        public void RemoveAllSubElement() { m_subs.Clear(); }

        /// <summary>The names from the root down to this element.</summary>
        public XMLPath Path
        {
            get
            {
                var names = new List<string>();
                for (Element e = this; e != null; e = e.Parent)
                    names.Insert(0, e.Name);
                return new XMLPath(string.Join(Constan.s_strPathSpliter, names));
            }
        }
    }

    public class Document
    {
        private int m_lastId;

        public Document(IValidatorFactory factory) { Validator = factory; }

        public IValidatorFactory Validator { get; private set; }

        public Element Root { get; set; }

        public void Deserialize(IDeserializer deserializer) { deserializer.Deserialize(this); }

        public void Serialize(ISerializer serializer) { serializer.Serialize(this); }

        public string GenerateReasonableId() { return (++m_lastId).ToString(); }

        /// <summary>Adds an element under parent, or as the root when there is none yet (else under the root).</summary>
        public Element AddElement(string cls, string id, string name, Dictionary<string, string> attrs, Element parent, string value)
        {
            var e = new Element { Class = cls, Id = id ?? GenerateReasonableId(), Name = Valid(name), Value = value };
            if (attrs != null)
                foreach (var kv in attrs) e.SetAttribut(kv.Key, kv.Value);
            if (parent != null) parent.AddSubElement(e);
            else if (Root == null) Root = e;
            else Root.AddSubElement(e);
            return e;
        }

        private string Valid(string s) { return Validator == null || s == null ? s : Validator.Validate(s); }
    }
}
