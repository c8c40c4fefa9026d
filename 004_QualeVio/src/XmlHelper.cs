using System.Xml;

namespace QualeVio
{
    /// <summary>
    /// One XML file: loaded on construction, looked up by XPath, saved back to the same path.
    /// </summary>
    public class XmlHelper
    {
        string _Path;
        XmlDocument _Doc = new XmlDocument();

        public XmlHelper(string _XmlPath)
        {
            _Path = _XmlPath;
            _Doc.Load(_XmlPath);
        }

        /// <summary>
        /// The document's first child, which may be the XML declaration or a comment before the
        /// root element.
        /// </summary>
        public XmlNode GetXmlRootNode()
        {
            return _Doc.FirstChild;
        }

        public void SaveDocument()
        {
            _Doc.Save(_Path);
        }

        public XmlNode GetXmlNodeByXpath(string _XPath)
        {
            return _Doc.SelectSingleNode(_XPath);
        }

        /// <summary>
        /// Only elements describe settings; text, comments and the like are skipped.
        /// </summary>
        public static bool CheckNodeIsInValid(XmlNode _Xn)
        {
            return _Xn.NodeType != XmlNodeType.Element;
        }

        /// <summary>
        /// The attribute's value, or "" when the node has no such attribute.
        /// </summary>
        public static string GetAttributeValue(XmlNode _Xn, string _Attri = "value")
        {
            XmlAttribute a = _Xn.Attributes == null ? null : _Xn.Attributes[_Attri];
            return a == null ? "" : a.Value;
        }

        /// <summary>
        /// The absolute XPath of an element, with its position among siblings of the same name,
        /// so that the node at the same place in another document of the same shape is found.
        /// </summary>
        public static string GetXmlNodePath(XmlNode _Xn)
        {
            string path = "";
            for (XmlNode n = _Xn; n != null && n.NodeType == XmlNodeType.Element; n = n.ParentNode)
            {
                int index = 1;
                for (XmlNode s = n.PreviousSibling; s != null; s = s.PreviousSibling)
                {
                    if (s.NodeType == XmlNodeType.Element && s.Name == n.Name)
                    {
                        index++;
                    }
                }
                path = "/" + n.Name + "[" + index + "]" + path;
            }
            return path;
        }
    }
}
