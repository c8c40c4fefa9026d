/*
 * Reads the settings of a legacy template from XML into plain properties, with the reader placed
 * on the root element. The root's children are dispatched by name: text and flags are read
 * directly, lists through ReadList, aliases through ReadAliases, and anything else is skipped with
 * its content. Each helper leaves the reader after its element, so the loop resumes on the next
 * sibling. Lists and aliases are added to, not replaced, so reading twice into one object repeats
 * entries.
 */
using System.Collections.Generic;
using System.Xml;

namespace EvnoTec.ZaldeLix.MidaVex
{
    /// <summary>
    /// The settings of a legacy .zex template, which names what it selects by display name. The file is XML;
    /// under its root element each setting is an element of the setting's name:
    /// <code>
    /// &lt;DataExtraction&gt;
    ///   &lt;OutputTableTitle&gt;Doors&lt;/OutputTableTitle&gt;
    ///   &lt;GroupMatchingRows&gt;true&lt;/GroupMatchingRows&gt;
    ///   &lt;ShowTotalRow&gt;true&lt;/ShowTotalRow&gt;
    ///   &lt;SelectedTypeCategories&gt;&lt;Item&gt;Blocks&lt;/Item&gt;&lt;/SelectedTypeCategories&gt;
    ///   &lt;SelectedTypeNames&gt;&lt;Item&gt;Door&lt;/Item&gt;&lt;/SelectedTypeNames&gt;
    ///   &lt;SelectedPropertyCategories&gt;&lt;Item&gt;Attribute&lt;/Item&gt;&lt;/SelectedPropertyCategories&gt;
    ///   &lt;SelectedPropertyNames&gt;&lt;Item&gt;WIDTH&lt;/Item&gt;&lt;/SelectedPropertyNames&gt;
    ///   &lt;PropertyAliases&gt;&lt;Alias Name="WIDTH" Value="Width"/&gt;&lt;/PropertyAliases&gt;
    ///   &lt;TotalColumns&gt;&lt;Item&gt;Count&lt;/Item&gt;&lt;/TotalColumns&gt;
    /// &lt;/DataExtraction&gt;
    /// </code>
    /// </summary>
    public class MidaVexLegacyDataExtractionSettings
    {
        public string OutputTableTitle { get; set; } = "";

        public bool GroupMatchingRows { get; set; }

        public bool ShowTotalRow { get; set; }

        public List<string> SelectedTypeCategories { get; } = new List<string>();

        public List<string> SelectedTypeNames { get; } = new List<string>();

        public List<string> SelectedPropertyCategories { get; } = new List<string>();

        public List<string> SelectedPropertyNames { get; } = new List<string>();

        public Dictionary<string, string> PropertyAliases { get; } = new Dictionary<string, string>();

        public List<string> TotalColumns { get; } = new List<string>();

        /// <summary>Reads the settings from the root element; unknown elements are skipped, a bad flag throws.</summary>
        public void ReadXml(XmlReader reader)
        {
            // An empty root leaves every setting at its default: an empty title, both flags false
            // and empty lists.
            if (reader.IsEmptyElement)
            {
                reader.Skip();
                return;
            }
            reader.Read();
            // Whitespace and comments between settings are stepped over one node at a time. The
            // EOF check ends the loop on a truncated file.
            while (reader.NodeType != XmlNodeType.EndElement && !reader.EOF)
            {
                if (reader.NodeType != XmlNodeType.Element)
                {
                    reader.Read();
                    continue;
                }
                switch (reader.Name)
                {
                    case "OutputTableTitle":
                        OutputTableTitle = reader.ReadElementContentAsString();
                        break;
                    case "GroupMatchingRows":
                        // XmlConvert.ToBoolean takes "true", "false", "1" or "0". Any other text
                        // throws FormatException and stops the read. Trim lets the value sit on
                        // its own indented line.
                        GroupMatchingRows = XmlConvert.ToBoolean(reader.ReadElementContentAsString().Trim());
                        break;
                    case "ShowTotalRow":
                        ShowTotalRow = XmlConvert.ToBoolean(reader.ReadElementContentAsString().Trim());
                        break;
                    case "SelectedTypeCategories":
                        ReadList(reader, SelectedTypeCategories);
                        break;
                    case "SelectedTypeNames":
                        ReadList(reader, SelectedTypeNames);
                        break;
                    case "SelectedPropertyCategories":
                        ReadList(reader, SelectedPropertyCategories);
                        break;
                    case "SelectedPropertyNames":
                        ReadList(reader, SelectedPropertyNames);
                        break;
                    case "TotalColumns":
                        ReadList(reader, TotalColumns);
                        break;
                    case "PropertyAliases":
                        ReadAliases(reader);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }
            // Consumes the root's end element, so the reader ends past the settings.
            reader.Read();
        }

        private static void ReadList(XmlReader reader, List<string> target)
        {
            if (reader.IsEmptyElement)
            {
                reader.Skip();
                return;
            }
            reader.Read();
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                // Only Item children count, kept in document order. Any other element is skipped
                // whole, so nested markup inside it adds nothing.
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "Item")
                    target.Add(reader.ReadElementContentAsString());
                else
                    reader.Skip();
            }
            // Consumes the list's end element, since ReadElementContentAsString and Skip have
            // already moved past each child.
            reader.ReadEndElement();
        }

        private void ReadAliases(XmlReader reader)
        {
            if (reader.IsEmptyElement)
            {
                reader.Skip();
                return;
            }
            reader.Read();
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                // Attributes are read without moving the reader, so the Skip below always runs and
                // leaves the element. An Alias without Name is ignored, and one without Value maps
                // to an empty string. A repeated Name keeps the last Value: aliases of WIDTH to
                // "Width" and then "W" leave "W".
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "Alias" && reader.GetAttribute("Name") != null)
                    PropertyAliases[reader.GetAttribute("Name")] = reader.GetAttribute("Value") ?? "";
                reader.Skip();
            }
            reader.ReadEndElement();
        }
    }
}
