/*
 * Describes one property of drawing objects as reported by the property inspector, pairing a
 * QuickPropertyInfo with a category id and name. The naming properties build a key from the
 * property name. They add an axis suffix for variant components and a numeric suffix for dynamic
 * properties that have a disambiguator. UnitType and IsVector classify the property from its value
 * type and its name. GetValue always returns null here but is virtual, and WriteXml and ReadXml
 * save and restore the underlying fields as attributes, from which the composed names are rebuilt.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.Internal.PropertyInspector;

namespace EvnoTec.ZaldeLix.MidaVex
{
  public class MidaVexObjectPropertyDef : IMidaVexObjectPropertyDef, IXmlSerializable
  {
    protected int m_categoryId;
    protected string m_categoryName;
    /// <summary>
    /// It starts as an empty info so that an instance made with the parameterless constructor can
    /// be filled by ReadXml.
    /// </summary>
    protected QuickPropertyInfo m_propInfo = new QuickPropertyInfo();

    internal string RawPropName
    {
      get
      {
        // A variant property uses the cookie to choose a component: 0, 1 and 2 add ".X", ".Y" and
        // ".Z". Any other cookie, or a non-variant property, gives the plain name.
        if (this.m_propInfo.Variant)
        {
          switch ((uint) this.m_propInfo.Cookie)
          {
            case 0:
              return this.m_propInfo.PropName + ".X";
            case 1:
              return this.m_propInfo.PropName + ".Y";
            case 2:
              return this.m_propInfo.PropName + ".Z";
          }
        }
        return this.m_propInfo.PropName;
      }
    }

    public virtual string GlobalName
    {
      get
      {
        // The "(n)" suffix is added only for a dynamic property with a positive disambiguator. For
        // example, PropName "Position" that is variant, has cookie 1, is dynamic and has
        // disambiguator 2 gives "Position.Y(2)".
        return !this.m_propInfo.Dynamic || this.m_propInfo.Disambiguator <= 0 ? this.RawPropName : this.RawPropName + "(" + this.m_propInfo.Disambiguator.ToString() + ")";
      }
    }

    public virtual string DisplayName
    {
      get
      {
        return !this.m_propInfo.Dynamic || this.m_propInfo.Disambiguator <= 0 ? this.m_propInfo.Name : this.m_propInfo.Name + "(" + this.m_propInfo.Disambiguator.ToString() + ")";
      }
    }

    public virtual int CategoryId => this.m_categoryId;

    public virtual string Category => this.m_categoryName;

    public bool IsVariant => this.m_propInfo.Variant;

    public uint Cookie => this.m_propInfo.Cookie;

    public int Disambiguator => this.m_propInfo.Disambiguator;

    public bool IsVector
    {
      get
      {
        string str = this.m_propInfo.PropName.ToLower();
        // The test is case-insensitive. "normal" and "delta" must match the whole name, while the
        // other words may appear anywhere, so "StartDirection" counts as a vector.
        return str.Equals("normal") || str.Equals("delta") || str.Contains("direction") || str.Contains("vector") || str.Contains("axis") || str.Contains("tangent");
      }
    }

    public UnitType UnitType
    {
      get
      {
        // Both angle value types map to Angle, and any value type not listed gives Unitless.
        switch ((MidaVexPredefinedVType) this.m_propInfo.ValueType)
        {
          case MidaVexPredefinedVType.kZPDVTDistance:
            return UnitType.Distance;
          case MidaVexPredefinedVType.kZPDVTAngle:
          case MidaVexPredefinedVType.kZPDVTAnglePLUS360:
            return UnitType.Angle;
          case MidaVexPredefinedVType.kZPDVTArea:
            return UnitType.Area;
          case MidaVexPredefinedVType.kZPDVTVolume:
            return UnitType.Volume;
          default:
            return UnitType.Unitless;
        }
      }
    }

    public QuickPropertyInfo PropInfo => this.m_propInfo;

    public MidaVexObjectPropertyDef()
    {
    }

    public MidaVexObjectPropertyDef(QuickPropertyInfo propInfo, QuickPropertyCategoryInfo categoryInfo)
    {
      // A property without an internal name takes its display name, so the naming properties have
      // something to build on. This sets PropName on the given propInfo before it is stored.
      if (string.IsNullOrEmpty(propInfo.PropName))
        propInfo.PropName = propInfo.Name;
      this.m_categoryId = categoryInfo.CategoryId;
      this.m_categoryName = categoryInfo.Name;
      this.m_propInfo = propInfo;
    }

    public virtual object GetValue(object obj) => (object) null;

    public virtual XmlSchema GetSchema() => (XmlSchema) null;

    public virtual void WriteXml(XmlWriter writer)
    {
      // The "GlobalName" attribute holds the raw PropName, not the composed GlobalName. ReadXml
      // reads it back into PropName, and the suffixes are rebuilt from the saved cookie, variant,
      // dynamic and disambiguator values.
      writer.WriteAttributeString("GlobalName", this.m_propInfo.PropName);
      writer.WriteAttributeString("DisplayName", this.m_propInfo.Name);
      writer.WriteAttributeString("Cookie", this.m_propInfo.Cookie.ToString());
      writer.WriteAttributeString("IsVariant", this.m_propInfo.Variant.ToString());
      writer.WriteAttributeString("IsDynamic", this.m_propInfo.Dynamic.ToString());
      writer.WriteAttributeString("DispId", this.m_propInfo.Dispid.ToString());
      writer.WriteAttributeString("ValueType", this.m_propInfo.ValueType.ToString());
      writer.WriteAttributeString("Disambiguator", this.m_propInfo.Disambiguator.ToString());
      writer.WriteAttributeString("CategoryId", this.m_categoryId.ToString());
      writer.WriteAttributeString("CategoryName", this.m_categoryName);
    }

    public virtual void ReadXml(XmlReader reader)
    {
      this.m_propInfo.PropName = reader.GetAttribute("GlobalName");
      this.m_propInfo.Name = reader.GetAttribute("DisplayName");
      uint result1;
      // A missing or unparsable numeric attribute becomes 0, and a missing or unparsable boolean
      // becomes false.
      this.m_propInfo.Cookie = uint.TryParse(reader.GetAttribute("Cookie"), out result1) ? result1 : 0U;
      bool result2;
      this.m_propInfo.Variant = bool.TryParse(reader.GetAttribute("IsVariant"), out result2) && result2;
      bool result3;
      this.m_propInfo.Dynamic = bool.TryParse(reader.GetAttribute("IsDynamic"), out result3) && result3;
      int result4;
      this.m_propInfo.Dispid = int.TryParse(reader.GetAttribute("DispId"), out result4) ? result4 : 0;
      int result5;
      this.m_propInfo.ValueType = int.TryParse(reader.GetAttribute("ValueType"), out result5) ? result5 : 0;
      int result6;
      this.m_propInfo.Disambiguator = int.TryParse(reader.GetAttribute("Disambiguator"), out result6) ? result6 : 0;
      int result7;
      this.m_categoryId = int.TryParse(reader.GetAttribute("CategoryId"), out result7) ? result7 : 0;
      this.m_categoryName = reader.GetAttribute("CategoryName");
      // Any child content is skipped so the reader ends past this element, ready for the next
      // sibling.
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
  }
}
