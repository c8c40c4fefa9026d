using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PrileDor
{
    /// <summary>
    /// Element lookups shared by the export and the import, and the hand-over from the export
    /// command to the .eim writer.
    /// </summary>
    public class Elements
    {
        /// <summary>
        /// Categories whose unmapped families can be exported as fitted primitives ("serial"),
        /// each shown as a checkbox in SerialSetForm.
        /// </summary>
        public static List<string> SerialCates = new List<string>
        {
            BuiltInCategory.OST_PipeFitting.ToString(),
            BuiltInCategory.OST_PipeCurves.ToString(),
            BuiltInCategory.OST_PipeAccessory.ToString(),
            BuiltInCategory.OST_MechanicalEquipment.ToString(),
            BuiltInCategory.OST_GenericModel.ToString(),
            BuiltInCategory.OST_StructuralColumns.ToString(),
            BuiltInCategory.OST_StructuralFraming.ToString(),
        };

        /// <summary>The document and family nodes of the running export, set by ExportCommand.</summary>
        internal static ClassTree ExportTree;

        /// <summary>The family name, which keys Map.ini's sections.</summary>
        public static string GetElementKey(Element e)
        {
            ElementType t = e.Document.GetElement(e.GetTypeId()) as ElementType;
            return t != null ? t.FamilyName : e.Name;
        }

        public static string GetElementCate(Element e)
        {
            return e.Category == null ? "" : ((BuiltInCategory)e.Category.Id.IntegerValue).ToString();
        }

        public static string GetElementGUID(Element e)
        {
            return e.UniqueId;
        }

        /// <summary>
        /// Sorts the document's elements into mapped families (struct, or polyface when Map.ini
        /// says so) and, for the categories ticked in SerialSetForm, serial families, then writes
        /// them with Project.CreateTempFile in the order that OrderFrm saved.
        /// </summary>
        public static void SendElementToExport()
        {
            if (ExportTree == null)
                return;
            UIDocument uidoc = ExportTree.mUIDoc;
            ElementExportCol col = ExportTree.mCol;
            foreach (Element e in new FilteredElementCollector(uidoc.Document).WhereElementIsNotElementType())
            {
                if (e.get_Geometry(new Options()) == null)
                    continue;
                string key = GetElementKey(e);
                if (Param.GouJianMap.ContainsKey(key))
                    col.AppendElement(key, e);
                else if (SerialSetForm.exportMap.ContainsKey(GetElementCate(e)))
                    col.AppendSerialElement(key, e);
            }
            foreach (ElementExport node in col.mCol)
            {
                int order;
                if (int.TryParse(INI.ReadIniData(node.familyName, "order", "", Param.MapFilePath()), out order))
                    node.SetOrder(order);
            }
            List<ElementExport> structNodes = col.mCol.Where(n => Param.GouJianMap[n.familyName].gjClass != "polyface").ToList();
            List<ElementExport> meshNodes = col.mCol.Where(n => Param.GouJianMap[n.familyName].gjClass == "polyface").ToList();
            structNodes.Sort(new ComparerElementExport());
            meshNodes.Sort(new ComparerElementExport());
            var result = new Dictionary<string, bool>();
            Project.CreateTempFile(uidoc, structNodes, col.mSerialCol, meshNodes, ref result);
            foreach (var r in result)
                Log.LogStr(r.Key + (r.Value ? " OK" : " FAIL"));
            ExportTree = null;
        }

        /// <summary>One DirectShape of the imported geometry, tagged with its exchange id.</summary>
        public static DirectShape CreateElement(Document doc, string id, BuiltInCategory cat, ElementId typeId, GeometryObject[] geos, Dictionary<string, string> param)
        {
            DirectShape ds = DirectShape.CreateElement(doc, new ElementId(cat));
            ds.ApplicationId = "Pelrilin";
            ds.ApplicationDataId = id;
            ds.SetTypeId(typeId);
            ds.SetShape(geos);
            foreach (var kv in param)
            {
                Parameter p = ds.LookupParameter(kv.Key);
                if (p != null && !p.IsReadOnly)
                    p.Set(kv.Value);
            }
            return ds;
        }

        /// <summary>The material at an index among the document's materials; invalid when out of range.</summary>
        public static ElementId GetMaterialId(int index, Document doc)
        {
            IList<Element> mats = new FilteredElementCollector(doc).OfClass(typeof(Material)).ToElements();
            return index >= 0 && index < mats.Count ? mats[index].Id : ElementId.InvalidElementId;
        }

        /// <summary>
        /// Insertion point (internal units) and direction from the element's location: a curve
        /// gives its start and direction, a point its position and rotation. Returns true when a
        /// reference direction was found; a zDir from the rules fixes it across the insertion
        /// direction.
        /// </summary>
        public static bool GetElementInsptAndDir(Element e, ref XYZ insPt, ref XYZ insDir, ref XYZ refDir, XYZ zDir)
        {
            if (e.Location is LocationCurve lc)
            {
                insPt = lc.Curve.GetEndPoint(0);
                insDir = (lc.Curve.GetEndPoint(1) - insPt).Normalize();
                if (zDir == null)
                    return false;
                refDir = zDir.CrossProduct(insDir).Normalize();
                return true;
            }
            if (e.Location is LocationPoint lp)
            {
                insPt = lp.Point;
                insDir = new XYZ(System.Math.Cos(lp.Rotation), System.Math.Sin(lp.Rotation), 0);
                refDir = (zDir ?? XYZ.BasisZ).CrossProduct(insDir).Normalize();
                return true;
            }
            BoundingBoxXYZ box = e.get_Geometry(new Options())?.OfType<Solid>().Select(s => s.GetBoundingBox()).FirstOrDefault(b => b != null);
            insPt = box != null ? box.Min : new XYZ();
            insDir = XYZ.BasisX;
            return false;
        }
    }
}
