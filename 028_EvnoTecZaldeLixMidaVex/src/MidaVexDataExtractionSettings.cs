/*
 * Holds one extraction profile (display flags, category, type and property selections, and name
 * aliases) and round-trips it as XML through IXmlSerializable. WriteXml emits one child element
 * per setting, with list items as repeated child elements and aliases as attribute pairs. ReadXml
 * walks those children in any order and hands each one by name to a private helper. The helpers
 * append into the collections already held rather than replacing them, so reading into a fresh
 * instance restores a profile, while reading into a populated one merges into it. Unrecognised
 * child elements are skipped whole, so extra content does not stop the read.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace EvnoTec.ZaldeLix.MidaVex
{
    /// <summary>
    /// Stores the user profile about how to extract data from drawing database.
    /// It contains different configurations (such as analysis display options), aliases, saveas...
    /// </summary>
    public class MidaVexDataExtractionSettings : IXmlSerializable
    {
        private MidaVexDisplayOptions m_displayOptions;
        private List<int> m_unselectedCategoryIds;
        private List<string> m_selectedTypeNames;
        private List<string> m_selectedPropertyNames;
        /// <summary>
        /// Keys are the original type names and values are their aliases; when read back, a later
        /// duplicate key overwrites an earlier one.
        /// </summary>
        private Dictionary<string, string> m_typeNameAlias;
        private Dictionary<string, string> m_propertyNameAlias;

        /// <summary>
        /// The display options (<see cref="T:EvnoTec.ZaldeLix.MidaVex.MidaVexDisplayOptions"/>) to be set on 
        /// <see cref="T:EvnoTec.ZaldeLix.MidaVex.MidaVexDataExtractionState"/> object created with this a profile.
        /// </summary>
        public MidaVexDisplayOptions DisplayOptions
        {
            get
            {
                return this.m_displayOptions;
            }
            set
            {
                this.m_displayOptions = value;
            }
        }

        /// <summary>
        /// A list of un-selected property category ids. When a MidaVexDataExtractionState object is created the categories contained in the list
        /// will be set to un-selected, otherwise selected by default.
        /// </summary>
        public List<int> UnSelectedCategories
        {
            get
            {
                return this.m_unselectedCategoryIds;
            }
            set
            {
                this.m_unselectedCategoryIds = value;
            }
        }

        /// <summary>
        /// A list of selected type names.
        /// </summary>
        public List<string> SelectedTypeNames
        {
            get
            {
                return this.m_selectedTypeNames;
            }
            set
            {
                this.m_selectedTypeNames = value;
            }
        }

        /// <summary>
        /// A list of selected property names.
        /// </summary>
        public List<string> SelectedPropertyNames
        {
            get
            {
                return this.m_selectedPropertyNames;
            }
            set
            {
                this.m_selectedPropertyNames = value;
            }
        }

        /// <summary>
        /// A dictionary contains type names as keys and aliases as values, this will be translated into <see cref="T:EvnoTec.ZaldeLix.MidaVex.MidaVexDataExtractionState"/>
        /// when a MidaVexDataExtractionState object is created.
        /// </summary>
        public Dictionary<string, string> TypeNameAlias
        {
            get
            {
                return this.m_typeNameAlias;
            }
            set
            {
                this.m_typeNameAlias = value;
            }
        }

        /// <summary>
        /// A dictionary contains property names as keys and aliases as values, this will be translated into <see cref="T:EvnoTec.ZaldeLix.MidaVex.MidaVexDataExtractionState"/>
        /// when a MidaVexDataExtractionState object is created.
        /// </summary>
        public Dictionary<string, string> PropertyNameAlias
        {
            get
            {
                return this.m_propertyNameAlias;
            }
            set
            {
                this.m_propertyNameAlias = value;
            }
        }

        /// <summary>
        /// constructor, creates a new instance with default options:
        /// Block, IfcBlock and NonBlock is checked, and DisplayOptions.DisplayUsedTypesOnly is checked.
        /// </summary>
        public MidaVexDataExtractionSettings()
        {
            // The default flags add up to 1 + 2 + 4 + 16 + 32 = 55, which is the number WriteXml
            // emits for an untouched profile; IncludeCurrentDrawing is set here as well as the
            // four flags named above.
            this.m_displayOptions = MidaVexDisplayOptions.Block | MidaVexDisplayOptions.IfcBlock | MidaVexDisplayOptions.NonBlock | MidaVexDisplayOptions.DisplayUsedTypesOnly | MidaVexDisplayOptions.IncludeCurrentDrawing;
            // Every collection starts empty so that WriteXml's loops have something to enumerate
            // on a new instance and the ReadXml helpers have targets to append into.
            this.m_unselectedCategoryIds = new List<int>();
            this.m_selectedTypeNames = new List<string>();
            this.m_selectedPropertyNames = new List<string>();
            this.m_typeNameAlias = new Dictionary<string, string>();
            this.m_propertyNameAlias = new Dictionary<string, string>();
        }

        public XmlSchema GetSchema()
        {
            // Returns null, as IXmlSerializable allows for implementations that supply no schema
            // of their own.
            return (XmlSchema)null;
        }

        public void WriteXml(XmlWriter writer)
        {
            // The flags are written as their integer value, for example 55 for the defaults, so
            // ReadXml can parse an int and cast it back; bits that match no named flag survive the
            // round trip.
            writer.WriteElementString("DisplayOptions", ((int)this.m_displayOptions).ToString());
            writer.WriteStartElement("UnSelectedCategories");
            foreach (int unselectedCategoryId in this.m_unselectedCategoryIds)
                writer.WriteElementString("Category", unselectedCategoryId.ToString());
            writer.WriteEndElement();
            writer.WriteStartElement("SelectedTypeNames");
            foreach (string selectedTypeName in this.m_selectedTypeNames)
            {
                // Null entries are left out, so the list read back holds only the names that were
                // present.
                if (selectedTypeName != null)
                    writer.WriteElementString("TypeName", selectedTypeName);
            }
            writer.WriteEndElement();
            writer.WriteStartElement("SelectedPropertyNames");
            foreach (string selectedPropertyName in this.m_selectedPropertyNames)
            {
                if (selectedPropertyName != null)
                    writer.WriteElementString("PropertyName", selectedPropertyName);
            }
            writer.WriteEndElement();
            writer.WriteStartElement("TypeNameAliases");
            foreach (KeyValuePair<string, string> keyValuePair in this.m_typeNameAlias)
            {
                // Each alias is an empty element that carries its data in two attributes;
                // ReadStringDictionary reads the attributes and then steps over the element with a
                // single Read.
                writer.WriteStartElement("TypeNameAlias");
                writer.WriteAttributeString("TypeName", keyValuePair.Key);
                writer.WriteAttributeString("Alias", keyValuePair.Value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteStartElement("PropertyNameAliases");
            foreach (KeyValuePair<string, string> keyValuePair in this.m_propertyNameAlias)
            {
                writer.WriteStartElement("PropertyNameAlias");
                writer.WriteAttributeString("PropertyName", keyValuePair.Key);
                writer.WriteAttributeString("Alias", keyValuePair.Value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader)
        {
            // The reader starts on the wrapping element, and this Read moves onto its first child.
            // The loop handles children until the wrapper's end tag, which ReadEndElement consumes
            // so the reader is left after the profile.
            reader.Read();
            while (!reader.NodeType.Equals((object)XmlNodeType.EndElement))
            {
                // Whitespace, comments and text between the child elements are stepped over one
                // node at a time.
                if (!reader.NodeType.Equals((object)XmlNodeType.Element))
                {
                    reader.Read();
                }
                else
                {
                    string name = reader.Name;
                    switch (name)
                    {
                        case "DisplayOptions":
                            int result;
                            // A value that does not parse as an integer leaves the current flags
                            // in place, so a fresh instance keeps its default of 55.
                            if (int.TryParse(reader.ReadElementContentAsString(), out result))
                                this.m_displayOptions = (MidaVexDisplayOptions)result;
                            // Each case has already moved the reader past its element, so it
                            // continues the loop instead of falling through to the Skip below.
                            continue;
                        case "UnSelectedCategories":
                            this.ReadIntList(reader, "Category", this.m_unselectedCategoryIds);
                            continue;
                        case "SelectedTypeNames":
                            this.ReadStringList(reader, "TypeName", this.m_selectedTypeNames);
                            continue;
                        case "SelectedPropertyNames":
                            this.ReadStringList(reader, "PropertyName", this.m_selectedPropertyNames);
                            continue;
                        case "TypeNameAliases":
                            this.ReadStringDictionary(reader, "TypeNameAlias", "TypeName", "Alias", this.m_typeNameAlias);
                            continue;
                        case "PropertyNameAliases":
                            this.ReadStringDictionary(reader, "PropertyNameAlias", "PropertyName", "Alias", this.m_propertyNameAlias);
                            continue;
                    }
                    // Runs only for element names that match no case, and skips the whole subtree
                    // of such an element.
                    reader.Skip();
                }
            }
            reader.ReadEndElement();
        }

        /// <summary>
        /// Called with the reader on a list element. A self-closing element has no end tag, so it
        /// is skipped in one step. Otherwise the reader moves inside, each matching child whose
        /// text parses is appended, and the end tag is consumed. For example, the children 3 and x
        /// add only 3; text that does not parse is dropped without error.
        /// </summary>
        private void ReadIntList(XmlReader reader, string elementName, List<int> target)
        {
            if (reader.IsEmptyElement)
            {
                reader.Skip();
            }
            else
            {
                reader.Read();
                while (!reader.NodeType.Equals((object)XmlNodeType.EndElement))
                {
                    if (reader.Name == elementName)
                    {
                        int result;
                        if (int.TryParse(reader.ReadElementContentAsString(), out result))
                            target.Add(result);
                    }
                    else
                        reader.Skip();
                }
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Works like ReadIntList but keeps every matching child's text unparsed; a self-closing
        /// TypeName child adds an empty string.
        /// </summary>
        private void ReadStringList(XmlReader reader, string elementName, List<string> target)
        {
            if (reader.IsEmptyElement)
            {
                reader.Skip();
            }
            else
            {
                reader.Read();
                while (!reader.NodeType.Equals((object)XmlNodeType.EndElement))
                {
                    if (reader.Name == elementName)
                        target.Add(reader.ReadElementContentAsString());
                    else
                        reader.Skip();
                }
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Pairs whose key or value attribute is missing or empty are dropped. Indexer assignment
        /// lets a repeated key overwrite the earlier value instead of throwing, as Add would. The
        /// single Read after taking the attributes moves past the self-closing elements that
        /// WriteXml produces.
        /// </summary>
        private void ReadStringDictionary(XmlReader reader, string elementName, string keyAttrName, string valueAttrName, Dictionary<string, string> target)
        {
            if (reader.IsEmptyElement)
            {
                reader.Skip();
            }
            else
            {
                reader.Read();
                while (!reader.NodeType.Equals((object)XmlNodeType.EndElement))
                {
                    if (reader.Name == elementName)
                    {
                        string attribute1 = reader.GetAttribute(keyAttrName);
                        string attribute2 = reader.GetAttribute(valueAttrName);
                        if (!string.IsNullOrEmpty(attribute1) && !string.IsNullOrEmpty(attribute2))
                            target[attribute1] = attribute2;
                        reader.Read();
                    }
                    else
                        reader.Skip();
                }
                reader.ReadEndElement();
            }
        }
    }
}
