// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.Internal.PropertyInspector): the property inspector,
// which lists an object's properties by category and reads their values. The stand-in's inspector shows the
// properties of its own entity classes named in s_known below.
using System;
using System.Collections.Generic;
using System.Reflection;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.Geometry;
using EvnoTec.ZaldeLix.Runtime;

namespace EvnoTec.ZaldeLix.Internal.PropertyInspector
{
    public partial class QuickPropertyInfo
    {
        /// <summary>The programmatic name.</summary>
        public string PropName { get; set; }

        /// <summary>The name shown.</summary>
        public string Name { get; set; }

        /// <summary>For a variant (point) property, which coordinate: 0 X, 1 Y, 2 Z.</summary>
        public uint Cookie { get; set; }

        public bool Variant { get; set; }

        public bool Dynamic { get; set; }

        public int Dispid { get; set; }

        /// <summary>The kind of value (distance 2, angle 3, area 5, layer 10, volume 100, ...).</summary>
        public int ValueType { get; set; }

        public int Disambiguator { get; set; }
    }

    public partial class QuickPropertyCategoryInfo
    {
        public int CategoryId { get; set; }

        public string Name { get; set; }

        public List<QuickPropertyInfo> Properties { get; } = new List<QuickPropertyInfo>();
    }

    /// <summary>Only named by the parts' aliases.</summary>
    public partial class CustomPropertyProvider
    {
    }

    public static partial class ObjectPropertyManagerProperties
    {
        public const int GeneralCategory = 2941;
        public const int GeometryCategory = 2942;
        public const int TextCategory = 2943;
        public const int MiscCategory = 2944;

        // property name -> category, display name, value type
        private static readonly Dictionary<string, Tuple<int, string, int>> s_known = new Dictionary<string, Tuple<int, string, int>>
        {
            { "Layer", Tuple.Create(GeneralCategory, "Layer", 10) },
            { "Position", Tuple.Create(GeometryCategory, "Position", 2) },
            { "Center", Tuple.Create(GeometryCategory, "Center", 2) },
            { "StartPoint", Tuple.Create(GeometryCategory, "Start", 2) },
            { "EndPoint", Tuple.Create(GeometryCategory, "End", 2) },
            { "Location", Tuple.Create(GeometryCategory, "Position", 2) },
            { "Radius", Tuple.Create(GeometryCategory, "Radius", 2) },
            { "Length", Tuple.Create(GeometryCategory, "Length", 2) },
            { "Area", Tuple.Create(GeometryCategory, "Area", 5) },
            { "Rotation", Tuple.Create(MiscCategory, "Rotation", 3) },
            { "TextString", Tuple.Create(TextCategory, "Contents", 1) },
            { "Contents", Tuple.Create(TextCategory, "Contents", 1) },
            { "Height", Tuple.Create(TextCategory, "Height", 2) },
            { "TextHeight", Tuple.Create(TextCategory, "Text height", 2) },
        };

        private static readonly Dictionary<int, string> s_categories = new Dictionary<int, string>
        {
            { GeneralCategory, "General" }, { GeometryCategory, "Geometry" }, { TextCategory, "Text" }, { MiscCategory, "Misc" },
        };

        /// <summary>The object's class name as the host shows it ("Line", "Block Reference" ...).</summary>
        public static string GetEntityDisplayName(ObjectId id)
        {
            var cls = id.ObjectClass;
            if (cls == null)
                return "";
            string name = cls.ManagedType.Name;
            var sb = new System.Text.StringBuilder();
            foreach (char c in name)
            {
                if (char.IsUpper(c) && sb.Length > 0 && !char.IsUpper(sb[sb.Length - 1]))
                    sb.Append(' ');
                sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>The categories and properties that the inspector shows for the object, in a fixed order.</summary>
        public static QuickPropertyCategoryInfo[] GetProperties(ObjectId id)
        {
            var obj = id.GetObject(OpenMode.ForRead);
            var categories = new SortedDictionary<int, QuickPropertyCategoryInfo>();
            int dispid = 1;
            foreach (var p in obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                Tuple<int, string, int> known;
                if (!s_known.TryGetValue(p.Name, out known))
                    continue;
                QuickPropertyCategoryInfo cat;
                if (!categories.TryGetValue(known.Item1, out cat))
                    categories[known.Item1] = cat = new QuickPropertyCategoryInfo { CategoryId = known.Item1, Name = s_categories[known.Item1] };
                bool variant = p.PropertyType == typeof(Point3d) || p.PropertyType == typeof(Vector3d);
                for (uint cookie = 0; cookie < (variant ? 3u : 1u); cookie++)
                {
                    cat.Properties.Add(new QuickPropertyInfo
                    {
                        PropName = p.Name,
                        Name = variant ? known.Item2 + " " + "XYZ"[(int)cookie] : known.Item2,
                        Cookie = cookie,
                        Variant = variant,
                        Dispid = dispid,
                        ValueType = known.Item3,
                    });
                }
                dispid++;
            }
            return new List<QuickPropertyCategoryInfo>(categories.Values).ToArray();
        }

        /// <summary>The property's value on the object: the whole point for a variant property.</summary>
        public static object GetValue(DBObject obj, QuickPropertyInfo info)
        {
            var p = obj == null || info == null || info.PropName == null ? null : obj.GetType().GetProperty(info.PropName, BindingFlags.Instance | BindingFlags.Public);
            return p == null ? null : p.GetValue(obj);
        }

        /// <summary>Creates an entity of the class in the drawing's model space; ObjectId.Null when it can't.</summary>
        public static ObjectId TryToCreateEnt(RXClass rxClass, Database db, ref Entity entity, string name)
        {
            if (rxClass == null || db == null || rxClass.ManagedType.IsAbstract || !typeof(Entity).IsAssignableFrom(rxClass.ManagedType)
                || typeof(BlockReference).IsAssignableFrom(rxClass.ManagedType) || rxClass.ManagedType.GetConstructor(Type.EmptyTypes) == null)
                return ObjectId.Null;
            entity = (Entity)rxClass.Create();
            var ms = SymbolUtilityServices.GetBlockModelSpaceId(db).GetObject(OpenMode.ForWrite) as BlockTableRecord;
            return ms.AppendEntity(entity);
        }

        /// <summary>Whether an entity of the class needs a block definition of its own (block references do).</summary>
        public static bool IsNeedFixedBlockTableRecord(RXClass rxClass, Entity entity)
        {
            return rxClass != null && typeof(BlockReference).IsAssignableFrom(rxClass.ManagedType);
        }
    }
}
