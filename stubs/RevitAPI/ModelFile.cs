// Stand-in only: the plain text model file of the Revit stand-in, so that a run can be given a model and its result read.
//   level <id> <elevation in feet> <name>
//   material <id> <red> <green> <blue> <name>
//   type <id> <category> <family name>|<type name>
//   element <id> <class> <category> <type id> [<name>]      class: FamilyInstance, Floor, Wall, DirectShape, Element
//     param <name> double|int|string|id <value>             (double in internal units: feet)
//     location point <x,y,z> [<rotation>] | location curve <x,y,z> <x,y,z>
//     box <min x,y,z> <max x,y,z> [<material id>]           (a solid, axis aligned)
//     cylinder <base centre x,y,z> <top centre x,y,z> <radius> [<material id>]
//     solid <kind> <definition>                             (a solid made through the API, as written back)
//     shape <application data id>                           (a DirectShape's id)
// Lines starting with '#' are comments. Coordinates are in feet.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        internal readonly Dictionary<Solid, string> sourceLines = new Dictionary<Solid, string>();

        public static Document Open(string path)
        {
            var doc = new Document { PathName = Path.GetFullPath(path) };
            doc.ActiveView = new View { Name = "{3D}" };
            doc.Add(doc.ActiveView, 1);
            Element cur = null;
            int lineNo = 0;
            foreach (string raw in File.ReadAllLines(path, Encoding.UTF8))
            {
                lineNo++;
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                string Rest(int from) => string.Join(" ", w.Skip(from));
                try
                {
                    switch (w[0])
                    {
                        case "level":
                            doc.Add(cur = new Level { Elevation = D(w[2]), Name = Rest(3) }, int.Parse(w[1]));
                            break;
                        case "material":
                            doc.Add(cur = new Material { Color = new Color(byte.Parse(w[2]), byte.Parse(w[3]), byte.Parse(w[4])), Name = Rest(5) }, int.Parse(w[1]));
                            break;
                        case "type":
                            string[] names = Rest(3).Split('|');
                            doc.Add(cur = new FamilySymbol { Category = Cat(w[2]), FamilyName = names[0], Name = names.Length > 1 ? names[1] : names[0] }, int.Parse(w[1]));
                            break;
                        case "element":
                            Element e = NewElement(w[2]);
                            e.Category = Cat(w[3]);
                            e.typeId = new ElementId(int.Parse(w[4]));
                            e.Name = Rest(5);
                            doc.Add(cur = e, int.Parse(w[1]));
                            break;
                        case "param":
                            cur.parameters[w[1]] = ParseParam(w[1], w[2], Rest(3));
                            break;
                        case "location":
                            if (w[1] == "point")
                                cur.Location = new LocationPoint { Point = P(w[2]), Rotation = w.Length > 3 ? D(w[3]) : 0 };
                            else
                                cur.Location = new LocationCurve { Curve = Line.CreateBound(P(w[2]), P(w[3])) };
                            break;
                        case "box":
                        {
                            XYZ min = P(w[1]), max = P(w[2]);
                            var loop = new List<Curve>
                            {
                                Line.CreateBound(min, new XYZ(max.X, min.Y, min.Z)),
                                Line.CreateBound(new XYZ(max.X, min.Y, min.Z), new XYZ(max.X, max.Y, min.Z)),
                                Line.CreateBound(new XYZ(max.X, max.Y, min.Z), new XYZ(min.X, max.Y, min.Z)),
                                Line.CreateBound(new XYZ(min.X, max.Y, min.Z), min),
                            };
                            AddSolid(doc, cur, loop, XYZ.BasisZ, max.Z - min.Z, w.Length > 3 ? int.Parse(w[3]) : -1, line);
                            break;
                        }
                        case "cylinder":
                        {
                            XYZ a = P(w[1]), b = P(w[2]);
                            double r = D(w[3]);
                            XYZ axis = (b - a).Normalize();
                            XYZ x = Math.Abs(axis.Z) < 0.9 ? XYZ.BasisZ.CrossProduct(axis).Normalize() : XYZ.BasisX.CrossProduct(axis).Normalize();
                            XYZ y = axis.CrossProduct(x);
                            var loop = new List<Curve> { Arc.Create(a, r, 0, Math.PI, x, y), Arc.Create(a, r, Math.PI, 2 * Math.PI, x, y) };
                            AddSolid(doc, cur, loop, axis, a.DistanceTo(b), w.Length > 4 ? int.Parse(w[4]) : -1, line);
                            break;
                        }
                        case "solid":
                            cur.geometry.Add(new Solid { Kind = w[1], Definition = Rest(2) });
                            break;
                        case "shape":
                            ((DirectShape)cur).ApplicationDataId = Rest(1);
                            break;
                        default:
                            throw new InvalidDataException("unknown record " + w[0]);
                    }
                }
                catch (Exception ex) when (!(ex is InvalidDataException))
                {
                    throw new InvalidDataException(path + ":" + lineNo + ": " + ex.Message, ex);
                }
            }
            return doc;
        }

        static void AddSolid(Document doc, Element e, List<Curve> loop, XYZ dir, double dist, int material, string line)
        {
            Solid s = GeometryCreationUtilities.CreateExtrusionGeometry(new[] { CurveLoop.Create(loop) }, dir, dist, new SolidOptions(new ElementId(material), ElementId.InvalidElementId));
            doc.sourceLines[s] = line;
            e.geometry.Add(s);
        }

        static Element NewElement(string cls)
        {
            switch (cls)
            {
                case "FamilyInstance": return new FamilyInstance();
                case "Floor": return new Floor();
                case "Wall": return new Wall();
                case "DirectShape": return new DirectShape();
                case "Element": return new Element();
            }
            throw new InvalidDataException("unknown element class " + cls);
        }

        static Category Cat(string name) => new Category((BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), name));

        static Parameter ParseParam(string name, string kind, string value)
        {
            switch (kind)
            {
                case "double": return new Parameter(name, StorageType.Double, D(value));
                case "int": return new Parameter(name, StorageType.Integer, int.Parse(value, CultureInfo.InvariantCulture));
                case "string": return new Parameter(name, StorageType.String, value);
                case "id": return new Parameter(name, StorageType.ElementId, new ElementId(int.Parse(value, CultureInfo.InvariantCulture)));
            }
            throw new InvalidDataException("unknown parameter kind " + kind);
        }

        static double D(string s) => double.Parse(s, CultureInfo.InvariantCulture);
        static XYZ P(string s)
        {
            string[] c = s.Split(',');
            return new XYZ(D(c[0]), D(c[1]), D(c[2]));
        }

        /// <summary>Writes the model in the same text form.</summary>
        public void SaveAs(string path)
        {
            // PathName is left as it was after saving, while Revit's SaveAs points the document at
            // the new path.
            var sb = new StringBuilder("# revit stand-in model\n");
            foreach (Element e in elements.Values)
            {
                switch (e)
                {
                    case View _:
                        continue;
                    case Level l:
                        sb.Append("level ").Append(e.Id).Append(' ').Append(Fmt.D(l.Elevation)).Append(' ').Append(e.Name).Append('\n');
                        continue;
                    case Material m:
                        sb.AppendFormat("material {0} {1} {2} {3} {4}\n", e.Id, m.Color.Red, m.Color.Green, m.Color.Blue, e.Name);
                        continue;
                    case ElementType t:
                        sb.AppendFormat("type {0} {1} {2}|{3}\n", e.Id, t.Category?.BuiltInCategory ?? BuiltInCategory.OST_GenericModel, t.FamilyName, t.Name);
                        continue;
                }
                sb.AppendFormat("element {0} {1} {2} {3} {4}\n", e.Id, e.ClassName, e.Category?.BuiltInCategory ?? BuiltInCategory.OST_GenericModel, e.typeId, e.Name).Replace(" \n", "\n");
                foreach (Parameter p in e.parameters.Values)
                {
                    string v = p.StorageType == StorageType.Double ? Fmt.D(p.AsDouble()) : p.AsValueString();
                    string kind = p.StorageType == StorageType.Double ? "double" : p.StorageType == StorageType.Integer ? "int" : p.StorageType == StorageType.String ? "string" : "id";
                    sb.AppendFormat("  param {0} {1} {2}\n", p.Name, kind, v);
                }
                if (e.Location is LocationPoint lp) sb.AppendFormat("  location point {0} {1}\n", Fmt.P(lp.Point), Fmt.D(lp.Rotation));
                if (e.Location is LocationCurve lc) sb.AppendFormat("  location curve {0} {1}\n", Fmt.P(lc.Curve.GetEndPoint(0)), Fmt.P(lc.Curve.GetEndPoint(1)));
                if (e is DirectShape ds && ds.ApplicationDataId != "") sb.Append("  shape ").Append(ds.ApplicationDataId).Append('\n');
                foreach (Solid s in e.geometry.OfType<Solid>())
                    sb.Append("  ").Append(sourceLines.TryGetValue(s, out string src) ? src : "solid " + s.Kind + " " + s.Definition).Append('\n');
            }
            // An existing file at the path is overwritten; Revit's SaveAs without options throws
            // when the file already exists.
            File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
        }
    }
}
