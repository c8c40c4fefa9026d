/*
 * Describes one drawing-level property for extraction: a fixed summary or file property picked by
 * PropIndex, or a named custom property. GetValue reads the value from the per-database
 * MidaVexDwgPropsCache entry of the object's drawing. The global name is a key: a native property
 * uses its entry in m_nativePropNames, and a custom one uses "CustomProperty." plus its name.
 * WriteXml stores that key and the display name as attributes. ReadXml parses the key back into an
 * index and a name, and its handling of the prefix and table lookup undoes what GetKeyName builds.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;


using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.Internal;
using EvnoTec.ZaldeLix.Internal.DatabaseServices;

namespace EvnoTec.ZaldeLix.MidaVex
{
	public class MidaVexDrawingPropertyDef : IMidaVexObjectPropertyDef, IXmlSerializable
	{
		/////////////////////////////////////////////////////////////////////////

		public enum PropIndex
		{
			DwgTitle = 0,
			DwgHyperlinkBase = 1,
			DwgKeywords = 2,
			DwgRevisionNumber = 3,
			DwgSize = 4,
			DwgLastSavedBy = 5,
			DwgName = 6,
			DwgLocation,
			DwgModified,
			DwgCreated,
			DwgAccessed,
			DwgSubject,
			DwgComments,
			DwgTotalEditingTime,
			DwgAuthor,
			DwgCustom,

			DwgNativePropStart = DwgTitle,
			/// <summary>
			/// The end marker equals DwgCustom and works as an exclusive bound, which keeps custom
			/// out of the native range.
			/// </summary>
			DwgNativePropEnd = DwgCustom,
		};

		/// <summary>
		/// The parameterless constructor leaves this at 0 (DwgTitle) and the name null until
		/// ReadXml sets them.
		/// </summary>
		private PropIndex m_propIndex;

		/////////////////////////////////////////////////////////////////////////

		protected static readonly string[] m_nativePropNames = 
		{
			"MidaVexDwgSummaryDwgTitle",
			"MidaVexDwgSummaryDwgHyperLinkBase",
			"MidaVexDwgSummaryDwgKeywords",
			"MidaVexDwgSummaryDwgRevisionNumber",
			"MidaVexDwgSummaryDwgSize",
			"MidaVexDwgSummaryDwgLastSavedBy",
			"MidaVexDwgSummaryDwgName",
			"MidaVexDwgSummaryDwgLocation",
			"MidaVexDwgSummaryDwgModified",
			"MidaVexDwgSummaryDwgCreated",
			"MidaVexDwgSummaryDwgAccessed",
			"MidaVexDwgSummaryDwgSubject",
			"MidaVexDwgSummaryDwgComments",
			"MidaVexDwgSummaryDwgTotalEditingTime",
			"MidaVexDwgSummaryDwgAuthor"
		};

		/// <summary>
		/// Marks custom keys. A custom property "Client" gets the global name
		/// "CustomProperty.Client".
		/// </summary>
		protected static readonly string m_customPrefix = "CustomProperty.";

		/// <summary>
		/// For native properties this holds the table entry. For custom ones it holds the bare name
		/// without the prefix.
		/// </summary>
		protected string m_propName;
		protected string m_displayName;

		/////////////////////////////////////////////////////////////////////////
		// IMidaVexObjectTypeDef implementation

		public virtual string GlobalName
		{
			get { return GetKeyName(); }
		}

		public virtual string DisplayName
		{
			get { return m_displayName; }
			set { m_displayName = value; }
		}

		public virtual string Category
		{
			get { return global::MidaVex.Properties.MidaVexRes.IDS_ZALDELIX_DWG_PROPERTY_CATEGORY_NAME; }
		}

		public virtual int CategoryId
		{
			get { return 0; }
		}

		public UnitType UnitType
		{
			get { return UnitType.Unitless; }
		}

		/////////////////////////////////////////////////////////////////////////
		// Factory methods

		public static IMidaVexObjectPropertyDef NewNative(PropIndex index)
		{
			// Accepts 0 to 14. For example, DwgAuthor (14) passes, while DwgCustom (15) fails
			// because the end bound is exclusive.
			if(index < PropIndex.DwgNativePropStart || PropIndex.DwgNativePropEnd <= index)
				throw new ArgumentException("index");

			return new MidaVexDrawingPropertyDef(index);
		}

		public static IMidaVexObjectPropertyDef NewCustom(string customPropName)
		{
			// Null or empty names are rejected, since they would give a key made of the prefix
			// alone.
			if(string.IsNullOrEmpty(customPropName))
				throw new ArgumentException("customPropName");

			return new MidaVexDrawingPropertyDef(customPropName);
		}

		/////////////////////////////////////////////////////////////////////////

		public MidaVexDrawingPropertyDef()
		{
		}

		protected MidaVexDrawingPropertyDef(PropIndex index)
		{
			m_propIndex = index;
			// The enum value is used directly as the array position.
			m_propName = m_nativePropNames[(int)index];
			m_displayName = GetDwgPropDisplayName();
		}

		protected MidaVexDrawingPropertyDef(string customPropName)
		{
			m_propIndex = PropIndex.DwgCustom;
			m_propName = customPropName;
			// A custom property shows its own name, because there is no resource string for it.
			m_displayName = customPropName;
		}

		/////////////////////////////////////////////////////////////////////////
		
		private string GetKeyName()
		{
			switch(m_propIndex)
			{
			// Any dwg prop but custom. Custom has special handling
			default: return m_propName;
			// Adds the prefix so that a custom name cannot be confused with a native table entry.
			case PropIndex.DwgCustom: return m_customPrefix + m_propName;
			}
		}

		private string GetDwgPropDisplayName()
		{
			// DwgCustom has no case here and gets an empty string. Custom display names are set by
			// the constructor or by ReadXml instead.
			string displayName = "";

			switch(m_propIndex)
			{
			case PropIndex.DwgTitle:
				displayName = global::MidaVex.Properties.MidaVexRes.IDS_ZALDELIX_DWG_PROPERTY_TITLE_NAME;
				break;

			case PropIndex.DwgHyperlinkBase:
				displayName = global::MidaVex.Properties.MidaVexRes.IDS_ZALDELIX_DWG_PROPERTY_HYPERLINKBASE_NAME;
				break;

			case PropIndex.DwgKeywords:
				displayName = global::MidaVex.Properties.MidaVexRes.IDS_ZALDELIX_DWG_PROPERTY_KEYWORDS_NAME;
				break;
			
			case PropIndex.DwgRevisionNumber:
				displayName = global::MidaVex.Properties.MidaVexRes.IDS_ZALDELIX_DWG_PROPERTY_REVISIONNUMBER_NAME;
				break;
			
			case PropIndex.DwgSize:
				displayName = global::MidaVex.Properties.MidaVexRes.IDS_ZALDELIX_DWG_PROPERTY_SIZE_NAME;
				break;

			case PropIndex.DwgLastSavedBy:
				displayName = global::MidaVex.Properties.MidaVexRes.IDS_ZALDELIX_DWG_PROPERTY_LASTSAVEDBY_NAME;
				break;

			case PropIndex.DwgName:
				displayName = global::MidaVex.Properties.MidaVexRes.IDS_ZALDELIX_DWG_PROPERTY_NAME_NAME;
				break;

			case PropIndex.DwgLocation:
				displayName = global::MidaVex.Properties.MidaVexRes.IDS_ZALDELIX_DWG_PROPERTY_LOCATION_NAME;
				break;
			
			case PropIndex.DwgModified:
				displayName = global::MidaVex.Properties.MidaVexRes.IDS_ZALDELIX_DWG_PROPERTY_MODIFIED_NAME;
				break;
			
			case PropIndex.DwgCreated:
				displayName = global::MidaVex.Properties.MidaVexRes.IDS_ZALDELIX_DWG_PROPERTY_CREATED_NAME;
				break;
			
			case PropIndex.DwgAccessed:
				displayName = global::MidaVex.Properties.MidaVexRes.IDS_ZALDELIX_DWG_PROPERTY_ACCESSED_NAME;
				break;

			case PropIndex.DwgSubject:
				displayName = global::MidaVex.Properties.MidaVexRes.IDS_ZALDELIX_DWG_PROPERTY_SUBJECT_NAME;
				break;

			case PropIndex.DwgComments:
				displayName = global::MidaVex.Properties.MidaVexRes.IDS_ZALDELIX_DWG_PROPERTY_COMMENTS_NAME;
				break;

			case PropIndex.DwgTotalEditingTime:
				displayName = global::MidaVex.Properties.MidaVexRes.IDS_ZALDELIX_DWG_PROPERTY_TOTALEDITINGTIME_NAME;
				break;

			case PropIndex.DwgAuthor:
				displayName = global::MidaVex.Properties.MidaVexRes.IDS_ZALDELIX_DWG_PROPERTY_AUTHOR_NAME;
				break;
			}

			return displayName;
		}

		/////////////////////////////////////////////////////////////////////////
		// IMidaVexObjectPropertyDef implementation

		public object GetValue(object component)
		{
			// Only database objects that belong to a database have drawing properties. Anything
			// else gives null.
			DBObject dbo = component as DBObject;

			if(dbo == null || dbo.Database == null)
				return null;

			// Values come from the cache entry for the object's database, not from the object.
			// Without an entry the result is null.
			MidaVexDwgPropsCacheItem info = MidaVexDwgPropsCache.GetInfo(dbo.Database);
			
			if(info == null)
				return null;

			object result = null;
			// Size, name, location and the three times come from the file fields. The other native
			// values come from the drawing summary fields.
			switch (m_propIndex)
			{
				case PropIndex.DwgTitle:
					result = info.DwgTitle;
					break;
				case PropIndex.DwgHyperlinkBase:
					result = info.DwgHyperlinkBase;
					break;
				case PropIndex.DwgKeywords:
					result = info.DwgKeywords;
					break;
				case PropIndex.DwgRevisionNumber:
					result = info.DwgRevisionNumber;
					break;
				case PropIndex.DwgSize:
					result = info.Filesize;
					break;
				case PropIndex.DwgLastSavedBy:
					result = info.DwgLastSavedBy;
					break;
				case PropIndex.DwgName:
					result = info.Filename;
					break;
				case PropIndex.DwgLocation:
					result = info.Directory;
					break;
				case PropIndex.DwgModified:
					result = info.WriteTime;
					break;
				case PropIndex.DwgCreated:
					result = info.CreationTime;
					break;
				case PropIndex.DwgAccessed:
					result = info.AccessTime;
					break;
				case PropIndex.DwgSubject:
					result = info.DwgSubject;
					break;
				case PropIndex.DwgComments:
					result = info.DwgComments;
					break;
				case PropIndex.DwgTotalEditingTime:
					result = info.DwgTotalEditingTime;
					break;
				case PropIndex.DwgAuthor:
					result = info.DwgAuthor;
					break;
				case PropIndex.DwgCustom:
					// Custom properties are looked up by the bare name, without the prefix.
					result = MidaVexDwgPropsCache.GetInfo(dbo.Database).GetCustomProperty(m_propName);
					break;
			}
			return result;
		}

		/////////////////////////////////////////////////////////////////////////

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void WriteXml(XmlWriter writer)
		{
			// Only attributes are written, so the caller must open and close the element around
			// this call.
			writer.WriteAttributeString("GlobalName", GlobalName);
			writer.WriteAttributeString("DisplayName", DisplayName);
		}

		public void ReadXml(XmlReader reader)
		{
			// A missing attribute gives null, which leaves the index as it was and the name unset.
			m_propName = reader.GetAttribute("GlobalName");
			
			if(m_propName != null)
			{
				if(m_propName.StartsWith(m_customPrefix))
				{
					m_propIndex = PropIndex.DwgCustom;
					// For example, "CustomProperty.Client" becomes the name "Client", with the
					// same display name, and any DisplayName attribute is ignored.
					m_propName = m_propName.Substring(m_customPrefix.Length);
					m_displayName = m_propName;
				}
				else
				{
					// The position in the table becomes the index, the reverse of the
					// constructor's lookup.
					int propIx = Array.IndexOf(m_nativePropNames, m_propName);

					if(propIx < 0)
					{
						// Unknown names clear the property name and leave the index unchanged.
						m_propName = null;
						// continue to Skip() below if it's empty element
					}
					else
					{
						m_propIndex = (PropIndex)propIx;
						// A stored DisplayName is used first. The resource string applies only
						// when the attribute is absent.
						m_displayName = reader.GetAttribute("DisplayName") ?? GetDwgPropDisplayName();
					}
				}
			}
			
			// The whole element is consumed, empty or not, so the caller's reader ends up past it.
			if(reader.IsEmptyElement)
			{
				reader.Skip();
				return;
			}

			reader.Read();

			// Skip unknow subelements (don't need to parse native props)
			while(reader.NodeType != XmlNodeType.EndElement)
				reader.Skip();

			reader.ReadEndElement();
		}
	}
}
