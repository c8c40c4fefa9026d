/*
 * Describes one IFC property, identified by a category and a property name, that can be read from
 * a drawing object and saved to XML. GetValue finds the object's element info through
 * MidaVexIfcMapCache and then searches the element's general properties, materials or property
 * sets, depending on the category. Category and CategoryId map each of the three enum values to a
 * fixed name and a negative id, and GlobalName joins the category name and the property name with
 * a dot. WriteXml and ReadXml store the same three values as attributes, so an instance made with
 * the parameterless constructor has no name or display name until ReadXml runs.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using EvnoTec.ZaldeLix.DatabaseServices;

namespace EvnoTec.ZaldeLix.MidaVex
{
  public class MidaVexIfcPropertyDef : IMidaVexObjectPropertyDef, IXmlSerializable
  {
    private MidaVexIfcPropertyDef.CategoryType m_categoryType;
    /// <summary>
    /// These are negative ids, one per category, and CategoryId chooses among them with the same
    /// switch that Category uses for names.
    /// </summary>
    private static readonly int s_generalCategoryId = -1000;
    private static readonly int s_materialCategoryId = -1001;
    private static readonly int s_propertyCategoryId = -1002;
    private static readonly string s_generalCategoryName = "Ifc_General";
    private static readonly string s_materialCategoryName = "Ifc_Materials";
    private static readonly string s_propertyCategoryName = "Ifc_Properties";
    private string m_propName;
    private string m_displayName;

    /// <summary>
    /// For example, a Material definition named "Thickness" gives "Ifc_Materials.Thickness".
    /// </summary>
    public string GlobalName => this.Category + "." + this.m_propName;

    public string DisplayName
    {
      get => this.m_displayName;
      set => this.m_displayName = value;
    }

    public int CategoryId
    {
      get
      {
        switch (this.m_categoryType)
        {
          case MidaVexIfcPropertyDef.CategoryType.General:
            return MidaVexIfcPropertyDef.s_generalCategoryId;
          case MidaVexIfcPropertyDef.CategoryType.Material:
            return MidaVexIfcPropertyDef.s_materialCategoryId;
          case MidaVexIfcPropertyDef.CategoryType.Property:
            return MidaVexIfcPropertyDef.s_propertyCategoryId;
          default:
            // This is reached only when m_categoryType holds an integer outside the enum, which
            // ReadXml can store because it casts any parsed integer without a check.
            throw new Exception();
        }
      }
    }

    public string Category
    {
      get
      {
        switch (this.m_categoryType)
        {
          case MidaVexIfcPropertyDef.CategoryType.General:
            return MidaVexIfcPropertyDef.s_generalCategoryName;
          case MidaVexIfcPropertyDef.CategoryType.Material:
            return MidaVexIfcPropertyDef.s_materialCategoryName;
          case MidaVexIfcPropertyDef.CategoryType.Property:
            return MidaVexIfcPropertyDef.s_propertyCategoryName;
          default:
            throw new Exception();
        }
      }
    }

    public UnitType UnitType => UnitType.Unitless;

    public MidaVexIfcPropertyDef()
    {
    }

    /// <summary>
    /// The display name starts equal to the property name, and the DisplayName setter can change it
    /// later.
    /// </summary>
    public MidaVexIfcPropertyDef(
      MidaVexIfcPropertyDef.CategoryType categoryType,
      string propName)
    {
      this.m_categoryType = categoryType;
      this.m_propName = propName;
      this.m_displayName = propName;
    }

    public object GetValue(object obj)
    {
      DBObject dbObject = obj as DBObject;
      // Input that is not a DBObject gives null instead of throwing, and so does an object with no
      // cached IFC element info.
      if (dbObject == null)
        return (object) null;
      MidaVexIfcElement elementInfo = MidaVexIfcMapCache.GetElementInfo(dbObject);
      if (elementInfo == null)
        return (object) null;
      switch (this.m_categoryType)
      {
        case MidaVexIfcPropertyDef.CategoryType.General:
          string str;
          if (elementInfo.GeneralProperties.TryGetValue(this.m_propName, out str))
            return (object) str;
          break;
        case MidaVexIfcPropertyDef.CategoryType.Material:
          // Materials are searched in order and the first one that has the property wins, so a
          // name shared by several materials reports only the first material's value.
          foreach (MidaVexIfcMaterial material in elementInfo.Materials)
          {
            string materialValue;
            if (material.Properties.TryGetValue(this.m_propName, out materialValue))
              return (object) materialValue;
          }
          break;
        case MidaVexIfcPropertyDef.CategoryType.Property:
          // Property sets follow the same first-match rule, and the property's Value is returned
          // rather than the property object.
          foreach (MidaVexIfcPropertySet propertySet in elementInfo.PropertySets)
          {
            MidaVexIfcProperty ifcProperty;
            if (propertySet.Properties.TryGetValue(this.m_propName, out ifcProperty))
              return (object) ifcProperty.Value;
          }
          break;
      }
      // This is also reached when nothing matches, so a null result can mean either that the
      // object has no IFC data or that the property is absent.
      return (object) null;
    }

    public XmlSchema GetSchema() => (XmlSchema) null;

    public void WriteXml(XmlWriter writer)
    {
      writer.WriteAttributeString("Name", this.m_propName);
      writer.WriteAttributeString("DisplayName", this.m_displayName);
      // The category is written as its integer value, so Property is written as "2".
      writer.WriteAttributeString("Category", ((int) this.m_categoryType).ToString());
    }

    public void ReadXml(XmlReader reader)
    {
      this.m_propName = reader.GetAttribute("Name");
      this.m_displayName = reader.GetAttribute("DisplayName");
      int result;
      // A missing or non-numeric Category attribute falls back to General.
      this.m_categoryType = int.TryParse(reader.GetAttribute("Category"), out result) ? (MidaVexIfcPropertyDef.CategoryType) result : MidaVexIfcPropertyDef.CategoryType.General;
      // The attributes must be read before the reader moves. The steps below skip any child
      // content and leave the reader past this element's end, so the caller can go on with the
      // next sibling.
      if (reader.IsEmptyElement)
      {
        reader.Skip();
      }
      else
      {
        reader.Read();
        while (reader.NodeType != XmlNodeType.EndElement)
          reader.Skip();
        reader.ReadEndElement();
      }
    }

    public enum CategoryType
    {
      General,
      Material,
      Property,
    }
  }
}
