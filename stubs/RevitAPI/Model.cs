// Stand-in for Revit's document model (Autodesk.Revit.DB): elements, types, parameters, levels, materials and
// DirectShapes held in memory, read from and written to the stand-in's own plain text model file (see ModelFile.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_GenericModel = 1,
        OST_PipeFitting,
        OST_PipeCurves,
        OST_PipeAccessory,
        OST_MechanicalEquipment,
        OST_StructuralColumns,
        OST_StructuralFraming,
        OST_Walls,
        OST_Floors,
        OST_Ceilings,
        OST_Doors,
        OST_Windows,
        OST_Stairs,
        OST_Levels,
        OST_Materials,
    }

    /// <summary>Built-in parameters by name; the numbers are this stand-in's own.</summary>
    /// <summary>Built-in parameters by name; the numbers are this stand-in's own.</summary>
    public enum BuiltInParameter
    {
        INVALID = -1,
        SCHEDULE_LEVEL_PARAM = 1,
        SCHEDULE_BASE_LEVEL_PARAM = 2,
        SCHEDULE_TOP_LEVEL_PARAM = 3,
        STAIRS_BASE_LEVEL_PARAM = 4,
        STAIRS_TOP_LEVEL_PARAM = 5,
        STAIRS_ACTUAL_TREAD_DEPTH = 6,
        STAIRS_RUN_ACTUAL_RUN_WIDTH = 7,
        STAIRS_NUMBER_OF_RISERS = 8,
        STAIRS_RUN_TYPE_PARAM = 9,
        STAIRS_RUN_MINIMUM_RUN_WIDTH = 10,
        CURVE_ELEM_LENGTH = 11,
        RBS_PIPE_DIAMETER_PARAM = 12,
        RBS_PIPE_OUTER_DIAMETER = 13,
        INSTANCE_LENGTH_PARAM = 14,
        FAMILY_WIDTH_PARAM = 15,
        FAMILY_HEIGHT_PARAM = 16,
        HOST_ID_PARAM = 17,
        HOST_AREA_COMPUTED = 18,
        HOST_VOLUME_COMPUTED = 19,
        ELEM_FAMILY_PARAM = 20,
        ALL_MODEL_MARK = 21,
    }

    public enum StorageType { None, Integer, Double, String, ElementId }

    public class ElementId : IEquatable<ElementId>
    {
        public ElementId(int id) { IntegerValue = id; }
        /// <summary>
        /// The long is cut to an int here, so large ids wrap; Revit's ElementId built from a long
        /// keeps its full value.
        /// </summary>
        public ElementId(long id) { IntegerValue = (int)id; }
        public ElementId(BuiltInCategory category) { IntegerValue = (int)category; }
        public ElementId(BuiltInParameter parameter) { IntegerValue = (int)parameter; }
        public int IntegerValue { get; }
        public long Value => IntegerValue;
        public static ElementId InvalidElementId => new ElementId(-1);
        public bool Equals(ElementId other) => other is object && other.IntegerValue == IntegerValue;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => IntegerValue;
        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
        public override string ToString() => IntegerValue.ToString(CultureInfo.InvariantCulture);
    }

    public class ForgeTypeId
    {
        public ForgeTypeId(string typeId) { TypeId = typeId; }
        public string TypeId { get; }
    }

    public static class UnitTypeId
    {
        public static ForgeTypeId Millimeters => new ForgeTypeId("autodesk.unit.unit:millimeters");
        public static ForgeTypeId Meters => new ForgeTypeId("autodesk.unit.unit:meters");
        public static ForgeTypeId Feet => new ForgeTypeId("autodesk.unit.unit:feet");
    }

    /// <summary>Internal length unit is the foot.</summary>
    public static class UnitUtils
    {
        static double PerFoot(ForgeTypeId unit)
        {
            switch (unit.TypeId)
            {
                case "autodesk.unit.unit:millimeters": return 304.8;
                case "autodesk.unit.unit:meters": return 0.3048;
                case "autodesk.unit.unit:feet": return 1;
            }
            throw new ArgumentException("Unknown unit " + unit.TypeId);
        }
        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => value * PerFoot(unitTypeId);
        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => value / PerFoot(unitTypeId);
    }

    public class Color
    {
        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
    }

    public class Category
    {
        /// <summary>
        /// Name is the enum member's name here, such as OST_Walls, while Revit gives the category's
        /// display name.
        /// </summary>
        internal Category(BuiltInCategory c) { Id = new ElementId(c); Name = c.ToString(); }
        public ElementId Id { get; }
        public string Name { get; }
        public BuiltInCategory BuiltInCategory => (BuiltInCategory)Id.IntegerValue;
    }

    public class Parameter
    {
        internal Parameter(string name, StorageType storage, object value) { Name = name; StorageType = storage; Value = value; }
        public string Name { get; }
        public Definition Definition => new Definition(Name);
        public StorageType StorageType { get; }
        internal object Value { get; set; }
        public bool HasValue => Value != null;
        /// <summary>
        /// Always false here; Revit reports true for parameters it computes or locks, such as host
        /// area and volume.
        /// </summary>
        public bool IsReadOnly => false;
        public double AsDouble() => StorageType == StorageType.Double ? (double)Value : 0;
        public int AsInteger() => StorageType == StorageType.Integer ? (int)Value : 0;
        public string AsString() => StorageType == StorageType.String ? (string)Value : null;
        public ElementId AsElementId() => StorageType == StorageType.ElementId ? (ElementId)Value : ElementId.InvalidElementId;
        /// <summary>The value as shown to a user: lengths in millimetres, ids as numbers.</summary>
        public string AsValueString()
        {
            switch (StorageType)
            {
                // Every double is treated as a length and shown in millimetres without a unit
                // symbol; Revit formats by the parameter's own kind and the project's units.
                case StorageType.Double: return UnitUtils.ConvertFromInternalUnits((double)Value, UnitTypeId.Millimeters).ToString("0.###", CultureInfo.InvariantCulture);
                case StorageType.Integer: return AsInteger().ToString(CultureInfo.InvariantCulture);
                case StorageType.ElementId: return AsElementId().ToString();
                case StorageType.String: return AsString();
            }
            return null;
        }
        /// <summary>
        /// No open transaction is needed here, while Revit throws when a parameter is set outside
        /// one.
        /// </summary>
        public bool Set(string value) { if (StorageType != StorageType.String) return false; Value = value; return true; }
        public bool Set(double value) { if (StorageType != StorageType.Double) return false; Value = value; return true; }
        public bool Set(int value) { if (StorageType != StorageType.Integer) return false; Value = value; return true; }
        public bool Set(ElementId value) { if (StorageType != StorageType.ElementId) return false; Value = value; return true; }
    }

    public class Definition
    {
        internal Definition(string name) { Name = name; }
        public string Name { get; }
    }

    public abstract class Location { }

    public class LocationPoint : Location
    {
        public XYZ Point { get; internal set; }
        public double Rotation { get; internal set; }
    }

    public class LocationCurve : Location
    {
        public Curve Curve { get; internal set; }
    }

    public class Element
    {
        internal readonly Dictionary<string, Parameter> parameters = new Dictionary<string, Parameter>();
        internal readonly List<GeometryObject> geometry = new List<GeometryObject>();
        internal ElementId typeId = ElementId.InvalidElementId;
        public Document Document { get; internal set; }
        public ElementId Id { get; internal set; }
        public virtual string Name { get; set; } = "";
        public Category Category { get; internal set; }
        public Location Location { get; internal set; }
        public string UniqueId { get; internal set; }
        public ElementId GetTypeId() => typeId;
        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            // Built-in parameters share one dictionary with named ones, keyed by the enum member's
            // name, so LookupParameter with that name finds them too, unlike Revit, which matches
            // by a parameter's displayed name.
            parameters.TryGetValue(parameterId.ToString(), out Parameter p);
            return p;
        }
        public Parameter LookupParameter(string name)
        {
            parameters.TryGetValue(name, out Parameter p);
            return p;
        }
        public IEnumerable<Parameter> Parameters => parameters.Values;
        /// <summary>The element's solids; a view's detail level doesn't change them here.</summary>
        public GeometryElement get_Geometry(Options options)
        {
            if (geometry.Count == 0) return null;
            var g = new GeometryElement();
            g.items.AddRange(geometry);
            return g;
        }
        internal virtual string ClassName => GetType().Name;
    }

    public class ElementType : Element
    {
        public string FamilyName { get; internal set; } = "";
    }

    public class FamilySymbol : ElementType { }

    public class FamilyInstance : Element
    {
        public FamilySymbol Symbol => Document?.GetElement(typeId) as FamilySymbol;
    }

    public abstract class CeilingAndFloor : Element { }

    public class Floor : CeilingAndFloor { }

    public class Wall : Element { }

    public class Level : Element
    {
        public double Elevation { get; internal set; }
    }

    public class Material : Element
    {
        public Color Color { get; set; } = new Color(127, 127, 127);
    }

    public class View : Element
    {
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Medium;
    }

    public class DirectShapeType : ElementType
    {
        public static DirectShapeType Create(Document document, string name, ElementId categoryId)
        {
            var t = new DirectShapeType { Name = name, FamilyName = "DirectShape", Category = new Category((BuiltInCategory)categoryId.IntegerValue) };
            document.Add(t);
            return t;
        }
    }

    public class DirectShape : Element
    {
        public string ApplicationId { get; set; } = "";
        public string ApplicationDataId { get; set; } = "";
        public static DirectShape CreateElement(Document document, ElementId categoryId)
        {
            // Any category is accepted here; Revit throws for a category that a DirectShape can't
            // take.
            var d = new DirectShape { Category = new Category((BuiltInCategory)categoryId.IntegerValue) };
            document.Add(d);
            return d;
        }
        public void SetTypeId(ElementId typeId) => this.typeId = typeId;
        public void SetName(string name) => Name = name;
        public void SetShape(IList<GeometryObject> shape)
        {
            geometry.Clear();
            geometry.AddRange(shape);
        }
        public void AppendShape(IList<GeometryObject> shape) => geometry.AddRange(shape);
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        IEnumerable<Element> items;
        public FilteredElementCollector(Document document) { items = document.elements.Values.ToList(); }
        public FilteredElementCollector OfCategory(BuiltInCategory category)
        {
            items = items.Where(e => e.Category != null && e.Category.BuiltInCategory == category).ToList();
            return this;
        }
        public FilteredElementCollector OfClass(Type type)
        {
            items = items.Where(type.IsInstanceOfType).ToList();
            return this;
        }
        public FilteredElementCollector WhereElementIsNotElementType()
        {
            items = items.Where(e => !(e is ElementType)).ToList();
            return this;
        }
        /// <summary>
        /// A collector with no filter applied gives every element here, including the view, types,
        /// levels and materials; Revit throws when such a collector is read.
        /// </summary>
        public IList<Element> ToElements() => items.ToList();
        public IEnumerator<Element> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public enum TransactionStatus { Uninitialized, Started, Committed, RolledBack }

    /// <summary>Changes to a document are made inside a started transaction; RollBack undoes the elements added.</summary>
    public class Transaction : IDisposable
    {
        readonly Document doc;
        List<int> before;
        public Transaction(Document document, string name) { doc = document; Name = name; }
        public string Name { get; }
        public TransactionStatus Start()
        {
            if (doc.open != null) throw new Exceptions.InvalidOperationException("A transaction is already open.");
            doc.open = this;
            before = doc.elements.Keys.ToList();
            return TransactionStatus.Started;
        }
        /// <summary>
        /// Commit doesn't check that this transaction was started; Revit throws for one that isn't.
        /// </summary>
        public TransactionStatus Commit() { doc.open = null; return TransactionStatus.Committed; }
        public TransactionStatus RollBack()
        {
            // Only added elements are removed; parameter values, shapes, names and other changes
            // made in the transaction stay, while Revit undoes all of them.
            foreach (int id in doc.elements.Keys.Except(before).ToList()) doc.elements.Remove(id);
            doc.open = null;
            return TransactionStatus.RolledBack;
        }
        public void Dispose() { if (doc.open == this) RollBack(); }
    }

    public partial class Document
    {
        internal readonly SortedDictionary<int, Element> elements = new SortedDictionary<int, Element>();
        internal Transaction open;
        int nextId = 1000;
        public string PathName { get; internal set; } = "";
        public string Title => System.IO.Path.GetFileNameWithoutExtension(PathName);
        public View ActiveView { get; internal set; }
        public Element GetElement(ElementId id) => id != null && elements.TryGetValue(id.IntegerValue, out Element e) ? e : null;
        internal void Add(Element e, int id = 0)
        {
            if (id == 0 && open == null)
                throw new Exceptions.InvalidOperationException("Modification of the document is forbidden outside a transaction.");
            if (id == 0) id = nextId;
            nextId = Math.Max(nextId, id + 1);
            e.Id = new ElementId(id);
            e.Document = this;
            e.UniqueId = Guid.NewGuid().ToString();
            elements[id] = e;
        }
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural, Beam, Brace, Column, Footing, UnknownFraming }
}

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Schema { }
}

namespace Autodesk.Revit.Creation
{
    /// <summary>Stand-in for the host's factory of geometry objects.</summary>
    public class Application { }
}

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        /// <summary>
        /// A fixed value here; Revit gives the version that is running.
        /// </summary>
        public string VersionNumber => "2024";
        public Autodesk.Revit.Creation.Application Create { get; } = new Autodesk.Revit.Creation.Application();
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual, ReadOnly }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }
        public TransactionMode Mode { get; }
    }
}
