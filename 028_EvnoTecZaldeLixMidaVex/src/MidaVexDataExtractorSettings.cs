/*
 * Holds the choices for a data extraction run (drawings, picked object handles, chosen object
 * types with their properties, and extract flags) and saves them to and loads them from XML
 * through IXmlSerializable. WriteXml emits four child elements in a fixed order. ReadXml accepts
 * them in any order, skips unknown ones, and adds entries to the lists already held. Type
 * definitions are written under an element named after their runtime class. ReadTypeDescriptorList
 * turns that element name back into a class and creates an instance to read itself.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

using EvnoTec.ZaldeLix.DatabaseServices;

namespace EvnoTec.ZaldeLix.MidaVex
{
	public class MidaVexDataExtractorSettings : IXmlSerializable
	{
		/////////////////////////////////////////////////////////////////////////

		private MidaVexDrawingInfoCollection m_drawingList = new MidaVexDrawingInfoCollection();
		private List<Handle> m_selectedObjects = new List<Handle>();
		private List<IMidaVexObjectTypeDef> m_selectedTypesAndProperties = new List<IMidaVexObjectTypeDef>();
		private ExtractFlags m_extractFlags;

		/////////////////////////////////////////////////////////////////////////

		public MidaVexDrawingInfoCollection DrawingList
		{
			get { return m_drawingList; }
			set { m_drawingList = value; }
		}

		public List<Handle> SelectedObjects {
			get { return m_selectedObjects; }
			set { m_selectedObjects = value; }
		}

		public List<IMidaVexObjectTypeDef> SelectedTypesAndProperties {
			get { return m_selectedTypesAndProperties; }
			set { m_selectedTypesAndProperties = value; }
		}

		public ExtractFlags ExtractFlags {
			get { return m_extractFlags; }
			set { m_extractFlags = value; }
		}

		/////////////////////////////////////////////////////////////////////////

		public void SetSelectedTypesAndProperties(
			Dictionary<string, IMidaVexObjectTypeDef> allTypesAndProps,
			List<string> selectedTypeNames, List<string> selectedPropertyNames
		)
		{
			// If any argument is null, the call returns at once and the previous selection stays
			// unchanged.
			if(allTypesAndProps == null || selectedTypeNames == null || selectedPropertyNames ==null)
				return;

			// Replaces the selection instead of adding to it. For example, names ["A","B"] with
			// only "A" in the dictionary give a one-entry list.
			m_selectedTypesAndProperties = new List<IMidaVexObjectTypeDef>(selectedTypeNames.Count);

			foreach(string typeName in selectedTypeNames)
			{
				IMidaVexObjectTypeDef typedef;

				if(!allTypesAndProps.TryGetValue(typeName, out typedef))
					continue;

				// Every chosen type is copied with the same property name list, so each copy gets
				// whichever of those names apply to it.
				m_selectedTypesAndProperties.Add(typedef.CreateCopy(selectedPropertyNames));
			}
		}

		/////////////////////////////////////////////////////////////////////////

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("DrawingList");
			m_drawingList.WriteXml(writer);
			writer.WriteEndElement();

			writer.WriteStartElement("SelectedObjects");

			// Each handle is stored as the text of its Value number, which ReadHandleList parses
			// back with long.TryParse.
			foreach(Handle h in m_selectedObjects)
				writer.WriteElementString("Handle", h.Value.ToString());

			writer.WriteEndElement();

			writer.WriteStartElement("SelectedTypesAndProperties");

			foreach(IMidaVexObjectTypeDef typeDef in m_selectedTypesAndProperties)
			{
				if(typeDef != null)
				{
					// The element name is the class's short name without its namespace, so the
					// reader can rebuild it only if the class lives in the interface's namespace.
					writer.WriteStartElement(typeDef.GetType().Name);
					typeDef.WriteXml(writer);
					writer.WriteEndElement();
				}
			}

			writer.WriteEndElement();

			// The enum is stored as its integer value, and ReadXml casts it back.
			writer.WriteElementString("ExtractFlags", ((int)m_extractFlags).ToString());
		}

		public void ReadXml(XmlReader reader)
		{
			// Moves past the wrapper's start tag. The loop then runs until that wrapper's end tag.
			reader.Read();

			// Each branch must move the reader past the current element, or this loop never ends.
			while(reader.NodeType != XmlNodeType.EndElement)
			{
				if(reader.NodeType != XmlNodeType.Element)
				{
					reader.Read();
					continue;
				}

				switch(reader.Name)
				{
				case "DrawingList":
					m_drawingList.ReadXml(reader);
					break;

				case "SelectedObjects":
					// Parsed handles are added to the current list, not put in place of it.
					ReadHandleList(reader, "Handle", m_selectedObjects);
					break;

				case "SelectedTypesAndProperties":
					ReadTypeDescriptorList(reader, m_selectedTypesAndProperties);
					break;

				case "ExtractFlags":
					int ef;

					// Settings written before the flags existed may lack a parsable value
					if(!int.TryParse(reader.ReadElementContentAsString(), out ef))
						continue;

					m_extractFlags = (ExtractFlags)ef;
					break;
					

				default:
					// Unknown elements are skipped whole, so extra data does not stop the load.
					reader.Skip();
					continue;
				}
			}

			reader.ReadEndElement();
		}

		/////////////////////////////////////////////////////////////////////////
		// Private methods

		private void ReadHandleList(XmlReader reader, string elementName, List<Handle> target)
		{
			// An empty element such as <SelectedObjects/> has no end tag, so Read plus
			// ReadEndElement would go wrong here.
			if(reader.IsEmptyElement)
			{
				reader.Skip();
				return;
			}

			reader.Read();

			while(reader.NodeType != XmlNodeType.EndElement)
			{
				if(reader.Name == elementName)
				{
					long l;
					// A handle whose text is not a valid long is dropped without error.
					if(long.TryParse(reader.ReadElementContentAsString(), out l))
						target.Add(new Handle(l));
				}
				else
				{
					reader.Skip();
				}
			}

			reader.ReadEndElement();
		}

		private void ReadTypeDescriptorList(XmlReader reader, List<IMidaVexObjectTypeDef> target)
		{
			if(reader.IsEmptyElement)
			{
				reader.Skip();
				return;
			}

			reader.Read();

			while(reader.NodeType != XmlNodeType.EndElement)
			{
				// Class name is same as tag name
				Type typeDefType = Type.GetType(typeof(IMidaVexObjectTypeDef).Namespace + '.' + reader.Name, false, false);

				// Tags that do not name a class implementing the interface are skipped with all
				// their content.
				if(typeDefType == null || !typeof(IMidaVexObjectTypeDef).IsAssignableFrom(typeDefType))
				{
					reader.Skip();
					continue;
				}

				IMidaVexObjectTypeDef typeDef = (IMidaVexObjectTypeDef)Activator.CreateInstance(typeDefType);

				if(typeDef == null)
				{
					reader.Skip();
					continue;
				}

				// The type definition's ReadXml must consume its own element, or this loop will
				// read the same tag again.
				typeDef.ReadXml(reader);
				target.Add(typeDef);
			}

			reader.ReadEndElement();
		}
	}
}
