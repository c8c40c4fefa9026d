/*
 * Reads one attribute from an XML file by XPath. GetAttribute loads the whole file, selects the
 * matching elements, takes the one at the zero-based index and returns that attribute's text. It
 * returns null for bad arguments, errors, no match or no such attribute.
 */
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace BriteZa.Bases
{
    internal class XmlBase
    {
        /// <summary>
        /// Gets the value of an XML attribute by XPath.
        /// </summary>
        public static string GetAttribute(string xmlFilePath, string path, string attributeName, int index = 0)
        {
            if (string.IsNullOrWhiteSpace(xmlFilePath) ||
                path == null ||
                string.IsNullOrWhiteSpace(attributeName) ||
                index < 0)
            {
                return null;
            }

            try
            {
                // An XPath that yields attributes or text instead of elements makes the selection
                // throw, which returns null.
                XDocument xDoc = XDocument.Load(xmlFilePath);
                var elements = xDoc.XPathSelectElements(path);
                if (!elements.Any() || elements.Count() < index)
                {
                    return null;
                }
                return elements.ElementAt(index)?.Attribute(attributeName)?.Value;
            }
            catch
            {
                return null;
            }
        }
    }
}
