/*
 * Holds one extractable object type with its property definitions keyed by property GlobalName,
 * and turns an object into a dictionary of values for those properties. AddProperties fills the
 * map from the property inspector and from the drawing's native and custom properties, filtering
 * through AddProperty. GetAllPropValues reads each property, scaling and transforming geometry,
 * and leaves attribute properties to GetAllAttributePropValues, which subclasses override.
 * WriteXml and ReadXml store the names and definitions so a template can restore the map, and
 * CreateCopy gives a copy with its own map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.Geometry;
using EvnoTec.ZaldeLix.Internal.PropertyInspector;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.Windows.Data;

namespace EvnoTec.ZaldeLix.MidaVex
{
    /// <summary>
    /// The definition of one object type (an entity class) with the properties that can be extracted from
    /// its objects: the property inspector's properties and the drawing's summary properties. Subclasses
    /// define block references (per block name) and IFC elements.
    /// </summary>
    public class MidaVexObjectTypeDef : IMidaVexObjectTypeDef
    {
        /// <summary>Property GlobalName to definition.</summary>
        protected Dictionary<string, IMidaVexObjectPropertyDef> m_props = new Dictionary<string, IMidaVexObjectPropertyDef>();
        protected string m_globalName;
        protected string m_displayName;
        protected RXClass m_rxClass;

        // Inspector properties that are never extracted: the insertion origin repeats Position.
        private static readonly HashSet<string> s_ignoredProperties = new HashSet<string> { "Origin" };

        // Classes that are no extractable type of their own: abstract bases, and the attribute objects
        // that are read as properties of their block references.
        private static readonly HashSet<Type> s_excludedTypes = new HashSet<Type>
        {
            typeof(Entity), typeof(Curve), typeof(AttributeDefinition), typeof(AttributeReference),
        };

        public MidaVexObjectTypeDef()
        {
        }

        public MidaVexObjectTypeDef(RXClass rxClass, ObjectId id)
        {
            m_rxClass = rxClass;
            // The key is the bare class name. The display name comes from the inspector for the
            // sample object, falling back to the class name when that is empty.
            m_globalName = GetKeyName(rxClass);
            m_displayName = ObjectPropertyManagerProperties.GetEntityDisplayName(id);
            if (string.IsNullOrEmpty(m_displayName))
                m_displayName = rxClass.Name;
        }

        public static string GetKeyName(RXClass rxClass)
        {
            return rxClass == null ? null : rxClass.Name;
        }

        public static bool IsExcludedType(RXClass rxClass)
        {
            // A null class counts as excluded. The check uses the exact managed type, so a
            // subclass of Curve is not excluded by Curve being in the set.
            return rxClass == null || s_excludedTypes.Contains(rxClass.ManagedType);
        }

        public virtual string GlobalName
        {
            get { return m_globalName; }
        }

        public string DisplayName
        {
            get { return m_displayName; }
            set { m_displayName = value; }
        }

        public IMidaVexObjectPropertyDef[] Properties
        {
            // Returns a new array on each call, a snapshot of the map, while PropertyMap hands out
            // the live dictionary.
            get { return m_props.Values.ToArray(); }
        }

        public Dictionary<string, IMidaVexObjectPropertyDef> PropertyMap
        {
            get { return m_props; }
        }

        public bool IsInUse { get; set; }

        /// <summary>Adds the properties that the inspector shows for the object, and the drawing's properties.</summary>
        public virtual void AddProperties(ObjectId id)
        {
            try
            {
                foreach (var category in ObjectPropertyManagerProperties.GetProperties(id))
                    foreach (var info in category.Properties)
                        AddProperty(new MidaVexObjectPropertyDef(info, category));

                // The native drawing properties are the indices from DwgNativePropStart up to, but
                // not including, DwgNativePropEnd.
                for (var index = MidaVexDrawingPropertyDef.PropIndex.DwgNativePropStart; index < MidaVexDrawingPropertyDef.PropIndex.DwgNativePropEnd; index++)
                    AddProperty(MidaVexDrawingPropertyDef.NewNative(index));
                // Custom drawing properties are those of the object's database, so an object with
                // no database gets none.
                var customProperties = id.Database == null ? null : MidaVexDwgPropsCache.GetInfo(id.Database).CustomProperties;
                if (customProperties != null)
                    foreach (var name in customProperties.Keys)
                        AddProperty(MidaVexDrawingPropertyDef.NewCustom(name));
            }
            catch (System.Exception e)
            {
                // An exception ends the walk but keeps what was added before it.
                RibbonUpdataEngine.NetExceptionProcess(e);
            }
        }

        public virtual void AddProperty(IMidaVexObjectPropertyDef prop)
        {
            // The first definition of a GlobalName wins here, unlike ReadXml, which overwrites.
            if (prop == null || m_props.ContainsKey(prop.GlobalName))
                return;
            if (IsValidExtractableProperty(prop))
                m_props[prop.GlobalName] = prop;
        }

        public void RemoveProperty(IMidaVexObjectPropertyDef prop)
        {
            if (prop != null)
                m_props.Remove(prop.GlobalName);
        }

        protected virtual bool IsValidExtractableProperty(IMidaVexObjectPropertyDef prop)
        {
            if (prop == null || string.IsNullOrEmpty(prop.GlobalName))
                return false;
            var objectProp = prop as MidaVexObjectPropertyDef;
            // Only inspector properties are checked against the ignored raw names. Any other kind
            // passes when its GlobalName is not empty.
            return objectProp == null || !s_ignoredProperties.Contains(objectProp.RawPropName);
        }

        /// <summary>
        /// The values of the object's properties of this type, keyed by property GlobalName, with the type's
        /// global and display names. Lengths are scaled by unitsFactor (areas by its square, volumes by its
        /// cube) and points are moved by trans.
        /// </summary>
        public Dictionary<string, object> GetAllPropValues(DBObject obj, double unitsFactor, Matrix3d trans)
        {
            var values = new Dictionary<string, object>();
            // These two keys carry the type's names into every row beside the property values.
            values["ZcDxObjectTypeGlobalName"] = GlobalName;
            values["ZcDxObjectTypeName"] = DisplayName;
            foreach (var prop in m_props.Values)
            {
                // Attribute definitions are filled by GetAllAttributePropValues after the loop,
                // which can overwrite a key already set.
                if (prop is MidaVexAttributePropertyDef)
                    continue;
                object value;
                try
                {
                    var objectProp = prop as MidaVexObjectPropertyDef;
                    value = objectProp != null ? ReadValue(obj, objectProp, unitsFactor, trans) : prop.GetValue(obj);
                }
                catch (System.Exception e)
                {
                    // A property that fails to read is reported and left out, as is one whose
                    // value is null, so a row can lack keys.
                    RibbonUpdataEngine.NetExceptionProcess(e);
                    continue;
                }
                if (value != null)
                    values[prop.GlobalName] = value;
            }
            GetAllAttributePropValues(obj, values);
            return values;
        }

        private static object ReadValue(DBObject obj, MidaVexObjectPropertyDef prop, double unitsFactor, Matrix3d trans)
        {
            object value = ObjectPropertyManagerProperties.GetValue(obj, prop.PropInfo);
            if (value is Point3d || value is Vector3d)
            {
                // A point is moved by trans, while a vector is only turned by it and then taken as
                // a point from the origin. A direction property is cut to unit length and its
                // coordinate is not scaled: the vector (0,5,0) with Cookie 1 gives 1.
                Point3d p = value is Point3d ? ((Point3d)value).TransformBy(trans) : Point3d.Origin + ((Vector3d)value).TransformBy(trans);
                if (prop.IsVector)
                    p = Point3d.Origin + (p - Point3d.Origin).GetNormal();
                // Cookie picks the coordinate: 0 gives X, 1 gives Y and any other value gives Z.
                // The point (2,3,0) with identity trans, Cookie 1 and unitsFactor 25.4 gives 76.2.
                double coordinate = prop.Cookie == 0 ? p.X : prop.Cookie == 1 ? p.Y : p.Z;
                return prop.IsVector ? coordinate : coordinate * unitsFactor;
            }
            if (value is double)
            {
                double d = (double)value;
                // Distances scale by the factor, areas by its square and volumes by its cube: area
                // 2 with factor 10 gives 200. Other doubles and other value types pass unchanged.
                switch (prop.UnitType)
                {
                    case UnitType.Distance: return d * unitsFactor;
                    case UnitType.Area: return d * unitsFactor * unitsFactor;
                    case UnitType.Volume: return d * unitsFactor * unitsFactor * unitsFactor;
                }
            }
            return value;
        }

        /// <summary>Adds the values of attribute properties (block references only).</summary>
        public virtual void GetAllAttributePropValues(DBObject obj, Dictionary<string, object> propValues)
        {
        }

        public IMidaVexObjectTypeDef CreateCopy()
        {
            return CreateCopy(null);
        }

        /// <summary>A copy with only the named properties (all of them when propGlobalNames is null).</summary>
        public IMidaVexObjectTypeDef CreateCopy(List<string> propGlobalNames)
        {
            // MemberwiseClone keeps the runtime subclass and shares the names and class, and only
            // the map is new. Adding to or removing from the copy leaves this type alone, though
            // the definition objects are shared. Requested names that this type lacks are ignored.
            var copy = (MidaVexObjectTypeDef)MemberwiseClone();
            copy.m_props = new Dictionary<string, IMidaVexObjectPropertyDef>();
            foreach (var pair in m_props)
                if (propGlobalNames == null || propGlobalNames.Contains(pair.Key))
                    copy.m_props[pair.Key] = pair.Value;
            return copy;
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>Attributes GlobalName and DisplayName; one child element a property, named by its class.</summary>
        public virtual void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("GlobalName", m_globalName);
            writer.WriteAttributeString("DisplayName", m_displayName);
            foreach (var prop in m_props.Values)
            {
                writer.WriteStartElement(prop.GetType().Name);
                prop.WriteXml(writer);
                writer.WriteEndElement();
            }
        }

        public virtual void ReadXml(XmlReader reader)
        {
            m_globalName = reader.GetAttribute("GlobalName");
            m_displayName = reader.GetAttribute("DisplayName");
            if (reader.IsEmptyElement)
            {
                reader.Skip();
                return;
            }
            reader.Read();
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                if (reader.NodeType != XmlNodeType.Element)
                {
                    reader.Read();
                    continue;
                }
                // The element name written is the property's class name, looked up here in the
                // namespace of IMidaVexObjectPropertyDef. With no assembly name, Type.GetType
                // searches only the calling assembly and mscorlib. Unknown names are skipped, and
                // a found class needs a public parameterless constructor.
                Type propType = Type.GetType(typeof(IMidaVexObjectPropertyDef).Namespace + '.' + reader.Name, false, false);
                if (propType == null || !typeof(IMidaVexObjectPropertyDef).IsAssignableFrom(propType))
                {
                    reader.Skip();
                    continue;
                }
                var prop = (IMidaVexObjectPropertyDef)Activator.CreateInstance(propType);
                prop.ReadXml(reader);
                // Definitions read back bypass AddProperty's filter, are added to the existing map
                // without clearing it, and a repeated GlobalName keeps the last one.
                if (!string.IsNullOrEmpty(prop.GlobalName))
                    m_props[prop.GlobalName] = prop;
            }
            reader.ReadEndElement();
        }
    }
}
