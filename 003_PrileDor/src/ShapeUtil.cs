/*
 * Turns parametric primitive descriptions into Revit solids and supplies the Generic Model
 * DirectShapeType those solids can be attached to. Each public Convert method reads a positional
 * List<object>, builds planar curve profiles with the private Append helpers, and passes them to
 * one of four GeometryCreationUtilities wrappers: extrusion, loft, revolve or swept blend. Some
 * shapes combine solids afterwards with in-place Boolean operations. The last two entries of every
 * parameter list are always a material index and the Document, which GetMaterialId reads, so shape
 * parameters must come first. ConvertEpPrimToRevitShapeEntry picks the converter by an integer
 * type code and returns null for unknown codes or degenerate input.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PrileDor
{
    /// <summary>
    /// Stateless set of static helpers; every call works only on its arguments, so calls need no
    /// particular order.
    /// </summary>
    class ShapeUtil
    {
        /// <summary>
        /// Returns the first Generic Model DirectShapeType whose Name equals name, or creates one
        /// when none matches. If several types share the name, the first one the collector yields
        /// wins. The create branch adds an element, so it needs an open transaction on doc.
        /// </summary>
        public static DirectShapeType GetDirectShapeType(Document doc, string name)
        {
            FilteredElementCollector ecDst = new FilteredElementCollector(doc);
            ecDst.OfCategory(BuiltInCategory.OST_GenericModel).OfClass(typeof(DirectShapeType));
            DirectShapeType dst = ecDst.FirstOrDefault(c => c.Name == name) as DirectShapeType;
            if (dst != null)
                return dst;
            // The category id is built from the enum so the new type lands in Generic Model, the
            // same category the lookup filters on. That way a later call with the same name finds
            // this type.
            ElementId id = new ElementId(BuiltInCategory.OST_GenericModel);
            dst = DirectShapeType.Create(doc, name, id);
            return dst;
        }

        /// <summary>
        /// Makes one solid by sweeping a single closed profile loop a distance dist along dir. The
        /// curves must form a closed planar chain in order, since CurveLoop.Create links them as
        /// given. The material goes into SolidOptions with no graphics style.
        /// </summary>
        static GeometryObject CreateExtrusionGeometry(IList<Curve> profile, double dist, XYZ dir, ElementId matid)
        {
            CurveLoop cl = CurveLoop.Create(profile);
            SolidOptions op = new SolidOptions(matid, ElementId.InvalidElementId);
            Solid so = GeometryCreationUtilities.CreateExtrusionGeometry(new CurveLoop[] { cl }, dir, dist, op);
            return so;
        }

        /// <summary>
        /// Lofts a solid between exactly two closed loops, the start profile sp and the end profile
        /// ep, using the given material.
        /// </summary>
        static GeometryObject CreateLoftGeometry(IList<Curve> sp, IList<Curve> ep, ElementId matid)
        {
            CurveLoop spcl = CurveLoop.Create(sp);
            CurveLoop epcl = CurveLoop.Create(ep);
            SolidOptions op = new SolidOptions(matid, ElementId.InvalidElementId);
            Solid sb = GeometryCreationUtilities.CreateLoftGeometry(new CurveLoop[] { spcl, epcl }, op);
            return sb;
        }

        /// <summary>
        /// Revolves the profile by ang radians about the line through pt along axis. The profile
        /// must lie in a plane that contains that line.
        /// </summary>
        static GeometryObject CreateRevolveGeometry(IList<Curve> profile, XYZ axis, XYZ pt, double ang, ElementId matid)
        {
            CurveLoop cl = CurveLoop.Create(profile);
            SolidOptions op = new SolidOptions(matid, ElementId.InvalidElementId);

            // The revolve turns about the frame's Z axis, so the frame starts as the world axes at
            // pt and is then turned until its Z lines up with axis.
            Frame fra = new Frame();
            fra.Origin = pt;
            fra.BasisX = XYZ.BasisX;
            fra.BasisY = XYZ.BasisY;
            fra.BasisZ = XYZ.BasisZ;
            double rangle = 0;
            // make revolve on XoY plane
            if (!GeometryUtil.IsParallel(axis, XYZ.BasisZ))
            {
                // Skipping the parallel case matters because Z cross axis would be a zero vector
                // there and could not be normalized. Example: axis = X gives normal Z×X = Y, and
                // the angle from Z to X about Y is π/2. Rotating the frame by π/2 about Y at pt
                // carries its Z onto X.
                rangle = XYZ.BasisZ.AngleOnPlaneTo(axis, XYZ.BasisZ.CrossProduct(axis).Normalize());
                fra.Transform(Transform.CreateRotationAtPoint(XYZ.BasisZ.CrossProduct(axis).Normalize(), rangle, pt));
            }

            // Sweeps from angle 0 to ang in the rotated frame, so ang = 2π gives a full solid of
            // revolution.
            Solid so = GeometryCreationUtilities.CreateRevolvedGeometry(fra, new CurveLoop[] { cl }, 0, ang, op);
            return so;
        }

        /// <summary>
        /// Wraps CreateSweptBlendGeometry and reorders the arguments to the library's order of
        /// path, parameters, profiles, pairs and options. pos must give one path parameter for each
        /// loop in pf1.
        /// </summary>
        static GeometryObject CreateSweptBlendGeometry(Curve path, IList<CurveLoop> pf1, IList<double> pos, IList<ICollection<VertexPair>> pair, ElementId matid)
        {
            SolidOptions op = new SolidOptions(matid, ElementId.InvalidElementId);
            return GeometryCreationUtilities.CreateSweptBlendGeometry(path, pos, pf1, pair, op);
        }

        /// <summary>
        /// Adds a full circle of radius r about pt in the plane of xdir and ydir, as two
        /// semicircles from 0 to π and π to 2π. The result is a two-curve closed chain. xdir and
        /// ydir default to world X and Y.
        /// </summary>
        static void AppendCircleLoop(ref List<Curve> cvs, XYZ pt, double r, XYZ xdir = null, XYZ ydir = null)
        {
            if (xdir == null) xdir = XYZ.BasisX;
            if (ydir == null) ydir = XYZ.BasisY;
            Arc a1 = Arc.Create(pt, r, 0, Math.PI, xdir, ydir);
            Arc a2 = Arc.Create(pt, r, Math.PI, Math.PI * 2, xdir, ydir);
            cvs.Add(a1);
            cvs.Add(a2);
        }

        /// <summary>
        /// Adds four edges of a parallelogram with corner ori, running ori → ori+l·x → ori+l·x+w·y
        /// → ori+w·y → ori. The sides are unit directions scaled by l and w. It is a rectangle only
        /// when xdir and ydir are perpendicular.
        /// </summary>
        static void AppendRectLoop(ref List<Curve> cvs, XYZ ori, XYZ xdir, XYZ ydir, double l, double w)
        {
            XYZ pt1 = ori + xdir.Normalize() * l;
            XYZ pt2 = ori + xdir.Normalize() * l + ydir.Normalize() * w;
            XYZ pt3 = ori + ydir.Normalize() * w;

            cvs.Add(Line.CreateBound(ori, pt1));
            cvs.Add(Line.CreateBound(pt1, pt2));
            cvs.Add(Line.CreateBound(pt2, pt3));
            cvs.Add(Line.CreateBound(pt3, ori));
        }

        /// <summary>
        /// Joins each point to the next, giving Count-1 lines. The chain closes only if the caller
        /// repeats the first point at the end.
        /// </summary>
        static void AppendLinesLoop(ref List<Curve> cvs, IList<XYZ> pts)
        {
            for (int i = 0; i < pts.Count - 1; i++)
                cvs.Add(Line.CreateBound(pts[i], pts[i + 1]));
        }

        /// <summary>
        /// Turns a flagged vertex list into a curve chain. Flag 1 draws a line to the next vertex.
        /// Flag 2 draws an arc from this vertex to the one two ahead through the one in between,
        /// then skips the middle vertex. Flag 3 adds nothing. Flag 4 closes with a line to vertex 0
        /// and stops. Flag 5 closes with an arc to vertex 0 through the next vertex and stops.
        /// Example: flags v0:1, v1:2, v2:any, v3:1, v4:4 give line v0-v1, arc v1-v3 through v2,
        /// line v3-v4, and line v4-v0. If too few vertices remain, it returns the curves built so
        /// far.
        /// </summary>
        public static List<Curve> ConvertPolylineToCurve(List<EpProfileVertex> input)
        {
            List<Curve> cvs = new List<Curve>();
            int i = 0;
            while (i < input.Count)
            {
                int flag = input[i].flag;
                if (flag == 1)
                {

                    // add check next one is vertex or not

                    if (i + 1 == input.Count)
                        return cvs;

                    // A line goes from this vertex to the next, so the next vertex becomes the
                    // start of the following segment.
                    cvs.Add(Line.CreateBound(input[i].vertex, input[i + 1].vertex));
                }
                else if (flag == 2)
                {
                    // add check next two is vertex or not

                    if (i + 1 == input.Count || i + 2 == input.Count)
                        return cvs;

                    // Revit's Arc.Create takes both end points first and the point on the arc
                    // last. That is why the middle vertex i+1 is passed as the third argument.
                    cvs.Add(Arc.Create(input[i].vertex, input[i + 2].vertex, input[i + 1].vertex));
                    // This extra step, together with the i++ at the loop's end, moves i to the
                    // arc's end vertex. The mid vertex's own flag is never read.
                    i++;
                }
                else if (flag == 3)
                {
                    // nothing to do
                }
                else if (flag == 4)
                {
                    // Adds the closing line only when the last vertex differs from the first,
                    // because a zero-length line cannot be built.
                    if (!GeometryUtil.IsEqual(input[i].vertex,input[0].vertex))
                        cvs.Add(Line.CreateBound(input[i].vertex, input[0].vertex));

                    break;
                }
                else if (flag == 5)
                {
                    if (i + 1 == input.Count)
                        return cvs;

                    // The closing arc runs from this vertex back to vertex 0 through vertex i+1,
                    // and the loop then ends.
                    cvs.Add(Arc.Create(input[i].vertex, input[0].vertex, input[i + 1].vertex));
                    break;
                }
                i++;
            }
            return cvs;
        }

        /// <summary>
        /// Reads the material index from the second-to-last entry and the Document from the last
        /// entry of ps. Every converter follows this layout.
        /// </summary>
        public static ElementId GetMaterialId(List<object> ps)
        {
            return Elements.GetMaterialId((int)ps[ps.Count - 2], ps.Last() as Document);
        }

        /// <summary>
        /// Cylinder: ps[0] is one end centre, ps[1] the other end centre and ps[2] the radius. A
        /// circle perpendicular to the axis is extruded by the axis length. It returns null for a
        /// radius below 1e-6 or coincident ends.
        /// </summary>
        public static GeometryObject ConvertCynToRevitShape(List<object> ps)
        {
            List<Curve> cvs = new List<Curve>();
            XYZ originpt = ps[0] as XYZ;
            XYZ otherpt = ps[1] as XYZ;
            double r = (double)ps[2];
            if (r < 0.000001)
                return null;
            if (GeometryUtil.IsEqual(originpt, otherpt))
                return null;
            XYZ refdir = otherpt - originpt;
            XYZ xdir = null;
            XYZ ydir = null;
            // Builds an in-plane basis perpendicular to the axis so the circle lies across the
            // cylinder.
            GeometryUtil.GetXYByZ(ref xdir, ref ydir, refdir.Normalize());
            AppendCircleLoop(ref cvs, originpt, r, xdir, ydir);
            return CreateExtrusionGeometry(cvs, refdir.GetLength(), refdir.Normalize(), GetMaterialId(ps));
        }

        /// <summary>
        /// Box: ps[0] is a corner, ps[1] and ps[2] the base edge directions, and ps[3] packs
        /// length, width and height into X, Y and Z. The base rectangle is extruded along x×y.
        /// </summary>
        public static GeometryObject ConvertBoxToRevitShape(List<object> ps)
        {
            List<Curve> cvs = new List<Curve>();
            XYZ originpt = ps[0] as XYZ;
            XYZ xdir = ps[1] as XYZ;
            XYZ ydir = ps[2] as XYZ;
            XYZ size = ps[3] as XYZ;

            AppendRectLoop(ref cvs, originpt, xdir, ydir, size.X, size.Y);
            XYZ zdir = xdir.Normalize().CrossProduct(ydir.Normalize());
            // A negative height flips the extrusion side and uses its absolute value. Example:
            // size (2,3,-4) extrudes the 2×3 base 4 units along -(x×y).
            if (size.Z < 0)
                zdir = -zdir;
            return CreateExtrusionGeometry(cvs, Math.Abs(size.Z), zdir, GetMaterialId(ps));
        }

        /// <summary>
        /// Cone frustum: ps[0] and ps[1] are the bottom and top centres, and ps[2] and ps[3] their
        /// radii. It lofts between two circles that share one in-plane basis, so their seams line
        /// up.
        /// </summary>
        public static GeometryObject ConvertConeToRevitShape(List<object> ps)
        {

            XYZ bottompt = ps[0] as XYZ;
            XYZ toppt = ps[1] as XYZ;
            double bottomr = (double)ps[2];
            double topr = (double)ps[3];
            if (GeometryUtil.IsEqual(bottomr, 0) && GeometryUtil.IsEqual(topr, 0))
                return null;
            if (GeometryUtil.IsEqual(bottompt, toppt))
                return null;
            // A loft needs two real loops, so a zero radius at one end is replaced by a circle of
            // radius 0.001 instead of a point. When both radii are zero, the shape is rejected
            // just above.
            if (GeometryUtil.IsEqual(bottomr, 0))
                bottomr = 0.001;
            if (GeometryUtil.IsEqual(topr, 0))
                topr = 0.001;
            List<Curve> cvs1 = new List<Curve>();
            List<Curve> cvs2 = new List<Curve>();
            XYZ xdir = null;
            XYZ ydir = null;
            GeometryUtil.GetXYByZ(ref xdir, ref ydir, (toppt - bottompt).Normalize());
            AppendCircleLoop(ref cvs1, bottompt, bottomr, xdir, ydir);
            AppendCircleLoop(ref cvs2, toppt, topr, xdir, ydir);
            return CreateLoftGeometry(cvs1, cvs2, GetMaterialId(ps));
        }

        /// <summary>
        /// Finds the depth below the top of an ellipse with horizontal semi-axis B and vertical
        /// semi-axis A, at horizontal distance R: A − (A/B)·√(B²−R²). Example: A=2, B=5, R=3 gives
        /// √16=4 and 2−0.4·4 = 0.4. When R ≥ B the root is clamped to 0, so the result is A. B must
        /// not be 0.
        /// </summary>
        public static double GetOvalHeight(double A, double B, double R)
        {
            double c = B * B - R * R;
            if (c < 0)
                c = 0;
            return A - A / B * Math.Sqrt(c);
        }

        /// <summary>
        /// Oval head: ps[0] is the origin, ps[1] and ps[2] the semi-axes A and B, ps[3] a radius
        /// used to derive the height, and ps[4] the axis. A closed quarter-ellipse region is
        /// revolved a full turn about the axis. It returns null if A, B or the radius is zero.
        /// </summary>
        public static GeometryObject ConvertOvalToRevitShape(List<object> ps)
        {
            XYZ origin = ps[0] as XYZ;
            double axisA = (double)ps[1];
            if (GeometryUtil.IsEqual(axisA, 0))
                return null;
            double axisB = (double)ps[2];
            if (GeometryUtil.IsEqual(axisB, 0))
                return null;
            double minradius = (double)ps[3];
            if (GeometryUtil.IsEqual(minradius, 0))
                return null;
            XYZ dir = ps[4] as XYZ;
            dir = dir.Normalize();
            double axisC = GetOvalHeight(axisA, axisB, minradius);
            XYZ xdir = null;
            XYZ ydir = null;
            GeometryUtil.GetXYByZ(ref xdir, ref ydir, dir);
            xdir = xdir.Normalize();
            ydir = ydir.Normalize();

            double sangle = 0;
            double eangle = Math.PI / 2;
            // The quarter ellipse is built about world X and Z at the origin, before any rotation.
            // Its endpoints at parameters π/2 and 0 are then joined to the origin by the two lines
            // below to close the region.
            Curve reso = GeometryUtil.CreateEllipse(origin, axisB, axisC, XYZ.BasisX, XYZ.BasisZ, sangle, eangle);
            Curve line1 = Line.CreateBound(reso.Evaluate(Math.PI / 2, false), origin);
            Curve line2 = Line.CreateBound(origin, reso.Evaluate(0, false));
            Transform t = Transform.Identity;
            double rangle = 0;
            // make revolve on XoY plane
            if (!GeometryUtil.IsParallel(dir, XYZ.BasisZ))
            {
                rangle = XYZ.BasisZ.AngleOnPlaneTo(dir, XYZ.BasisZ.CrossProduct(dir).Normalize());
                // This is the same Z-to-axis rotation that CreateRevolveGeometry applies to its
                // frame. Turning the profile by it keeps the profile in a plane containing the
                // revolve axis.
                t = Transform.CreateRotationAtPoint(XYZ.BasisZ.CrossProduct(dir).Normalize(), rangle, origin);
            }
            return CreateRevolveGeometry(new List<Curve> { line1.CreateTransformed(t), line2.CreateTransformed(t), reso.CreateTransformed(t) }, dir, origin, Math.PI * 2, GetMaterialId(ps));
        }

        /// <summary>
        /// Regular prism: ps[0] and ps[1] are the bottom and top centres, ps[2] a bottom vertex and
        /// ps[3] the side count. The polygon's circumradius is the vertex-to-centre distance, and
        /// the polygon is extruded along the centre axis.
        /// </summary>
        public static GeometryObject ConvertPrismToRevitShape(List<object> ps)
        {
            XYZ bottompt = ps[0] as XYZ;
            XYZ toppt = ps[1] as XYZ;
            XYZ bottompt1 = ps[2] as XYZ;
            int num = (int)ps[3];
            double radius = bottompt1.DistanceTo(bottompt);
            List<Curve> cvs = new List<Curve>();
            List<XYZ> pts = new List<XYZ>();
            XYZ dir = (toppt - bottompt).Normalize();
            XYZ dir1 = (bottompt1 - bottompt).Normalize();
            // Rotating a direction vector, not a point, so a rotation through the world origin is
            // enough. Each step adds 2π/num.
            Transform t = Transform.CreateRotation(dir, Math.PI * 2 / num);
            // num+1 points are produced, and the last lands on the first after a full turn, which
            // closes the polygon. Example: num=4 places points at 90°, 180°, 270°, 360° and 450°
            // relative to ps[2], giving four edges.
            for (int i = 0; i <= num; i++)
            {
                dir1 = t.OfVector(dir1).Normalize();
                pts.Add(bottompt + radius * dir1);
            }
            for (int i = 0; i < pts.Count - 1; i++)
            {
                cvs.Add(Line.CreateBound(pts[i], pts[i + 1]));
            }
            return CreateExtrusionGeometry(cvs, toppt.DistanceTo(bottompt), dir, GetMaterialId(ps));
        }

        /// <summary>
        /// Revolve: ps[0] is the flagged profile, ps[1] a point on the axis, ps[2] the axis
        /// direction and ps[3] the sweep angle in radians. The profile is given as if the axis were
        /// world Z, then turned onto the real axis before revolving.
        /// </summary>
        public static GeometryObject ConvertRevolveToRevitShape(List<object> ps)
        {

            List<EpProfileVertex> pvs = ps[0] as List<EpProfileVertex>;
            XYZ ori = ps[1] as XYZ;
            XYZ zdir = ps[2] as XYZ;
            double radiusAngle = (double)ps[3];
            Transform t = Transform.Identity;
            // make revolve on XoY plane
            double rangle = 0;
            if (!GeometryUtil.IsParallel(zdir, XYZ.BasisZ))
            {
                rangle = XYZ.BasisZ.AngleOnPlaneTo(zdir, XYZ.BasisZ.CrossProduct(zdir).Normalize());
                t = Transform.CreateRotationAtPoint(XYZ.BasisZ.CrossProduct(zdir).Normalize(), rangle, ori);
            }
            // Each profile curve is turned by the same rotation that CreateRevolveGeometry
            // recomputes for its frame. Profile and axis therefore stay in the same relative
            // position.
            IList<Curve> cvs = ConvertPolylineToCurve(pvs);
            for (int i = 0; i < cvs.Count; i++)
            {
                cvs[i]= cvs[i].CreateTransformed(t);
            }
            return CreateRevolveGeometry(cvs,zdir,ori,radiusAngle,GetMaterialId(ps));
        }
        /// <summary>
        /// Holds the corners of one side face of a saddle plus the three points of its arc. flag is
        /// true when the arc spans the whole top edge.
        /// </summary>
        struct SideFace{
            public XYZ originPt;
            public XYZ vertexHeight;
            public XYZ vertexWidth;
            public XYZ vertexRemain;
            public XYZ nearArcPt;
            public XYZ farArcPt;
            public XYZ midArcPt;
            public bool flag; 
        }

        /// <summary>
        /// Computes the saddle's side face in the plane of the length direction and the height
        /// direction, where height is width×length. ps[4] is the length, ps[5] the height and ps[6]
        /// the arc radius. The arc is cut down into the top edge.
        /// </summary>
        static SideFace GetSaddleFaceInfo(List<object> ps)
        {
            XYZ origin = ps[0] as XYZ;
            XYZ widthDir = ps[1] as XYZ;
            XYZ lengthDir = ps[2] as XYZ;
            double widthLen = (double)ps[3];
            double lengthLen = (double)ps[4];
            double heightLen = (double)ps[5];
            double heightR = (double)ps[6];
            XYZ normalizeWidth = widthDir.Normalize();
            XYZ normalizeLength = lengthDir.Normalize();
            XYZ normalizeHeight = normalizeWidth.CrossProduct(normalizeLength).Normalize();

            SideFace sf = new SideFace();
            
            // side face Founded by four pts
            sf.originPt = origin;
            sf.vertexWidth = origin + normalizeLength * lengthLen;
            sf.vertexHeight = origin + normalizeHeight * heightLen;
            sf.vertexRemain = origin + normalizeLength * lengthLen + normalizeHeight * heightLen;
            
            // calculate nearArcPt, farArcPt, midArcPt
            if (lengthLen > heightR * 2)
            {
                // When the top edge is longer than the diameter, the arc is a semicircle centred
                // on the edge, with equal flat parts on each side. Example: length 10, radius 3
                // gives remain 2. The arc runs from 2 to 8 along the edge and dips 3 below it at
                // 5.
                double remainLen = (lengthLen - heightR * 2) / 2;
                sf.nearArcPt = sf.vertexHeight + normalizeLength * remainLen ;
                sf.farArcPt = sf.vertexHeight + normalizeLength * (lengthLen - remainLen);
                XYZ p1 = sf.vertexHeight + normalizeLength * (remainLen + heightR);
                sf.midArcPt = p1 - normalizeHeight * heightR;
                sf.flag = false;
            }
            else
            {
                // Otherwise the arc spans the whole top edge, and its mid point sinks by the
                // circle's sagitta, R − √(R² − (L/2)²). Example: L=6, R=5 gives 5−4 = 1. This
                // branch only runs when L ≤ 2R, so the root stays real.
                sf.nearArcPt = sf.vertexHeight;
                sf.farArcPt = sf.vertexRemain;
                double remainLen = lengthLen / 2;
                XYZ p1 = sf.vertexHeight + normalizeLength * remainLen;
                sf.midArcPt = p1 - normalizeHeight * (heightR - Math.Sqrt(heightR * heightR - remainLen * remainLen));
                sf.flag = true;
            }
            return sf;

        }

        /// <summary>
        /// Saddle: traces the side face as origin → far bottom corner → far top corner → arc → near
        /// top corner → origin, then extrudes that profile by ps[3] along normalized ps[1].
        /// </summary>
        public static GeometryObject ConvertSaddleToRevitShape(List<object> ps)
        {
            SideFace sf= GetSaddleFaceInfo(ps);
            List<Curve> cvs = new List<Curve>();
            XYZ normalizeHeight = ps[1] as XYZ;
            double widthLen = (double)ps[3];
            double lengthLen = (double)ps[4];
            double heightLen = (double)ps[5];
            double heightR = (double)ps[6];
            cvs.Add(Line.CreateBound(sf.originPt, sf.vertexWidth));
            cvs.Add(Line.CreateBound(sf.vertexWidth, sf.vertexRemain));
            // In the full-width case the arc ends coincide with the top corners. These connecting
            // lines are skipped there, since a zero-length line cannot be built.
            if (!sf.vertexRemain.IsAlmostEqualTo(sf.farArcPt))
                cvs.Add(Line.CreateBound(sf.vertexRemain, sf.farArcPt));
            cvs.Add(Arc.Create(sf.farArcPt, sf.nearArcPt, sf.midArcPt));
            if (!sf.nearArcPt.IsAlmostEqualTo(sf.vertexHeight))
                cvs.Add(Line.CreateBound(sf.nearArcPt, sf.vertexHeight));
            cvs.Add(Line.CreateBound(sf.vertexHeight, sf.originPt));

            return CreateExtrusionGeometry(cvs, widthLen, normalizeHeight.Normalize(), GetMaterialId(ps));

        }

        /// <summary>
        /// Sloped-cut cylinder: ps[0] and ps[1] are the axis ends, ps[2] the normal of the cut
        /// plane through the top end, and ps[3] the radius. A plain cylinder is extruded and then
        /// trimmed by that plane.
        /// </summary>
        public static GeometryObject ConvertScylinderToRevitShape(List<object> ps)
        {
            XYZ bottompt = ps[0] as XYZ;
            XYZ toppt = ps[1] as XYZ;
            XYZ dir = ps[2] as XYZ;
            double r = (double)ps[3];
            List<Curve> cvs1 = new List<Curve>();
            List<Curve> cvs2 = new List<Curve>();
            XYZ xdir = null;
            XYZ ydir = null;
            XYZ dir1 = (toppt - bottompt).Normalize();
            GeometryUtil.GetXYByZ(ref xdir, ref ydir, dir1);
            AppendCircleLoop(ref cvs1, bottompt, r, xdir, ydir);
            double ang = dir.AngleTo(dir1);
            // Extends the extrusion by r·|tan(ang)| beyond the top so the slanted plane through
            // toppt crosses solid material across the whole section. Example: r=1 and a 45° tilt
            // add 1 unit.
            double adjustLenth = Math.Abs(r / Math.Cos(ang));
            var sld = CreateExtrusionGeometry(cvs1, toppt.DistanceTo(bottompt) + adjustLenth * Math.Sin(ang), dir1, GetMaterialId(ps)) as Solid;
            // The plane normal is flipped depending on whether the tilt exceeds π/2, which sets
            // which side of the cut is removed. The solid is changed in place and returned.
            var plane = GeometryUtil.CreatePlane(toppt, ang > Math.PI / 2 ? dir : -dir);
            BooleanOperationsUtils.CutWithHalfSpaceModifyingOriginalSolid(sld, plane);

            return sld;
        }

        /// <summary>
        /// Sphere: ps[0] is the centre and ps[1] the radius. A half-disc made of the arc from the
        /// bottom pole to the top pole through the +X point, plus the closing line, is revolved a
        /// full turn about world Z.
        /// </summary>
        public static GeometryObject ConvertSphToRevitShape(List<object> ps)
        {
            XYZ origin = ps[0] as XYZ;
            double r = (double)ps[1];

            List<Curve> cvs = new List<Curve>();
            Arc arc = Arc.Create(origin - XYZ.BasisZ * r, origin + XYZ.BasisZ * r, origin + XYZ.BasisX * r);
            cvs.Add(arc);
            cvs.Add(Line.CreateBound(arc.GetEndPoint(1), arc.GetEndPoint(0)));
            return CreateRevolveGeometry(cvs, XYZ.BasisZ, origin, Math.PI * 2, GetMaterialId(ps));
        }

        /// <summary>
        /// Extruded polygon with holes: ps[0] is the outer flagged outline, ps[1] the hole
        /// outlines, ps[2] the extrusion direction and ps[3] the depth. All holes are merged into
        /// one solid, which is then subtracted from the outer extrusion.
        /// </summary>
        public static GeometryObject ConvertSpolygonToRevitShape(List<object> ps)
        {
            List<EpProfileVertex> majorpvs = ps[0] as List<EpProfileVertex>;
            List<List<EpProfileVertex>> minorpvs = ps[1] as List<List<EpProfileVertex>>;
            XYZ zdir = ps[2] as XYZ;
            double depth = (double)ps[3];
            var majorcvs = ConvertPolylineToCurve(majorpvs);
            var majorsolid = CreateExtrusionGeometry(majorcvs, depth, zdir, GetMaterialId(ps)) as Solid;
            Solid minorsolid = null;
            for (int i = 0; i < minorpvs.Count; i++)
            {
                var minorcvs = ConvertPolylineToCurve(minorpvs[i]);
                // The first hole becomes the accumulator, and each later hole is unioned into it
                // in place.
                if (minorsolid == null)

                    minorsolid = CreateExtrusionGeometry(minorcvs, depth, zdir,GetMaterialId(ps)) as Solid;
                else
                    BooleanOperationsUtils.ExecuteBooleanOperationModifyingOriginalSolid(minorsolid, CreateExtrusionGeometry(minorcvs, depth, zdir, GetMaterialId(ps)) as Solid, BooleanOperationsType.Union);
            }
            // With no holes the outer extrusion is returned untouched.
            if (minorsolid == null)
                return majorsolid;
            BooleanOperationsUtils.ExecuteBooleanOperationModifyingOriginalSolid(majorsolid, minorsolid, BooleanOperationsType.Difference);
            return majorsolid;
        }

        /// <summary>
        /// Square-to-circle transition: ps[0] is the rectangle corner, ps[1] the circle centre,
        /// ps[2] and ps[3] directions, ps[4] and ps[5] the rectangle sides and ps[6] the radius. It
        /// lofts from the rectangle to the circle.
        /// </summary>
        public static GeometryObject ConvertSqucirToRevitShape(List<object> ps)
        {
            XYZ p0 = ps[0] as XYZ;
            XYZ p1 = ps[1] as XYZ;
            XYZ xdir = ps[2] as XYZ;
            XYZ ydir = ps[3] as XYZ;
            double squlen = (double)ps[4];
            double squw = (double)ps[5];
            double circler = (double)ps[6];
            List<Curve> cvs1 = new List<Curve>();
            List<Curve> cvs2 = new List<Curve>();
            // Both profiles lie in the plane of xdir and y×x, so they face the same way for the
            // loft. The rectangle is anchored at its corner p0, while the circle is centred at p1.
            XYZ zdir = ydir.CrossProduct(xdir).Normalize();
            AppendRectLoop(ref cvs1, p0, xdir.Normalize(), zdir, squlen, squw);
            AppendCircleLoop(ref cvs2, p1, circler, xdir.Normalize(), zdir);
            return CreateLoftGeometry(cvs1, cvs2, GetMaterialId(ps));
        }

        /// <summary>
        /// Rectangular frustum: ps[4] through ps[7] give the bottom and top rectangle lengths and
        /// widths, and ps[8] and ps[9] are offsets used to place the top centre. It lofts between
        /// the two rectangles.
        /// </summary>
        public static GeometryObject ConvertSquconeToRevitShape(List<object> ps)
        {
            XYZ bottompt = ps[0] as XYZ;
            XYZ xdir = ps[1] as XYZ;
            XYZ ydir = ps[2] as XYZ;
            XYZ toppt = ps[3] as XYZ;

            double botl = (double)ps[4];
            double botw = (double)ps[5];
            double topl = (double)ps[6];
            double topw = (double)ps[7];
            double distance_x = (double)ps[8];
            double distance_y = (double)ps[9];

            xdir =xdir.Normalize();
            ydir =ydir.Normalize();
            
            XYZ zdir=ydir.CrossProduct(xdir);

            XYZ newtoppt = bottompt + ydir * distance_x + toppt * distance_y;
            List<Curve> cvs1 = new List<Curve>();
            List<Curve> cvs2 = new List<Curve>();
            // Each rectangle is centred on its point by stepping back half its length along xdir
            // and half its width along zdir before the corner-based AppendRectLoop.
            AppendRectLoop(ref cvs1, bottompt-xdir*botl/2-zdir*botw/2, xdir, zdir, botl, botw);
            AppendRectLoop(ref cvs2, newtoppt - xdir * topl / 2 - zdir * topw / 2, xdir, zdir, topl, topw);
            return CreateLoftGeometry(cvs1, cvs2, GetMaterialId(ps));
        }

        /// <summary>
        /// Rectangular-section torus segment: ps[0] is the centre of the path circle, ps[1] the
        /// path start point, ps[2] the rotation axis and ps[3] the sweep angle. ps[4] to ps[7] give
        /// the start and end section sizes. The section is swept along the arc while it blends
        /// between the two rectangles.
        /// </summary>
        public static GeometryObject ConvertSqutorusToRevitShape(List<object> ps)
        {
            XYZ bottompt = ps[0] as XYZ;
            XYZ innerpt = ps[1] as XYZ;
            XYZ ydir = ps[2] as XYZ;
            double sweepangle = (double)ps[3];
            double innerl = (double)ps[4];
            double innerw = (double)ps[5];
            double outerl = (double)ps[6];
            double outerw = (double)ps[7];

            // Each section size must be smaller than the path radius (the start-to-centre
            // distance). Otherwise the shape is rejected with null.
            if (innerpt.DistanceTo(bottompt) < innerl || GeometryUtil.IsEqual(innerl, innerpt.DistanceTo(bottompt)))
                return null;
            if (innerpt.DistanceTo(bottompt) < outerl || GeometryUtil.IsEqual(outerl, innerpt.DistanceTo(bottompt)))
                return null;
            if (innerpt.DistanceTo(bottompt) < innerw || GeometryUtil.IsEqual(innerw, innerpt.DistanceTo(bottompt)))
                return null;
            if (innerpt.DistanceTo(bottompt) < outerw || GeometryUtil.IsEqual(outerw, innerpt.DistanceTo(bottompt)))
                return null;
            ydir = ydir.Normalize();
            
            if (sweepangle < Math.PI * 2)
            {
                // Three points (start, half-sweep, full-sweep) define the path arc, because
                // Arc.Create needs a point on the arc.
                XYZ outerpt = Transform.CreateRotationAtPoint(ydir, sweepangle / 2, bottompt).OfPoint(innerpt);
                XYZ outerpt2 = Transform.CreateRotationAtPoint(ydir, sweepangle, bottompt).OfPoint(innerpt);

                Curve arc1 = Arc.Create(innerpt, outerpt2, outerpt);
                // The endpoints are read back from the arc so each profile sits exactly on the
                // path's ends.
                innerpt = arc1.GetEndPoint(0);
                outerpt2 = arc1.GetEndPoint(1);
                XYZ xdir1 =(innerpt -bottompt).Normalize();
                XYZ xdir2 =(outerpt2 - bottompt).Normalize();
                List<CurveLoop> cls = new List<CurveLoop>();
                List<double> ends = new List<double>();

                
                List<Curve> cvs1 = new List<Curve>();
                List<Curve> cvs2 = new List<Curve>();

                // Each rectangle is centred on its path end and lies in the plane of the radial
                // direction and the axis, so it stands across the path.
                AppendRectLoop(ref cvs1, innerpt - xdir1 * innerl / 2 - ydir * innerw / 2, xdir1, ydir, innerl, innerw);
                AppendRectLoop(ref cvs2, outerpt2 - xdir2 * outerl / 2 - ydir * outerw / 2, xdir2, ydir, outerl, outerw);
                cls.Add(CurveLoop.Create(cvs1));
                cls.Add(CurveLoop.Create(cvs2));
                ends.Add(arc1.GetEndParameter(0));
                ends.Add(arc1.GetEndParameter(1));
                return CreateSweptBlendGeometry(arc1, cls,ends, null, GetMaterialId(ps));
            }
            else
            {
                // A full turn cannot be one three-point arc because its ends would coincide. It is
                // split into two half arcs, 0→π through π/2 and π→2π through 3π/2, which are
                // joined later.
                XYZ outerpt = Transform.CreateRotationAtPoint(ydir, sweepangle / 4, bottompt).OfPoint(innerpt);
                XYZ outerpt2 = Transform.CreateRotationAtPoint(ydir, sweepangle / 2, bottompt).OfPoint(innerpt);
                XYZ outerpt3 = Transform.CreateRotationAtPoint(ydir, sweepangle / 4 *3, bottompt).OfPoint(innerpt);


                // Returns null if any two of the rotated points coincide, which would leave an arc
                // undefined.
                if (GeometryUtil.IsEqual(outerpt, outerpt2) || GeometryUtil.IsEqual(outerpt, outerpt3) || GeometryUtil.IsEqual(outerpt2, outerpt3))
                    return null;

                Curve arc1 = Arc.Create(innerpt, outerpt2, outerpt);
                Curve arc2 = Arc.Create(outerpt2, innerpt, outerpt3);

                innerpt = arc1.GetEndPoint(0);
                outerpt2 = arc1.GetEndPoint(1);
                XYZ xdir1 =(innerpt -bottompt).Normalize();
                XYZ xdir2 =(outerpt2 - bottompt).Normalize();
                List<CurveLoop> cls = new List<CurveLoop>();
                List<double> ends = new List<double>();

                
                List<Curve> cvs1 = new List<Curve>();
                List<Curve> cvs2 = new List<Curve>();

                AppendRectLoop(ref cvs1, innerpt - xdir1 * innerl / 2 - ydir * innerw / 2, xdir1, ydir, innerl, innerw);
                // The seam section uses the average of the two sizes, since outer − (outer −
                // inner)/2 = (outer + inner)/2. Example: inner 2 and outer 4 give 3, so the first
                // half blends 2→3 and the second 3→4.
                AppendRectLoop(ref cvs2, outerpt2 - xdir2 *  (outerl-(outerl-innerl)/2) /2 - ydir * (outerw - (outerw-innerw)/2) /2, xdir2, ydir, outerl - (outerl - innerl) / 2, outerw - (outerw - innerw) / 2);
                cls.Add(CurveLoop.Create(cvs1));
                cls.Add(CurveLoop.Create(cvs2));
                ends.Add(arc1.GetEndParameter(0));
                ends.Add(arc1.GetEndParameter(1));
                Solid so1 = CreateSweptBlendGeometry(arc1, cls, ends, null, GetMaterialId(ps)) as Solid;
                // The lists are cleared and reused for the second half. CurveLoop.Create builds
                // new loops, so so1 is not affected.
                cvs1.Clear();
                cvs2.Clear();
                cls.Clear();
                ends.Clear();

                innerpt = arc2.GetEndPoint(0);
                outerpt2 = arc2.GetEndPoint(1);
                xdir1 =(innerpt -bottompt).Normalize();
                xdir2 =(outerpt2 - bottompt).Normalize();

                AppendRectLoop(ref cvs1, innerpt - xdir1 * (outerl - (outerl - innerl) / 2) / 2 - ydir * (outerw - (outerw - innerw) / 2) / 2, xdir1, ydir, outerl - (outerl - innerl) / 2, outerw - (outerw - innerw) / 2);
                AppendRectLoop(ref cvs2, outerpt2 - xdir2 * outerl / 2 - ydir * outerw / 2, xdir2, ydir, outerl, outerw);
                cls.Add(CurveLoop.Create(cvs1));
                cls.Add(CurveLoop.Create(cvs2));
                ends.Add(arc2.GetEndParameter(0));
                ends.Add(arc2.GetEndParameter(1));
                Solid so2 = CreateSweptBlendGeometry(arc2, cls, ends, null, GetMaterialId(ps)) as Solid;

                // The second half is merged into so1 in place, and so1 becomes the result.
                BooleanOperationsUtils.ExecuteBooleanOperationModifyingOriginalSolid(so1, so2, BooleanOperationsType.Union);
                return so1;


            }
        }

        /// <summary>
        /// Circular-section torus segment: the same layout and split as the rectangular version,
        /// with start and end radii in ps[4] and ps[5]. Circles are swept along the path arc,
        /// blending from one radius to the other.
        /// </summary>
        public static GeometryObject ConvertTorusToRevitShape(List<object> ps)
        {
            XYZ bottompt = ps[0] as XYZ;
            XYZ innerpt = ps[1] as XYZ;
            XYZ ydir = ps[2] as XYZ;
            double sweepangle = (double)ps[3];
            double innerr = (double)ps[4];
            double outerr = (double)ps[5];
            if (innerpt.DistanceTo(bottompt) < innerr || GeometryUtil.IsEqual(innerr, innerpt.DistanceTo(bottompt)))
                return null;
            if (innerpt.DistanceTo(bottompt) < outerr || GeometryUtil.IsEqual(outerr, innerpt.DistanceTo(bottompt)))
                return null;
         
            ydir = ydir.Normalize();
            
            if (sweepangle < Math.PI * 2)
            {
                XYZ outerpt = Transform.CreateRotationAtPoint(ydir, sweepangle / 2, bottompt).OfPoint(innerpt);
                XYZ outerpt2 = Transform.CreateRotationAtPoint(ydir, sweepangle, bottompt).OfPoint (innerpt);

                // Any exception while building the partial sweep gives null instead of
                // propagating.
                try
                {
                    Curve arc1 = Arc.Create(innerpt, outerpt2, outerpt);
                    innerpt = arc1.GetEndPoint(0);
                    outerpt2 = arc1.GetEndPoint(1);
                    XYZ xdir1 = (innerpt - bottompt).Normalize();
                    XYZ xdir2 = (outerpt2 - bottompt).Normalize();
                    List<CurveLoop> cls = new List<CurveLoop>();
                    List<double> ends = new List<double>();


                    List<Curve> cvs1 = new List<Curve>();
                    List<Curve> cvs2 = new List<Curve>();

                    AppendCircleLoop(ref cvs1, innerpt, innerr, xdir1, ydir);
                    AppendCircleLoop(ref cvs2, outerpt2, outerr, xdir2, ydir);
                    cls.Add(CurveLoop.Create(cvs1));
                    cls.Add(CurveLoop.Create(cvs2));
                    ends.Add(arc1.GetEndParameter(0));
                    ends.Add(arc1.GetEndParameter(1));
                    return CreateSweptBlendGeometry(arc1, cls, ends, null, GetMaterialId(ps));
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                XYZ outerpt = Transform.CreateRotationAtPoint(ydir, sweepangle / 4, bottompt).OfPoint(innerpt);
                XYZ outerpt2 = Transform.CreateRotationAtPoint(ydir, sweepangle / 2, bottompt).OfPoint(innerpt);
                XYZ outerpt3 = Transform.CreateRotationAtPoint(ydir, sweepangle / 4 * 3, bottompt).OfPoint(innerpt);

                Curve arc1 = Arc.Create(innerpt, outerpt2, outerpt);
                Curve arc2 = Arc.Create(outerpt2, innerpt, outerpt3);
                List<CurveLoop> cls = new List<CurveLoop>();
                List<double> ends = new List<double>();


                List<Curve> cvs1 = new List<Curve>();
                List<Curve> cvs2 = new List<Curve>();

                innerpt = arc1.GetEndPoint(0);
                outerpt2 = arc1.GetEndPoint(1);
                XYZ xdir1 = (innerpt - bottompt).Normalize();
                XYZ xdir2 = (outerpt2 - bottompt).Normalize();
                AppendCircleLoop(ref cvs1, innerpt, innerr, xdir1, ydir);
                // The seam circle uses the mean radius (inner + outer)/2, so the two halves meet
                // with matching sections.
                AppendCircleLoop(ref cvs2, outerpt2, outerr - (outerr - innerr) / 2, xdir2, ydir);
                cls.Add(CurveLoop.Create(cvs1));
                cls.Add(CurveLoop.Create(cvs2));
                ends.Add(arc1.GetEndParameter(0));
                ends.Add(arc1.GetEndParameter(1));
                Solid so1 = CreateSweptBlendGeometry(arc1, cls, ends, null, GetMaterialId(ps)) as Solid;
                cvs1.Clear();
                cvs2.Clear();
                cls.Clear();
                ends.Clear();

                innerpt = arc2.GetEndPoint(0);
                outerpt2 = arc2.GetEndPoint(1);
                xdir1 = (innerpt - bottompt).Normalize();
                xdir2 = (outerpt2 - bottompt).Normalize();

                AppendCircleLoop(ref cvs1, innerpt, outerr - (outerr - innerr) / 2, xdir1, ydir);
                AppendCircleLoop(ref cvs2, outerpt2, outerr, xdir2, ydir);
                cls.Add(CurveLoop.Create(cvs1));
                cls.Add(CurveLoop.Create(cvs2));
                ends.Add(arc2.GetEndParameter(0));
                ends.Add(arc2.GetEndParameter(1));
                Solid so2 = CreateSweptBlendGeometry(arc2, cls, ends, null, GetMaterialId(ps)) as Solid;

                BooleanOperationsUtils.ExecuteBooleanOperationModifyingOriginalSolid(so1, so2, BooleanOperationsType.Union);
                return so1;


            }
        }

        /// <summary>
        /// Wedge: ps[0], ps[1] and ps[2] are the triangle's corners and ps[3] a signed thickness.
        /// The triangle is extruded |width| along the normal of its plane, on the side given by the
        /// sign.
        /// </summary>
        public static GeometryObject ConvertWedgeToRevitShape(List<object> ps)
        {
            XYZ bottompt = ps[0] as XYZ;
            XYZ toppt = ps[1] as XYZ;
            XYZ midpt = ps[2] as XYZ;
            double width = (double)ps[3];
            XYZ dir1 = (toppt - bottompt).Normalize();
            XYZ dir2 = (midpt - bottompt).Normalize();
            XYZ normalz= dir1.CrossProduct(dir2);
            List<Curve> cvs = new List<Curve>();
            // The first point is repeated at the end so AppendLinesLoop closes the triangle.
            AppendLinesLoop(ref cvs, new List<XYZ> { toppt, bottompt, midpt, toppt});
            return CreateExtrusionGeometry(cvs, Math.Abs(width), width < 0 ? -normalz : normalz, GetMaterialId(ps));
        }


        /// <summary>
        /// Maps a type code to its converter. Paired codes share one converter, and unknown codes
        /// return null. Converters also return null on degenerate parameters, so callers must
        /// handle a null result.
        /// </summary>
        public static GeometryObject ConvertEpPrimToRevitShapeEntry(int type, List<object> ps)
        {
            switch (type)
            {
                case 0: return ConvertCynToRevitShape(ps);
                case 1:
                case 2: return ConvertBoxToRevitShape(ps);
                case 3:
                case 4: return ConvertConeToRevitShape(ps);
                case 5: return ConvertOvalToRevitShape(ps);
                case 6:
                case 7: return ConvertPrismToRevitShape(ps);
                case 8: return ConvertRevolveToRevitShape(ps);
                case 9: return ConvertSaddleToRevitShape(ps);
                case 10: return ConvertScylinderToRevitShape(ps);
                case 11: return ConvertSphToRevitShape(ps);
                case 12: return ConvertSpolygonToRevitShape(ps);
                case 13: return ConvertSqucirToRevitShape(ps);
                case 14: return ConvertSquconeToRevitShape(ps);
                case 15:
                case 16: return ConvertSqutorusToRevitShape(ps);
                case 17:
                case 18: return ConvertTorusToRevitShape(ps);
                case 19: return ConvertWedgeToRevitShape(ps);
                default:
                    return null;
            }
        }
    }
}
