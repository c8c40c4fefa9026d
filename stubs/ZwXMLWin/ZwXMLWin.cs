// Stand-in for the product's ZwXMLWin library: reads and writes ZwXML documents as XML files (<Element class id name value><Att name value/>...), and reads a registry key into one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Win32;
using ZwXML;
using ZwWinBase;

namespace ZwXMLWin
{
    public static class Rules
    {
        private static readonly string[][] s_refs =
        {
            new[] { "&", "&amp;" }, new[] { "<", "&lt;" }, new[] { ">", "&gt;" }, new[] { "\"", "&quot;" }, new[] { "'", "&apos;" }
        };

        public static string PunctuatonToEntityRef(string s)
        {
            if (string.IsNullOrEmpty(s)) return s;
            foreach (var r in s_refs) s = s.Replace(r[0], r[1]);
            return s;
        }

        public static string EntityRefToPunctuaton(string s)
        {
            if (string.IsNullOrEmpty(s)) return s;
            foreach (var r in s_refs.Reverse()) s = s.Replace(r[1], r[0]);
            return s;
        }
    }

    public class ValidatorFactory : IValidatorFactory
    {
        public string Validate(string text) { return text; }
    }

    public class SystemRegistryValidatorFactory : IValidatorFactory
    {
        public string Validate(string text) { return SystemRegistryElementValidator.PunctuatonToEntityRef(text); }
    }

    public static class SystemRegistryElementValidator
    {
        public static string PunctuatonToEntityRef(string s) { return Rules.PunctuatonToEntityRef(s); }
    }

    public class XMLFileDeserializer : IDeserializer, IDisposable
    {
        private Stream m_stream;

        public XMLFileDeserializer(string file) : this(File.OpenRead(file)) { }

        public XMLFileDeserializer(Stream stream) { m_stream = stream; }

        public void Deserialize(Document doc)
        {
            XElement root = XDocument.Load(m_stream).Root;
            if (root != null) Read(doc, root, null);
        }

        private static void Read(Document doc, XElement x, Element parent)
        {
            var atts = x.Elements("Att").ToDictionary(a => (string)a.Attribute("name"), a => (string)a.Attribute("value"));
            Element e = doc.AddElement((string)x.Attribute("class"), (string)x.Attribute("id"), (string)x.Attribute("name"), atts, parent, (string)x.Attribute("value"));
            foreach (XElement sub in x.Elements("Element")) Read(doc, sub, e);
        }

        public void Dispose() { m_stream?.Dispose(); m_stream = null; }
    }

    public class XMLFileSerializer : ISerializer
    {
        private readonly Stream m_stream;

        public XMLFileSerializer(Stream stream) { m_stream = stream; }

        public void Serialize(Document doc)
        {
            new XDocument(Write(doc.Root)).Save(m_stream);
        }

        private static XElement Write(Element e)
        {
            var x = new XElement("Element", new XAttribute("class", e.Class ?? ""), new XAttribute("id", e.Id ?? ""), new XAttribute("name", e.Name ?? ""));
            if (e.Value != null) x.Add(new XAttribute("value", e.Value));
            foreach (var a in e.Attributs) x.Add(new XElement("Att", new XAttribute("name", a.Key), new XAttribute("value", a.Value ?? "")));
            foreach (var s in e.SubElements.Values) x.Add(Write(s));
            return x;
        }
    }

    /// <summary>Reads a registry key, its values and sub-keys into a document: a key is an element of class s_strKey, a value one of class s_strItem with its kind and part count.</summary>
    public class SystemRegisterDeserializer : IDeserializer, IDisposable
    {
        public static readonly string s_strBinarySpliter = ",";
        public static readonly string s_strItem = "Item";
        public static readonly string s_strKey = "Key";
        public static readonly string s_strAttType = "Type";
        public static readonly string s_strAttCount = "Count";

        private RegistryKey m_key;
        private readonly List<ZwEnvironmentVarHandle> m_handles = new List<ZwEnvironmentVarHandle>();

        public SystemRegisterDeserializer(RegistryKey key) { m_key = key; }

        public void AddEnviromentVarHandle(ZwEnvironmentVarHandle handle) { m_handles.Add(handle); }

        public void Deserialize(Document doc)
        {
            string name = m_key.Name.Substring(m_key.Name.LastIndexOf('\\') + 1);
            Read(doc, m_key, name, null);
        }

        private void Read(Document doc, RegistryKey key, string name, Element parent)
        {
            Element e = doc.AddElement(s_strKey, doc.GenerateReasonableId(), name, null, parent, null);
            foreach (string valueName in key.GetValueNames())
            {
                RegistryValueKind kind = key.GetValueKind(valueName);
                object v = key.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                string[] parts;
                if (v is string[] ms) parts = ms;
                else if (v is byte[] bs) parts = bs.Select(b => b.ToString()).ToArray();
                else parts = new[] { Convert.ToString(v) };
                string text = string.Join(s_strBinarySpliter, parts);
                foreach (var h in m_handles) text = h.Replace(text);
                var atts = new Dictionary<string, string> { { s_strAttType, kind.ToString() }, { s_strAttCount, parts.Length.ToString() } };
                doc.AddElement(s_strItem, doc.GenerateReasonableId(), valueName, atts, e, text);
            }
            foreach (string sub in key.GetSubKeyNames())
                using (RegistryKey k = key.OpenSubKey(sub))
                    if (k != null) Read(doc, k, sub, e);
        }

        public void Dispose() { m_key?.Close(); m_key = null; }
    }
}
