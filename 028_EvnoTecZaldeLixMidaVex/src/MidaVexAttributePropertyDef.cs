/*
 * Describes one block attribute as a property definition, identified by its tag and a
 * disambiguating number, and lets it round-trip through XML. The tag and number come from the
 * constructor or from ReadXml. WriteXml stores only those two values as attributes, so
 * ValueConstant is not persisted. Category, category id and unit type are the same for every
 * instance.
 */
using EvnoTec.ZaldeLix.DatabaseServices;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

using MidaVex.Properties;

namespace EvnoTec.ZaldeLix.MidaVex
{
    public class MidaVexAttributePropertyDef : IMidaVexObjectPropertyDef, IXmlSerializable
    {
        public string Tag
        {
            get { return m_tag; }
        }

        public int Disambiguator
        {
            get { return m_disambiguator; }
        }

        public string ValueConstant { get; set; }

        public string GlobalName
        {
            get
            {
                // A nonzero disambiguator is appended in parentheses, so tag "W" with 2 gives
                // "W(2)", while 0 leaves the bare tag "W".
                return (0 != m_disambiguator) ?
                    string.Format(string.Format("{0}({1})", m_tag, m_disambiguator)) :
                    m_tag;
            }
        }

        public string DisplayName
        {
            get { return GlobalName; }
        }

        public int CategoryId
        {
            get { return 2945; }
        }

        public string Category
        {
            get { return MidaVexRes.IDS_ZALDELIX_BLOCK_ATTRIBUTE; }
        }

        public UnitType UnitType
        {
            get { return UnitType.Unitless; }
        }

        public MidaVexAttributePropertyDef()
        {
        }

        public MidaVexAttributePropertyDef(string tag, int disambiguator, string valueConstant = null)
        {
            m_tag = tag;
            m_disambiguator = disambiguator;
            ValueConstant = valueConstant;
        }

        public object GetValue(object obj)
        {
            return null;
        }

        public virtual XmlSchema GetSchema()
        {
            return null;
        }

        public virtual void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("Tag", m_tag);
            writer.WriteAttributeString("Disambiguator", m_disambiguator.ToString());
        }

        public virtual void ReadXml(XmlReader reader)
        {
            m_tag = reader.GetAttribute("Tag");
            int disambiguator;
            // A missing or non-numeric Disambiguator attribute falls back to 0, which GlobalName
            // then shows as the bare tag.
            m_disambiguator = int.TryParse(reader.GetAttribute("Disambiguator"), out disambiguator) ? disambiguator : 0;

            //If this element is an empty element, we just return.
            if (reader.IsEmptyElement)
            {
                // Skip consumes the self-closing element, so the caller's reader ends up
                // positioned after it.
                reader.Skip();
                return;
            }

            //Read to the next Element, cause currently we have finished processing this element's attributes.
            reader.Read();
            //Skip all the un-desired element.
            while (XmlNodeType.EndElement != reader.NodeType)
            {
                // Child elements are skipped whole, with their content, until the closing tag of
                // this element is reached.
                reader.Skip();
            }
            //Finish this elements reading
            reader.ReadEndElement();
        }

        private string m_tag;
        private int m_disambiguator;
    }
}
