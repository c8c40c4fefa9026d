/*
 * Defines the extractable type for IFC elements of one name, backed by block references, and a
 * cache of the IFC information read from objects. AddProperties asks the cache for an object's
 * element and adds one general property definition per general property name. An object that is no
 * IFC element adds nothing. The cache is static and shared by all callers under a lock, so Clear
 * must run before a new extraction or information read earlier is served again.
 */
using System.Collections.Generic;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.Windows.Data;

namespace EvnoTec.ZaldeLix.MidaVex
{
    /// <summary>
    /// The type of IFC elements of one name (block references that an IFC import marked in their extension
    /// dictionaries); their properties are the elements' general IFC properties.
    /// </summary>
    public class MidaVexIfcTypeDef : MidaVexObjectTypeDef
    {
        public MidaVexIfcTypeDef()
        {
        }

        public MidaVexIfcTypeDef(string ifcName)
        {
            m_rxClass = RXObject.GetClass(typeof(BlockReference));
            m_globalName = ifcName;
            m_displayName = ifcName;
        }

        public static string GetKeyName(string ifcName)
        {
            // The prefix keeps the key apart from a base type's key, which is a bare class name:
            // "IfcWall" gives "MidaVexIfcTypeDef.IfcWall".
            return "MidaVexIfcTypeDef." + ifcName;
        }

        public override string GlobalName
        {
            // m_globalName keeps the bare IFC name, which the base WriteXml writes and ReadXml
            // restores. The prefix is added only here, so a write and read back do not double it.
            get { return GetKeyName(m_globalName); }
        }

        public override void AddProperties(ObjectId id)
        {
            try
            {
                var element = MidaVexIfcMapCache.GetElementInfo(id.GetObject(OpenMode.ForRead));
                if (element == null)
                    return;
                foreach (var name in element.GeneralProperties.Keys)
                    AddProperty(new MidaVexIfcPropertyDef(MidaVexIfcPropertyDef.CategoryType.General, name));
            }
            catch (System.Exception e)
            {
                // Any failure is reported and swallowed, and the properties added before it stay.
                RibbonUpdataEngine.NetExceptionProcess(e);
            }
        }
    }

    /// <summary>The IFC information of the elements read so far in one extraction.</summary>
    public static class MidaVexIfcMapCache
    {
        private static readonly Dictionary<ObjectId, MidaVexIfcElement> s_elements = new Dictionary<ObjectId, MidaVexIfcElement>();

        public static void Clear()
        {
            lock (s_elements)
                s_elements.Clear();
        }

        /// <summary>The element's information from its extension dictionary; null for an object that is no IFC element.</summary>
        public static MidaVexIfcElement GetElementInfo(DBObject obj)
        {
            if (obj == null)
                return null;
            lock (s_elements)
            {
                MidaVexIfcElement element;
                if (!s_elements.TryGetValue(obj.ObjectId, out element))
                {
                    Dictionary<string, string> general;
                    if (MidaVexIfcUtils.GetGeneralProperties(obj, out general))
                        element = new MidaVexIfcElement(general);
                    // A null result is stored too, so an object that is no IFC element is not read
                    // again. On later calls TryGetValue returns true with a null element.
                    s_elements[obj.ObjectId] = element;
                }
                return element;
            }
        }
    }

    public class MidaVexIfcElement
    {
        public MidaVexIfcElement(Dictionary<string, string> generalProperties)
        {
            GeneralProperties = generalProperties;
        }

        public Dictionary<string, string> GeneralProperties { get; }

        public List<MidaVexIfcMaterial> Materials { get; } = new List<MidaVexIfcMaterial>();

        public List<MidaVexIfcPropertySet> PropertySets { get; } = new List<MidaVexIfcPropertySet>();
    }

    public class MidaVexIfcMaterial
    {
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }

    public class MidaVexIfcPropertySet
    {
        public Dictionary<string, MidaVexIfcProperty> Properties { get; } = new Dictionary<string, MidaVexIfcProperty>();
    }

    public class MidaVexIfcProperty
    {
        public string Value { get; set; }
    }
}
