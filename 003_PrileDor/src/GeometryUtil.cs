/*
 * Collects Revit geometry helpers: tolerance tests on vectors and curves, measurements of floor
 * faces and stair runs, and conversion of an element's solid faces into EpPrimary records.
 * GetElementEpPrimary fetches the element geometry with active-view options and gathers end planes
 * of cylindrical faces. It then walks solids and geometry instances, sends each face to a
 * type-specific converter through ConvertFaceToEpPrimaryByType, and removes duplicate records.
 * Geometry read from a symbol carries a GiTransform built from the instance transform, while
 * solids held directly get a default one. GetElementEpPolyface instead wraps every face as an
 * unanalysed record, raising the detail level until something is found.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using static PrileDor.Elements;
using static PrileDor.GeometryUtil;
namespace PrileDor
{
    /// <summary>
    /// Holds only static members, and its single piece of shared state is GlobalLogControl. All
    /// results travel through return values, ref parameters, and the caller's lists and
    /// dictionaries.
    /// </summary>
    class GeometryUtil
    {

        /// <summary>
        /// Passed as the log flag to many LogInfo calls inside the converters, so while it is false
        /// those diagnostics print nothing. It works independently of the per-call log argument,
        /// which gates a separate set of messages.
        /// </summary>
        public static bool GlobalLogControl = false;
        #region 基本几何辅助函数
        /// <summary>
        /// Writes a newline and then the ToString text of every entry through LogInfo with the flag
        /// forced to true, so it always logs; a null entry throws at ToString.
        /// </summary>
        public static void LogObjectArr(Object[] ps)
        {
            foreach(Object o in ps)
            {
                LogInfo(true,"\n");
                LogInfo(true,o.ToString());
            }
        }
        /// <summary>
        /// Casts with as, so the caller must pass an Arc; LogCurve does this after its type test.
        /// The center and radius go through the Utils conversions, the normal is printed unchanged,
        /// and then every tessellated point is printed in converted form.
        /// </summary>
        private static void LogArc(Curve c)
        {
            Arc arc = c as Arc;
            Log.LogStr("---ARC---");
            Log.LogStr(Utils.ConvertRevitInternalPointToCad(arc.Center).ToString());
            Log.LogStr(Utils.ConvertRevitInternalValToCad(arc.Radius).ToString());
            Log.LogStr(arc.Normal.ToString());
            IList<XYZ> pts = c.Tessellate();
            foreach(XYZ p in pts)
                LogInfo(true,"pt:" + Utils.ConvertRevitInternalPointToCad(p).ToString());
        }
        /// <summary>
        /// Prints both endpoints through the point conversion and the direction unchanged, since a
        /// unit direction needs no coordinate conversion.
        /// </summary>
        private static void LogLine(Curve c)
        {
            Line line = c as Line;
            Log.LogStr("---LINE---");
            Log.LogStr(Utils.ConvertRevitInternalPointToCad(line.GetEndPoint(0)).ToString());
            Log.LogStr(Utils.ConvertRevitInternalPointToCad(line.GetEndPoint(1)).ToString());
            Log.LogStr(line.Direction.ToString());
            
        }
        private static void LogCurve(Curve c)
        {
            // Lines and arcs get their dedicated dumps; any other curve type falls back to its
            // tessellated points, which are printed without conversion.
            if(c is Line) LogLine(c);
            else if(c is Arc) LogArc(c);
            else
            {
                var pts = c.Tessellate();
                foreach(XYZ p in pts)
                    LogInfo(true,"pt:" + p);
            }
        }
        private static void LogCurveLoop(CurveLoop loops)
        {
            double ret = 0;
            // The callback always returns false, so IteratorCurveloop visits and logs every curve
            // of the loop.
            IteratorCurveloop(loops,(c) =>
            {
                LogCurve(c);
                return false;
            });
        }
        /// <summary>
        /// Each LogInfo overload takes the flag first, so callers can pass GlobalLogControl or
        /// their own log argument inline instead of wrapping every call in an if.
        /// </summary>
        public static void LogInfo(bool log,string text)
        {
            if(log)
                Log.LogStr(text);
        }
        public static void LogInfo(bool log,CurveLoop cv)
        {
            if(log)
                LogCurveLoop(cv);
        }
        public static void LogInfo(bool log,Curve c)
        {
            if(log)
                LogCurve(c);
        }
        public static void LogInfo(bool log,Line l)
        {
            if(log)
                LogLine(l);
        }
        public static void LogInfo(bool log,Arc l)
        {
            if(log)
                LogArc(l);
        }
        //右手螺旋定则确定第一个点和第二个点的边缘方向，se1叉乘se2
        public static bool IsInPlane(XYZ p1,XYZ p2,XYZ p3,XYZ pt)
        {
            // The plane normal comes from edges p1→p2 and p2→p3, and the test normal from the
            // triangle p1, p2, pt; pt counts as coplanar when the two normals are parallel in
            // either sense. Example: p1 (0,0,0), p2 (1,0,0), p3 (1,1,0) give normal (0,0,1). Then
            // pt (2,3,0) gives st1 (2,3,0), st2 (1,3,0) and cross product (0,0,3), so the result
            // is true.
            var se1 = p2 - p1;
            var se2 = p3 - p2;
            var ndir = (se1.CrossProduct(se2)).Normalize();//平面的法向量
            var st1 = pt - p1;
            var st2 = pt - p2;

            var tsdir = st1.CrossProduct(st2).Normalize();//任意点构成的法向量

            return IsParallel(ndir,tsdir);
        }
        public static bool IsParallel(XYZ r,XYZ l)
        {
            // Both vectors are normalized, and the absolute dot product must lie within 0.000001
            // of 1, so opposite directions count as parallel. Example: (1,0,0) and (-2,0,0) give
            // dot -1, absolute value 1, so the result is true.
            return Math.Abs(Math.Abs(r.Normalize().DotProduct(l.Normalize())) - 1.0) < 0.000001;

        }
        public static bool IsEqual(double l,double r)
        {
            // Uses an absolute tolerance of 0.001 with no scaling, applied to whatever units the
            // caller passes, whether internal or converted values.
            return Math.Abs((r - l)) < 0.001;

        }
        public static bool IsEqual(XYZ l,XYZ r)
        {
            // Compares each coordinate separately, so the tolerance forms a box of half-width
            // 0.001 rather than a distance limit.
            return IsEqual(l.X,r.X) && IsEqual(l.Y,r.Y) && IsEqual(l.Z,r.Z);
        }
        public static bool IsEqual(HermiteSpline sp1,HermiteSpline sp2)
        {
            var pts1 = sp1.Tessellate();
            var pts2 = sp2.Tessellate();
            // Compares the two tessellations point by point; a different point count, or any pair
            // farther apart than the coordinate tolerance, makes the splines unequal. Point order
            // matters, so a reversed copy normally compares unequal.
            if(pts1.Count == pts2.Count)
            {
                for(int i = 0;i < pts1.Count;i++)
                {
                    if(!IsEqual(pts1[i],pts2[i])) return false;
                }
                return true;
            }
            else
                return false;
        }
        public static void GetXYByZ(ref XYZ Xdir,ref XYZ Ydir,XYZ vec)
        {
            // When vec is nearly vertical (X and Y both below 0.015625 in absolute value), vec ×
            // BasisZ would be close to zero, so BasisX is used as the first axis instead. Example:
            // vec (0,1,0) takes the other branch, where Xdir = (0,1,0)×(0,0,1) = (1,0,0) and Ydir
            // = (0,1,0)×(1,0,0) = (0,0,-1).
            if(Math.Abs(vec.X) < 0.015625 && Math.Abs(vec.Y) < 0.015625)
            {
                Xdir = XYZ.BasisX;
                Ydir = vec.CrossProduct(Xdir).Normalize();
            }
            else
            {
                Xdir = vec.CrossProduct(XYZ.BasisZ).Normalize();
                Ydir = vec.CrossProduct(Xdir).Normalize();
            }
        }
        public static double GetClockWiseAngle(XYZ d1,XYZ d2)
        {
            // The measuring plane's normal is d1 × d2 itself, so the counterclockwise angle from
            // d1 to d2 about it is the smaller angle between them, between 0 and π. The cylinder
            // converter compares this value against π/2.
            XYZ d = d1.CrossProduct(d2).Normalize();
            return d1.Normalize().AngleOnPlaneTo(d2.Normalize(),d);
        }
        public static double GetProjectionLength(XYZ p1,XYZ p2,XYZ projDir)
        {
            // Returns |p1 − p2| · |cos θ|, where θ is the angle to projDir; this is the unsigned
            // length of the offset along projDir. Example: p1 (3,4,0), p2 at the origin and
            // projDir along X give length 5 and cos θ 0.6, so the result is 3.
            var dir = p1 - p2;
            var ang = dir.AngleTo(projDir);
            return Math.Abs(dir.GetLength() * Math.Cos(ang));
        }
        public static Transform GetRotVecMat(XYZ dir1,XYZ dir2)
        {
            // Builds the rotation that turns dir1 onto dir2 about the axis dir1 × dir2.
            XYZ cdir = null;
            // For parallel inputs the cross product vanishes, so a fallback axis is chosen: BasisZ
            // when dir1 is +X, −BasisZ when it is −X, otherwise dir1 × BasisX. Example: dir1 X and
            // dir2 −X give axis Z and angle π, which maps X onto −X. Equal directions give angle 0
            // and an identity rotation.
            if(!IsParallel(dir1,dir2))
                cdir = dir1.Normalize().CrossProduct(dir2.Normalize());
            else
            {
                if(IsEqual(dir1.Normalize(),XYZ.BasisX))
                    cdir = XYZ.BasisZ;
                else if(IsEqual(dir1.Normalize(),-XYZ.BasisX))
                    cdir =- XYZ.BasisZ;
                else
                {
                    cdir = dir1.Normalize().CrossProduct(XYZ.BasisX);
                }
            }
            // AngleOnPlaneTo measures counterclockwise about cdir, which keeps the sign of the
            // angle consistent with the axis handed to CreateRotation.
            var ang = dir1.AngleOnPlaneTo(dir2.Normalize(),cdir.Normalize());
            return Transform.CreateRotation(cdir.Normalize(),ang);
        }
        public static double GetFloorDirLen(Element e,int i)//i = 0 求的主方向 i=1求短方向
        {
            XYZ pt = new XYZ();
            XYZ dir = new XYZ();
            XYZ refdir = new XYZ();
            double dirlen = 0.0;
            double reflen = 0.0;
            GetFloorInsptAndDirByGeometry(e,ref pt,ref dir,ref refdir,ref dirlen,ref reflen);
            if(i == 0)
                return dirlen;
            else
                return reflen;
        }
        public static void GetFloorInsptAndDirByGeometry(Element e,ref XYZ pt,ref XYZ dir,ref XYZ refdir,ref double dirlen,ref double reflen)
        {

            // Scans every solid and keeps the result of the last downward-facing face it meets. If
            // no face qualifies, all ref outputs keep the values the caller passed in.
            var geom = e.get_Geometry(new Options());

            var geomIter = geom.GetEnumerator();
            geomIter.Reset();
            while(geomIter.MoveNext())
            {
                var obj = geomIter.Current;
                if(obj is Solid s)
                {
                    foreach(Face f in s.Faces)
                    {
                        // The normal is sampled at UV (0,0). The test below keeps a face only when
                        // its unit normal plus BasisZ has zero length, that is, when the face
                        // points straight down.
                        var nor = f.ComputeNormal(new UV());
                        if(!(nor.Normalize() + XYZ.BasisZ).IsZeroLength()) continue;//只关心Z方向的f
                        IList<CurveLoop> loops = f.GetEdgesAsCurveLoops();
                        CurveLoop cl = loops[0];
                        var cit = cl.GetEnumerator();
                        cit.Reset();
                        cit.MoveNext();
                        // pt is kept as the unconverted start point of the first edge, while the
                        // direction and lengths below are measured on converted points.
                        pt = cit.Current.GetEndPoint(0);
                        XYZ p1 = Utils.ConvertRevitInternalPointToCad(cit.Current.GetEndPoint(0));
                        XYZ p2 = Utils.ConvertRevitInternalPointToCad(cit.Current.GetEndPoint(1));
                        dir = (p2 - p1);
                        dirlen = dir.GetLength();
                        dir = dir.Normalize();
                        // Consecutive edges parallel to the first one add to dirlen; the first
                        // edge that is not parallel supplies refdir and reflen and ends the walk.
                        // Example: a 6000 × 3000 rectangle whose first edge runs along X gives
                        // dirlen 6000, then the second edge gives refdir along Y and reflen 3000.
                        // If every edge is parallel, refdir and reflen stay unchanged.
                        while(cit.MoveNext())
                        {
                            XYZ p11 = Utils.ConvertRevitInternalPointToCad(cit.Current.GetEndPoint(0));

                            XYZ p22 = Utils.ConvertRevitInternalPointToCad(cit.Current.GetEndPoint(1));
                            var dir2 = p22 - p11;
                            var len2 = dir2.GetLength();
                            dir2 = dir2.Normalize();
                            if(IsParallel(dir,dir2)) dirlen = dirlen + len2;
                            else
                            {
                                refdir = dir2;
                                reflen = len2;
                                break;
                            }
                        }
                    }
                }
            }
        }
        public static BoundingBoxXYZ GetCeilFloorBoundingBox(Element e)
        {
            var geom = e.get_Geometry(new Options());

            // Only the first geometry object is examined; if it is not a Solid, the method returns
            // null even when a later object is a solid.
            var geomIter = geom.GetEnumerator();
            geomIter.Reset();
            geomIter.MoveNext();
            var obj = geomIter.Current;
            if(obj is Solid s)
            {

                return s.GetBoundingBox();
            }
            return null;
        }
        /// <summary>
        /// Dumps geometry to the log between Log.InitialLog and Log.OpenLog: bounding-box corners,
        /// each face, each loop with converted edge endpoints, and the face normal at UV (0,0). The
        /// return value is always false, so the log output is its only effect.
        /// </summary>
        public static bool CheckElemIsExtrude(Document doc,Element e)
        {
            Log.InitialLog();
            var geom = e.get_Geometry(new Options());

            var geomIter = geom.GetEnumerator();
            geomIter.Reset();
            while(geomIter.MoveNext())
            {
                var obj = geomIter.Current;
                if(obj is Solid s)
                {
                    var bbox = s.GetBoundingBox();
                    Log.LogStr(Utils.ConvertRevitInternalPointToCad(bbox.Min).ToString());
                    Log.LogStr(Utils.ConvertRevitInternalPointToCad(bbox.Max).ToString());
                    foreach(Face f in s.Faces)
                    {
                        Log.LogStr(f.ToString());
                        IList<CurveLoop> loops = f.GetEdgesAsCurveLoops();
                        foreach(CurveLoop cl in loops)
                        {
                            Log.LogStr(cl.ToString());
                            var cit = cl.GetEnumerator();
                            cit.Reset();
                            while(cit.MoveNext())
                            {
                                Curve c = cit.Current;
                                Log.LogStr(Utils.ConvertRevitInternalPointToCad(c.GetEndPoint(0)).ToString());
                                Log.LogStr(Utils.ConvertRevitInternalPointToCad(c.GetEndPoint(1)).ToString());
                            }
                        }
                        Log.LogStr(f.ComputeNormal(new UV()).ToString());
                    }
                }
            }
            Log.OpenLog();
            return false;

        }
        /// <summary>
        /// Collects the outline of each upward-facing face as converted offsets from that loop's
        /// first vertex. For n edges it adds n + 1 points: the first edge's two ends and each later
        /// edge's end, so a closed rectangle yields 5 points. All upward faces append to vts, and
        /// pt holds the unconverted first vertex of the last such face.
        /// </summary>
        public static void GetFloorLoopVertex(Element e,ref XYZ pt,List<XYZ> vts)
        {

            var geom = e.get_Geometry(new Options());

            var geomIter = geom.GetEnumerator();
            geomIter.Reset();
            while(geomIter.MoveNext())
            {
                var obj = geomIter.Current;
                if(obj is Solid s)
                {
                    foreach(Face f in s.Faces)
                    {
                        var nor = f.ComputeNormal(new UV());
                        // Keeps only faces whose unit normal minus BasisZ has zero length, that
                        // is, faces pointing straight up. This is the opposite of the test in
                        // GetFloorInsptAndDirByGeometry.
                        if(!(nor.Normalize() - XYZ.BasisZ).IsZeroLength()) continue;//只关心Z方向的f
                        IList<CurveLoop> loops = f.GetEdgesAsCurveLoops();
                        CurveLoop cl = loops[0];
                        var cit = cl.GetEnumerator();
                        cit.Reset();
                        cit.MoveNext();
                        pt = cit.Current.GetEndPoint(0);
                        // Subtracting pt before conversion makes every stored vertex an offset
                        // from the loop start rather than an absolute position.
                        XYZ p1 = Utils.ConvertRevitInternalPointToCad(cit.Current.GetEndPoint(0) - pt);
                        XYZ p2 = Utils.ConvertRevitInternalPointToCad(cit.Current.GetEndPoint(1) - pt);
                        vts.Add(p1);
                        vts.Add(p2);
                        while(cit.MoveNext())
                        {
                            XYZ p11 = Utils.ConvertRevitInternalPointToCad(cit.Current.GetEndPoint(1) - pt);
                            vts.Add(p11);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Counts the points GetFloorLoopVertex gathers, which is one more than the edge count per
        /// upward face, so a single rectangular top face gives 5.
        /// </summary>
        public static int GetFloorLoopVertexCount(Element e)
        {
            XYZ pt = new XYZ();
            List<XYZ> vts = new List<XYZ>();
            GetFloorLoopVertex(e,ref pt,vts);
            return vts.Count;
        }
        /// <summary>
        /// Only CeilingAndFloor elements are measured. Anything else is logged with its element key
        /// and a plain Exception is thrown, so callers must filter or catch.
        /// </summary>
        public static double GetDirLen(Element e,int i)
        {
            if(e is CeilingAndFloor)
            {
                return GetFloorDirLen(e,i);
            }
            else
            {
                Log.LogStr(Elements.GetElementKey(e) + "不能获取方向长度");
                throw new Exception();
            }
        }
        /// <summary>
        /// Reads only the first two edges of the first loop and needs at least two: ldir is the
        /// first edge vector, wdir the second, and pt0 the first edge's start, all converted. For a
        /// rectangle, pt0 + ldir/2 + wdir/2 is the centre; for example, pt0 (0,0,0), ldir
        /// (1000,0,0) and wdir (0,300,0) give (500,150,0).
        /// </summary>
        public static void GetRectFaceLenAndWidth(Face f,ref XYZ pt0,ref XYZ ldir,ref XYZ wdir)
        {

            IList<CurveLoop> loops = f.GetEdgesAsCurveLoops();
            CurveLoop cl = loops[0];
            var cit = cl.GetEnumerator();
            cit.Reset();
            cit.MoveNext();
            XYZ p1 = Utils.ConvertRevitInternalPointToCad(cit.Current.GetEndPoint(0));
            XYZ p2 = Utils.ConvertRevitInternalPointToCad(cit.Current.GetEndPoint(1));
            ldir = p2 - p1;
            cit.MoveNext();
            XYZ p11 = Utils.ConvertRevitInternalPointToCad(cit.Current.GetEndPoint(0));
            XYZ p22 = Utils.ConvertRevitInternalPointToCad(cit.Current.GetEndPoint(1));
            wdir = p22 - p11;
            pt0 = p1;
        }
        /// <summary>
        /// Requires STAIR51SL and STAIR51SN to be in ret already and adds the derived keys with
        /// Add, which throws if a key is present. Upward faces with an edge longer than twice the
        /// run width count as landings, the rest as treads. Both lists are ordered with
        /// ComparerSortFaceByZ; fewer than two treads, or no landing, returns false before anything
        /// is added.
        /// </summary>
        public static bool GetStair51UpFace(FaceArray faces,double tbsd,double blevel,ref Dictionary<string,object> ret)
        {
            double l = double.Parse(ret["STAIR51SL"].ToString());
            double n = double.Parse(ret["STAIR51SN"].ToString());
            List<SortFace> sers = new List<SortFace>();//梯段
            List<SortFace> bans = new List<SortFace>();//平台
            foreach(Face f in faces)
            {
                // Every face must be a PlanarFace, since the as cast is dereferenced at once;
                // faces whose normal is not almost +Z are skipped.
                PlanarFace pl = f as PlanarFace;
                if(!pl.FaceNormal.IsAlmostEqualTo(new XYZ(0,0,1))) continue;//只关心Z方向的f
                XYZ ldir = new XYZ();
                XYZ wdir = new XYZ();
                XYZ pt0 = new XYZ();
                GetRectFaceLenAndWidth(f,ref pt0,ref ldir,ref wdir);
                if(ldir.GetLength() > l * 2 || wdir.GetLength() > l * 2)
                {
                    SortFace s = new SortFace();
                    s.pt = pt0 + (ldir / 2.0) + (wdir / 2.0);
                    s.f = f;
                    bans.Add(s);
                    continue;
                }
                SortFace tmp = new SortFace();
                tmp.pt = pt0 + (ldir / 2.0) + (wdir / 2.0);
                tmp.f = f;
                sers.Add(tmp);
            }
            sers.Sort(new ComparerSortFaceByZ());
            bans.Sort(new ComparerSortFaceByZ());
            if(sers.Count < 2 || bans.Count == 0) return false;
            // dir1 runs from the first tread centre to the second and climbs with the stair.
            // refdir = dir1 × Z is horizontal and across the run, and indir = Z × refdir is dir1's
            // horizontal heading. Example: dir1 along (a,0,b) gives refdir (0,−a,0) and indir
            // (a,0,0), pointing +X.
            var dir1 = (sers[1].pt - sers[0].pt).Normalize();
            XYZ refdir = dir1.CrossProduct(XYZ.BasisZ);
            XYZ indir = XYZ.BasisZ.CrossProduct(refdir);
            // The insertion point is the first tread centre minus refdir × l/2, with its height
            // replaced by the base level blevel.
            XYZ insptt = sers[0].pt -refdir * l / 2.0;
            XYZ inspt = new XYZ(insptt.X,insptt.Y,blevel);
            ret.Add("RefDir",refdir.Normalize());
            ret.Add("InsDir",indir.Normalize());
            ret.Add("InsPt",inspt);
            // ang is the flight's angle from vertical, so a height h corresponds to a plan length
            // of h · tan(ang). Example: treads 280 apart in plan with a 175 rise give tan(ang) =
            // 1.6, so h1 = 1750 yields STAIR51L1 = 2800.
            var ang = dir1.AngleTo(XYZ.BasisZ);
            int cp = 0;
            // cp becomes the first tread whose centre lies above the first landing's centre; if
            // none does, it stays 0. h1 spans from the first tread to sers[cp], and h2 from
            // sers[cp + 1] to the last tread.
            for(int i = 0;i < sers.Count;i++)
            {
                if(sers[i].pt.Z > bans[0].pt.Z)
                {
                    cp = i;
                    break;
                }
            }
            double h1 = sers[cp].pt.Z - sers[0].pt.Z;
            double h2 = sers[sers.Count - 1].pt.Z - sers[cp + 1].pt.Z;
            ret.Add("STAIR51H1",h1);
            ret.Add("STAIR51H2",h2);
            ret.Add("STAIR51L1",h1 * Math.Tan(ang));
            ret.Add("STAIR51L2",h2 * Math.Tan(ang));
            XYZ p11 = new XYZ();
            XYZ p22 = new XYZ();
            XYZ p33 = new XYZ();
            // When the first landing's first edge is parallel to refdir, STAIR51DD is that edge's
            // length minus 2·l and STAIR51PW is the second edge's length; otherwise the roles
            // swap. Example: an edge of 2500 parallel to refdir with l = 1200 gives STAIR51DD =
            // 100.
            GetRectFaceLenAndWidth(bans[0].f,ref p11,ref p22,ref p33);
            double d1 = p22.GetLength();
            double d2 = p33.GetLength();
            if(IsParallel(p22,refdir))
            {
                ret.Add("STAIR51PW",d2);
                ret.Add("STAIR51DD",d1 - l * 2.0);
            }
            else
            {
                ret.Add("STAIR51PW",d1);
                ret.Add("STAIR51DD",d2 - l * 2.0);
            }
            return true;
        }
        /// <summary>
        /// Throws InvalidCastException for a non-instance. GetInstanceGeometry returns geometry
        /// already placed by the instance transform. Only the first Solid is processed, and its
        /// result is returned even when false.
        /// </summary>
        public static bool GetStair51GeometryInstance(GeometryObject obj,double tbsd,double blevel,ref Dictionary<string,object> ret)
        {
            GeometryInstance gi = (GeometryInstance)obj;
            var gele = gi.GetInstanceGeometry();
            var geomIter = gele.GetEnumerator();
            geomIter.Reset();
            while(geomIter.MoveNext())
            {
                var o = geomIter.Current;
                if(o is Solid)
                {
                    Solid s1 = o as Solid;
                    return GetStair51UpFace(s1.Faces,tbsd,blevel,ref ret);
                }
            }
            return false;
        }
        public static bool GetStair51InsptAndDirByGeometry(Element e,ref Dictionary<string,object> ret)
        {

            // Parameter values are converted by Utils before being stored. The base level comes
            // from Param.GetLevel, and the minimum run width is read from the run type element
            // referenced by STAIRS_RUN_TYPE_PARAM.
            double tbsd = Utils.ConvertRevitInternalValToCad(e.get_Parameter(BuiltInParameter.STAIRS_ACTUAL_TREAD_DEPTH).AsDouble());
            double sl = Utils.ConvertRevitInternalValToCad(e.get_Parameter(BuiltInParameter.STAIRS_RUN_ACTUAL_RUN_WIDTH).AsDouble());
            double sn = Utils.ConvertRevitInternalValToCad(e.get_Parameter(BuiltInParameter.STAIRS_NUMBER_OF_RISERS).AsDouble());
            double blevel = Param.GetLevel(e,"STAIRS_BASE_LEVEL_PARAM");
            var element_t = Param.curdoc.GetElement(e.get_Parameter(BuiltInParameter.STAIRS_RUN_TYPE_PARAM).AsElementId());
            double gl = Utils.ConvertRevitInternalValToCad(element_t.get_Parameter(BuiltInParameter.STAIRS_RUN_MINIMUM_RUN_WIDTH).AsDouble());//平台宽度
            // These keys must be written before GetStair51UpFace runs, since it parses STAIR51SL
            // and STAIR51SN back out of ret.
            ret.Add("STAIR51SL",sl);
            ret.Add("STAIR51SN",sn);
            ret.Add("STAIR51GL",gl);
            var geom = e.get_Geometry(new Options());

            var geomIter = geom.GetEnumerator();
            geomIter.Reset();
            // The first GeometryInstance or Solid found decides the result, and later objects are
            // never examined. With neither present, the method returns false after adding only the
            // three parameter keys.
            while(geomIter.MoveNext())
            {
                var obj = geomIter.Current;
                if(obj is GeometryInstance)
                {
                    return GetStair51GeometryInstance(obj,tbsd,blevel,ref ret);
                }
                if(obj is Solid s)
                {
                    return GetStair51UpFace(s.Faces,tbsd,blevel,ref ret);
                }
            }
            return false;
        }
        /// <summary>
        /// Takes the material of the very first face of the first solid and returns at once.
        /// Packing is red &lt;&lt; 16 | green &lt;&lt; 8 | blue, so red 255, green 128, blue 0
        /// gives 16744448. Without a solid face, a fixed fallback value is returned.
        /// </summary>
        public static uint GetElementColor(Element e,Document doc)
        {
            var geom = e.get_Geometry(new Options());

            var geomIter = geom.GetEnumerator();
            geomIter.Reset();
            while(geomIter.MoveNext())
            {
                var obj = geomIter.Current;
                if(obj is Solid)
                {
                    Solid s = obj as Solid;

                    foreach(Face f in s.Faces)
                    {
                        Material material = doc.GetElement(f.MaterialElementId) as Material;
                        var col = material.Color;
                        return ((uint)col.Red << 16) | ((uint)col.Green << 8) | col.Blue;

                    }
                }
            }
            return 7829367;
        }
        #endregion
        #region 面生成EP基本体成员
        /// <summary>
        /// Takes the origin first and the normal second, the reverse order of
        /// Plane.CreateByNormalAndOrigin.
        /// </summary>
        public static Plane CreatePlane(XYZ ori,XYZ dir)
        {
            return Plane.CreateByNormalAndOrigin(dir,ori);
        }
        public static Curve CreateEllipse(XYZ ori,double r1,double r2,XYZ a1,XYZ a2,double sa,double ea)
        {
            // Thin wrapper around Ellipse.CreateCurve; sa and ea are passed through unchanged as
            // the start and end parameters.
            Curve ret = Ellipse.CreateCurve(ori,r1,r2,a1,a2,sa,ea);
            return ret;
        }
        /// <summary>
        /// Callbacks return true to stop the walk early and false to continue.
        /// </summary>
        public delegate bool ProcessIterCurve(Curve c);
        public delegate bool ProcessIterEdge(Edge c);
        //e为true时跳出，e为false时循环执行至结束
        public static void IteratorCurveloop(CurveLoop cv,ProcessIterCurve pic)
        {
            // Results leave only through variables captured by the lambda, so callers read them
            // after the call; an early stop gives no other signal.
            var iter = cv.GetEnumerator();
            iter.Reset();
            while(iter.MoveNext())
            {
                if(pic(iter.Current)) return;
            }
        }
        public static void IteratorEdgeloop(EdgeArray cv,ProcessIterEdge pic)
        {
            // Walks the EdgeArray by index up to Size, with the same stop-on-true rule as
            // IteratorCurveloop.
            for(int i = 0;i < cv.Size;i++)
            {
                if(pic(cv[i])) return;
            }
        }
        #endregion
        /// <summary>
        /// A linear scan using FaceUtil.IsEqualFace against each record's face, so checking a whole
        /// solid costs faces × records comparisons.
        /// </summary>
        public static bool CheckContainsFace(List<EpPrimary> ret,Face f)
        {
            foreach(EpPrimary ep in ret)
            {
                if(FaceUtil.IsEqualFace(f,ep.face)) return true;
            }
            return false;
        }
        #region 侧方扫略面
        //Circle 不确定曲率是否和dir平行
        public static bool IsSameRuleProfile(Curve l,Curve r)
        {
            // Only two arcs with parallel normals match; centres and radii are not compared. Two
            // lines, or curves of any other type, return false.
            if(l.GetType() != r.GetType()) return false;
            else if(l is Arc)
            {
                var la = l as Arc;
                var ra = r as Arc;
                if(!IsParallel(la.Normal,ra.Normal)) return false;
                else return true;
            }
            else return false;
        }

        //旋转面公共部分内容
        //圆心-没有用
        //Ori -》volve加上缩放
        //Radius -》volve法加上缩放

        //旋转扫略面和圆锥面倾向性的内容
        //Ori -》volve加上缩放
        //Ang -》volve ？
        //以下不用标准化，标准化是为了导入快，这里暂时不用做
        //P1 -》volve不用转旋转面无Radius
        //P2 -》volve不用转旋转面无Radius
        public static bool IsSameRevolveProfile(Curve l,Curve r)
        {
            // Stricter than IsSameRuleProfile: two arcs must also share centre and radius within
            // the 0.001 tolerance. Non-arc pairs always return false.
            if(l.GetType() != r.GetType()) return false;
            else if(l is Arc)
            {
                var la = l as Arc;
                var ra = r as Arc;
                if(!IsParallel(la.Normal,ra.Normal)) return false;
                if(!IsEqual(la.Center,ra.Center)) return false;
                if(!IsEqual(la.Radius,ra.Radius)) return false;
                else return true;
            }
            else return false;
        }

        /// <summary>
        /// Builds a type 1 record for a cylindrical face bounded by arcs and lines. The first arc
        /// fixes Ori, Axis, Ang and its endpoints. The line touching the arc start becomes one edge
        /// of a thin four-sided profile, whose vertices are converted and transformed.
        /// </summary>
        private static EpPrimary ConvertCylindricalFaceToRevolve(CylindricalFace cf,GiTransform gtf,bool log = false)
        {
            EpPrimary ret = new EpPrimary();
            ret.type = 1;
            ret.face = cf;
            //横截面是两个圆弧一个线段封闭构成
            Line l1 = null;
            Line l2 = null;
            XYZ sp = null,ep = null;
            foreach(CurveLoop cl in cf.GetEdgesAsCurveLoops())
            {
                IteratorCurveloop(cl,(tempc) =>
                {
                    if(tempc is Arc)
                    {

                        // Only the first arc met fills these keys; later arcs are ignored. Ang is
                        // the parameter span in degrees, so parameters 0 to π/2 give 90.
                        if(!ret.ps.ContainsKey("Ori"))
                        {
                            var arc = tempc as Arc;
                            ret.ps["Ori"] = Utils.ConvertRevitInternalPointToCad(arc.Center);
                            ret.ps["Axis"] = arc.Normal;//不用考虑
                            sp = arc.GetEndPoint(0);
                            ep = arc.GetEndPoint(1);
                            ret.ps["Ang"] = (arc.GetEndParameter(1) - arc.GetEndParameter(0)) / Math.PI * 180.0;
                        }
                    }
                    else if(tempc is Line)
                    {
                        // The first line found is kept in l1, and every later line overwrites l2,
                        // so l2 ends as the last line in the iteration.
                        if(l1 == null) l1 = tempc as Line;
                        else l2 = tempc as Line;
                    }
                    return false;
                });
            }
            // If any of these pieces is missing, the profile is skipped and the record is returned
            // with just the ps entries gathered so far.
            if(l1 != null && l2 != null && sp != null && ep != null)
            {
                var l1sp = l1.GetEndPoint(0);
                var l1ep = l1.GetEndPoint(1);
                var l2sp = l2.GetEndPoint(0);
                var l2ep = l2.GetEndPoint(1);
                XYZ first = null;
                XYZ second = null;
                bool it1 = IsEqual(sp,l1sp);
                bool it2 = IsEqual(sp,l1ep);
                bool it3 = IsEqual(sp,l2sp);
                bool it4 = IsEqual(sp,l2ep);
                LogInfo(GlobalLogControl,it1.ToString() + it2.ToString() + it3.ToString() + it4.ToString());
                // Whichever line has an endpoint at the arc start becomes the profile edge,
                // oriented so that first is the shared endpoint; l1 is preferred when both
                // qualify.
                if(it1 || it2)
                {
                    if(it1)
                    {
                        first = l1sp;
                        second = l1ep;
                    }
                    else
                    {
                        first = l1ep;
                        second = l1sp;
                    }
                }
                else if(it3 || it4)
                {
                    if(it3)
                    {
                        first = l2sp;
                        second = l2ep;
                    }
                    else
                    {
                        first = l2ep;
                        second = l2sp;
                    }
                }
                const double eps = 0.001;
                // dir is the normalized vector from sp toward the value stored under Ori.
                // Offsetting the edge by eps along it gives the second pair of vertices, and a
                // fifth entry at first with code 4 follows.
                var dir = (((XYZ)ret.ps["Ori"]) - sp).Normalize();
                LogInfo(GlobalLogControl,"lksp" + first);
                LogInfo(GlobalLogControl,"lkep" + second);
                LogInfo(GlobalLogControl,"dir" + dir);
                ret.epv.Add(new EpProfileVertex(1,first));
                ret.epv.Add(new EpProfileVertex(1,second));
                ret.epv.Add(new EpProfileVertex(1,second + dir * eps));
                ret.epv.Add(new EpProfileVertex(1,first + dir * eps));
                ret.epv.Add(new EpProfileVertex(4,first));
                // Each vertex is converted before it is transformed, because
                // ConvertGeometryInstanceToEpPrimary already passes the origin of gtf.tf through
                // the same point conversion.
                foreach(var q in ret.epv)
                {
                    q.vertex = Utils.ConvertRevitInternalPointToCad(q.vertex);

                    if(gtf.needTransform)
                    {
                        q.vertex = gtf.tf.OfPoint(q.vertex);
                    }
                }

                // Ori is transformed as a point and Axis as a vector, so Axis receives only the
                // rotation part.
                if(gtf.needTransform)
                {
                    LogInfo(GlobalLogControl,"ddd:" + ret.ps["Ori"].ToString());
                    ret.ps["Ori"] = gtf.tf.OfPoint(ret.ps["Ori"] as XYZ);
                    LogInfo(GlobalLogControl,"fff:" + ret.ps["Ori"].ToString());
                    ret.ps["Axis"] = gtf.tf.OfVector(ret.ps["Axis"] as XYZ);
                }
            }
            return ret;
        }

        /// <summary>
        /// First looks for a straight edge whose two adjacent faces are of different types; finding
        /// one turns the face into a revolve record via ConvertCylindricalFaceToRevolve. Otherwise
        /// it builds a type 0 record: arcs perpendicular to the axis give Ori and R, and lines
        /// along the axis give a height. P1 and P2 then mark the ends of that axis segment.
        /// </summary>
        private static void ConvertCylindricalFaceToEpPrimary(List<EpPrimary> ret,GiTransform gtf,Face f,bool log = false)
        {
            if(f is CylindricalFace)
            {
                CylindricalFace cf = f as CylindricalFace;

                LogInfo(GlobalLogControl,"HASH:" + cf.GetHashCode().ToString());
                foreach(EdgeArray el in cf.EdgeLoops)
                {
                    IteratorEdgeloop(el,(c) =>
                    {
                        if(c.AsCurve() is Line)
                        {
                            // GetFace(0) and GetFace(1) are the two faces sharing the edge;
                            // returning true stops this edge loop once a revolve record has been
                            // added.
                            if(c.GetFace(0).GetType() != c.GetFace(1).GetType())
                            {
                                ret.Add(ConvertCylindricalFaceToRevolve(cf,gtf,log));
                                return true;
                            }
                        }
                        else return false;
                        return false;
                    });
                }
                // If ret holds any record after the scan, no cylinder record is built for this
                // face.
                if(ret.Count > 0) return;
                EpPrimary ep = new EpPrimary();
                ep.type = 0;
                ep.face = f;
                var nor = cf.Axis;
                LogInfo(GlobalLogControl,"CFORI:" + cf.Origin);
                LogInfo(GlobalLogControl,"NOR:" + nor);
                var hcol = 0.0;
                List<Line> hcols = new List<Line>();
                // Each loop is walked to the end: lines running in the same sense as the axis go
                // to hcols, and arcs whose normal is parallel to the axis set Ori and R.
                foreach(CurveLoop cl in cf.GetEdgesAsCurveLoops())
                {
                    if(log)
                    {
                        LogCurveLoop(cl);
                    }
                    //截面面积大的最垂直方向的line，代表真实的曲面而非钻孔，暂时用于确定旋转中心
                    IteratorCurveloop(cl,(c) =>
                    {
                        if(c is Line)
                        {
                            var line = c as Line;
                            if(IsEqual(nor,line.Direction))
                            {
                                LogInfo(log,line);
                                hcols.Add(line);
                            }
                            return false;
                        }
                        else if(c is Arc)
                        {
                            var arc = c as Arc;
                            if(IsParallel(arc.Normal,nor))
                            {
                                if(ep.ps.ContainsKey("Ori"))
                                {
                                    var center = Utils.ConvertRevitInternalPointToCad(arc.Center);
                                    var v = (center - ((XYZ)ep.ps["Ori"])).Normalize();
                                    // A candidate centre lying in the +nor direction from the
                                    // stored Ori is rejected, so after all loops Ori holds the
                                    // centre furthest toward −nor.
                                    if(v.IsAlmostEqualTo(nor)) return false;//排除和nor反向的情况，
                                    //因为每个边缘cl，我们都循环一次到底，这个结果会被多个相同法向的c覆盖，所以需要排除
                                }
                                ep.ps["Ori"] = Utils.ConvertRevitInternalPointToCad(arc.Center);
                                ep.ps["R"] = Utils.ConvertRevitInternalValToCad(arc.Radius);
                                LogInfo(log,"ORI:" + ep.ps["Ori"].ToString());
                            }
                        }
                        else if(c is HermiteSpline)
                        {
                            var hs = c as HermiteSpline;
                            // A spline edge is replaced by the arc through its first, last and
                            // middle control points. Its radius is scaled by the cosine of the
                            // tilt between that arc's normal and the axis; for example, radius 2
                            // tilted 60° gives 1 before conversion.
                            var hprc = Arc.Create(hs.ControlPoints[0],hs.ControlPoints[hs.ControlPoints.Count-1],hs.ControlPoints[hs.ControlPoints.Count / 2]);
                            ep.ps["R"] = Utils.ConvertRevitInternalValToCad(hprc.Radius * Math.Cos(hprc.Normal.AngleTo(nor)));
                        }
                        return false;
                    });
                }
                var cpp = new ComparerSortLineByDirection();
                if(ep.ps.ContainsKey("Ori"))
                {
                    cpp.basept = ep.ps["Ori"] as XYZ;
                    // The stored Ori is converted back to internal coordinates so the comparer's
                    // base point matches the unconverted hcols lines; without Ori, the face origin
                    // is used directly.
                    cpp.basept = Utils.ConvertCadPointToRevitInternal(cpp.basept);//和sf必须一致
                }
                else
                {
                    cpp.basept = cf.Origin;
                }
                // Without R, or without any axis-aligned line, no record is produced for this
                // face.
                if(!ep.ps.ContainsKey("R")) return;

                LogInfo(GlobalLogControl,"PredicatePt:" + cpp.basept);
                LogInfo(GlobalLogControl,"HCOLS:");
                foreach(var hc in hcols) LogInfo(GlobalLogControl,hc);
                if(hcols.Count == 0) return;
                hcols.Sort(cpp);

                // The height is the larger axial projection between the first sorted line's
                // endpoints and the last line's opposite endpoints, converted. Example: two lines
                // running from z 0 to z 10 on opposite sides give 10 for both pairs.
                double pL1 = GetProjectionLength(hcols[0].GetEndPoint(0),hcols[hcols.Count - 1].GetEndPoint(1),nor);
                double pL2 = GetProjectionLength(hcols[0].GetEndPoint(1),hcols[hcols.Count - 1].GetEndPoint(0),nor);
                hcol = Utils.ConvertRevitInternalValToCad(Math.Max(pL1,pL2));

                LogInfo(log,"H:" + hcol);

                XYZ ori = ep.ps.ContainsKey("Ori") ? ep.ps["Ori"] as XYZ : Utils.ConvertRevitInternalPointToCad(cf.Origin);
                XYZ p1 = ori;
                XYZ p2 = null;
                // With a single line, nor is reversed when the line's end 1 is closer to p1 than
                // end 0. With several lines, it is reversed when the second line's converted start
                // lies more than 90° from nor as seen from p1. In both cases p2 becomes p1 moved
                // hcol along the resulting nor.
                if(hcols.Count == 1)
                {
                    if(IsEqual(p1,hcols[0].GetEndPoint(0)))//方向p1到p2
                        p2 = hcols[0].GetEndPoint(1);
                    else if(IsEqual(p1,hcols[0].GetEndPoint(1)))
                        p2 = hcols[0].GetEndPoint(0);
                    else
                    {//没有ep.ps["O"]情况下的端点判断，0为基准点，1为boundingbox之外的点，所以梯尺判断离哪个点近，1就是哪个，0取另外一个。
                        double dist1 = p1.DistanceTo(Utils.ConvertRevitInternalPointToCad(hcols[0].GetEndPoint(1)));
                        double dist2 = p1.DistanceTo(Utils.ConvertRevitInternalPointToCad(hcols[0].GetEndPoint(0)));
                        if(dist1 < dist2) nor = -nor;
                        LogInfo(log,"dist1:" + dist1);
                        LogInfo(log,"dist2:" + dist2);
                    }
                }
                else//项目中的经验判断
                {
                    var exp = Utils.ConvertRevitInternalPointToCad(hcols[1].GetEndPoint(0));
                    var ang = GetClockWiseAngle(exp - p1,nor);
                    if(ang > Math.PI / 2.0) nor = -nor;
                    LogInfo(log,"direxp:" + (exp) + "-" + (p1));
                    LogInfo(log,"dir1:" + (hcols[1].GetEndPoint(0) - p1).Normalize());
                    LogInfo(log,"ang:" + ang);
                }

                p2 = p1 + nor * (hcol);
                LogInfo(log,"CFORI:" + ori);
                LogInfo(log,"NOR:" + nor);
                LogInfo(log,"P1:" + p1);
                LogInfo(log,"P2:" + p2);
                if(gtf.needTransform)
                {
                    p1 = gtf.tf.OfPoint(p1);
                    p2 = gtf.tf.OfPoint(p2);
                }
                // P1 and P2 are added with Add to a freshly created record, so no key clash can
                // occur here.
                ep.ps.Add("P1",p1);
                ep.ps.Add("P2",p2);
                ep.bytes = 60;

                ret.Add(ep);
            }
        }
        /// <summary>
        /// Builds a type 1 record for a revolved face, reading edge loops by the type of rf.Curve:
        /// arc (ProfileType 1), line (2) or Hermite spline (3). Each branch seeks two matching
        /// profile curves, Profile1 and Profile2, plus an arc whose normal is parallel to the axis
        /// for Ori and RPath. The chosen curve, lunkuo, becomes the vertex list. The sweep angle
        /// comes from the profiles or RPath, defaulting to a full turn.
        /// </summary>
        private static void ConvertRevolvedFaceToEpPrimary(List<EpPrimary> ret,GiTransform gtf,Face f,bool log = false)
        {
            if(f is RevolvedFace)
            {
                //从导入结果来看面相同曲线有相同的f得到的f.GetHashcode是一样的，所以同一个的多个face可以实例化为和一个element
                RevolvedFace rf = f as RevolvedFace;

                EpPrimary ep = new EpPrimary();
                ep.type = 1;
                ep.face = f;
                //横截面有两个闭合曲线,Profile1标识间距小的，表示简化的Polycut，Profile2表示间距大的表示伸直Extrusion部分
                //需要取反处理-rf.Axis
                //需要原点处理rf.Origin
                Curve c = rf.Curve;
                LogInfo(GlobalLogControl,"HASH:" + rf.GetHashCode().ToString());
                XYZ axis = rf.Axis;
                // Axis is transformed as a vector before it is stored, while the loops below still
                // compare against the untransformed rf.Axis.
                if(gtf.needTransform)
                {
                    axis = gtf.tf.OfVector(axis);
                }
                ep.ps["Axis"] = axis;
                LogInfo(GlobalLogControl,"ORIAXIS:" + axis);
                // The period is only logged and feeds no later step.
                var coir = rf.get_Period(0);
                LogInfo(GlobalLogControl,"Period:" + coir.ToString());

                LogInfo(GlobalLogControl,"Curve:");
                LogInfo(GlobalLogControl,c);

                double ang = 0;
                // lunkuo starts as rf.Curve, so if no branch picks a profile, the generating curve
                // itself becomes the vertex list.
                Curve lunkuo = c;
                foreach(CurveLoop cl in rf.GetEdgesAsCurveLoops())
                {
                    LogInfo(log,"EDGES:");
                    LogInfo(GlobalLogControl,cl);
                    if(c is Arc)
                    {
                        ep.ps["ProfileType"] = 1;
                        var arc = c as Arc;//从这个圆弧源头寻找
                        ep.ps["ProfileRadius"] = arc.Radius;
                        LogInfo(GlobalLogControl,("Radius:" + Utils.ConvertRevitInternalValToCad(arc.Radius)));
                        IteratorCurveloop(cl,(tempc) =>
                        {
                            if(tempc is Arc)
                            {
                                var _tarc = tempc as Arc;
                                //拉伸的方向是和截面平行的， 上图的圆弧都是和对应方向平行的，所以不相同的就是拉伸之后的圆弧,revolvedface得到的都是最外围的curveloop，当偏移为0之时，只有Profile82和Profiel106，偏移之后第一个Profile为最里层偏移后的Profile，第二个位第一个加上curveloop的长度
                                if(!IsParallel(_tarc.Normal,rf.Axis))
                                {
                                    // Arcs whose normal is not parallel to the axis and whose
                                    // radius equals the generating arc's are profile candidates:
                                    // the first becomes Profile1, later ones Profile2. The walk
                                    // stops only when Ori is known and the new Profile2 differs
                                    // from Profile1 under IsSameRevolveProfile; otherwise later
                                    // candidates keep overwriting Profile2.
                                    if((int)ep.ps["ProfileType"] == 1)
                                    {
                                        if(IsEqual(_tarc.Radius,(double)ep.ps["ProfileRadius"]))
                                        {
                                            if(ep.ps.ContainsKey("Profile1"))
                                            {
                                                ep.ps["Profile2"] = _tarc;
                                                LogInfo(GlobalLogControl,"Profile2:");
                                                LogInfo(GlobalLogControl,_tarc);
                                                if(!ep.ps.ContainsKey("Ori") || IsSameRevolveProfile(_tarc,(Curve)ep.ps["Profile1"]))
                                                    return false;
                                                else return true;

                                            }
                                            else
                                            {
                                                ep.ps["Profile1"] = _tarc;
                                                LogInfo(GlobalLogControl,"Profile1:");
                                                LogInfo(GlobalLogControl,_tarc);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Arcs whose normal is parallel to the axis supply Ori,
                                    // converted and then transformed, and RPath, which is used
                                    // later for the sweep angle; in both cases only the first such
                                    // arc counts.
                                    if(!ep.ps.ContainsKey("Ori"))
                                    {
                                        ep.ps["Ori"] = Utils.ConvertRevitInternalPointToCad(_tarc.Center);
                                        LogInfo(GlobalLogControl,"ORI:" + ep.ps["Ori"]);
                                        if(gtf.needTransform)
                                        {
                                            ep.ps["Ori"] = gtf.tf.OfPoint(ep.ps["Ori"] as XYZ);
                                        }
                                    }
                                    if(!ep.ps.ContainsKey("RPath"))
                                    {
                                        ep.ps["RPath"] = _tarc;
                                    }
                                }
                            }
                            else if(tempc is HermiteSpline)
                            {
                                // Only the first spline is used: its first two tangents give a
                                // normal, and its middle control point gives a reference point for
                                // the angle computed after the walk.
                                if(ep.ps.ContainsKey("HermiteSplineNormal")) return false;
                                HermiteSpline hc = tempc as HermiteSpline;
                                ep.ps["HermiteSplineNormal"] = hc.Tangents[0].CrossProduct(hc.Tangents[1]).Normalize();
                                ep.ps["HermiteSplineEndp"] = hc.ControlPoints[hc.ControlPoints.Count / 2];
                            }
                            return false;
                        });
                        if(ep.ps.ContainsKey("Profile2") && ep.ps.ContainsKey("Profile1"))
                        {
                            var p1 = ep.ps["Profile1"] as Arc;
                            var p2 = ep.ps["Profile2"] as Arc;
                            // With two profiles, Profile2 is chosen when Profile1.Normal ×
                            // Profile2.Normal matches Axis within tolerance, otherwise Profile1;
                            // the chosen arc's centre becomes ProfileCenter.
                            var prd = p1.Normal.CrossProduct(p2.Normal).Normalize();
                            if(IsEqual(prd,(XYZ)ep.ps["Axis"]))
                            {
                                lunkuo = p2;
                            }
                            else
                            {
                                lunkuo = p1;
                            }
                            ep.ps["ProfileCenter"] = (lunkuo as Arc).Center;
                        }
                        else if(ep.ps.ContainsKey("Profile1") && ep.ps.ContainsKey("HermiteSplineNormal"))
                        {
                            lunkuo = ep.ps["Profile1"] as Arc;
                            ep.ps["ProfileCenter"] = (lunkuo as Arc).Center;//Profile最小半径的圆是扫略的关键部分
                            // With one profile plus a spline, the angle is measured in RPath's
                            // plane between the profile centre and the spline's middle control
                            // point, both seen from RPath's centre. n × v × n removes the
                            // component along n: with n = Z and v = (1,0,1), Z × v = (0,1,0), and
                            // (0,1,0) × Z = (1,0,0).
                            var pc1 = ((lunkuo as Arc).Center - (ep.ps["RPath"] as Arc).Center).Normalize();
                            var pc2 = ((ep.ps["HermiteSplineEndp"] as XYZ) - (ep.ps["RPath"] as Arc).Center).Normalize();
                            pc1 = (ep.ps["RPath"]as Arc).Normal.CrossProduct(pc1).CrossProduct((ep.ps["RPath"]as Arc).Normal);
                            pc2 = (ep.ps["RPath"]as Arc).Normal.CrossProduct(pc2).CrossProduct((ep.ps["RPath"]as Arc).Normal);
                            LogInfo(GlobalLogControl,"PCRC:" + pc1);
                            LogInfo(GlobalLogControl,"HPRC:" + pc2);
                            LogInfo(GlobalLogControl,"HermiteSplineEndp:" + ep.ps["HermiteSplineEndp"]);
                            var nor = pc1.CrossProduct(pc2);
                            LogInfo(GlobalLogControl,"PHN:" + nor.Normalize());
                            ang = pc1.AngleOnPlaneTo(pc2,nor.Normalize());
                        }
                    }
                    else if(c is Line)
                    {
                        ep.ps["ProfileType"] = 2;
                        var line = (c as Line);
                        IteratorCurveloop(cl,(tempc) =>
                        {//线段不确定和拉伸方向平行的是path
                            if(tempc is Arc)
                            {
                                var _tarc = (tempc as Arc);
                                if(IsParallel(_tarc.Normal,rf.Axis))
                                {
                                    if(!ep.ps.ContainsKey("Ori"))
                                    {
                                        ep.ps["Ori"] = Utils.ConvertRevitInternalPointToCad(_tarc.Center);
                                        LogInfo(log,"ORI:" + ep.ps["Ori"]);
                                        if(gtf.needTransform)
                                        {
                                            ep.ps["Ori"] = gtf.tf.OfPoint(ep.ps["Ori"] as XYZ);
                                        }
                                    }
                                    if(!ep.ps.ContainsKey("RPath"))
                                    {
                                        ep.ps["RPath"] = _tarc;
                                    }
                                }
                            }
                            else if(tempc is Line)
                            {
                                var _tline = (tempc as Line);
                                // Lines with the same length as the generating line are profile
                                // candidates; the second one found ends the walk.
                                if(IsEqual(_tline.Length,line.Length))
                                {
                                    if(ep.ps.ContainsKey("Profile1"))
                                    {
                                        ep.ps["Profile2"] = _tline;
                                        return true;
                                    }
                                    else
                                    {
                                        ep.ps["Profile1"] = _tline;
                                    }
                                }
                            }
                            else if(tempc is HermiteSpline)
                            {
                                var _th = (tempc as HermiteSpline);
                                // A spline edge stands in as the straight chord between its first
                                // and last tessellated points.
                                var lin = Line.CreateBound(_th.Tessellate().First(),_th.Tessellate().Last());
                                if(ep.ps.ContainsKey("Profile1"))
                                {
                                    ep.ps["Profile2"] = lin;
                                    return true;
                                }
                                else
                                {
                                    ep.ps["Profile1"] = lin;
                                }
                            }
                            return false;
                        });

                        // The casts assume both profiles were found. Negated pnor1 and pnor2 are
                        // the tangential directions of the two profile lines around the axis. When
                        // their cross product matches Axis, Profile2 becomes lunkuo, otherwise
                        // Profile1. ang is the turn from Profile1's start to Profile2's start
                        // about rf.Axis.
                        var p1 = ep.ps["Profile1"] as Line;
                        var p2 = ep.ps["Profile2"] as Line;
                        var pnor1 =- (p1.GetEndPoint(0) - rf.Origin).CrossProduct(rf.Axis).Normalize();
                        var pnor2 = (p2.GetEndPoint(0) - rf.Origin).CrossProduct(rf.Axis).Normalize();
                        var nor = pnor1.CrossProduct(pnor2);
                        if(IsEqual(nor,(XYZ)ep.ps["Axis"]))
                            lunkuo = p2;
                        else
                            lunkuo = p1;
                        ep.ps["ProfileCenter"] = ((lunkuo as Line).GetEndPoint(0) + (lunkuo as Line).GetEndPoint(1)) / 2.0;
                        ang = (p1.GetEndPoint(0) - rf.Origin).Normalize().AngleOnPlaneTo((p2.GetEndPoint(0) - rf.Origin).Normalize(),rf.Axis);
                    }
                    else if(c is HermiteSpline)
                    {
                        ep.ps["ProfileType"] = 3;
                        var hs = (c as HermiteSpline);
                        IteratorCurveloop(cl,(tempc) =>
                        {
                            if(tempc is Arc)
                            {
                                var _tarc = (tempc as Arc);
                                if(IsParallel(_tarc.Normal,rf.Axis))
                                {
                                    if(!ep.ps.ContainsKey("Ori"))
                                    {
                                        ep.ps["Ori"] = Utils.ConvertRevitInternalPointToCad(_tarc.Center);
                                        LogInfo(GlobalLogControl,"ORI:" + ep.ps["Ori"]);
                                        if(gtf.needTransform)
                                        {
                                            ep.ps["Ori"] = gtf.tf.OfPoint(ep.ps["Ori"] as XYZ);
                                        }
                                    }
                                    if(!ep.ps.ContainsKey("RPath"))
                                    {
                                        ep.ps["RPath"] = _tarc;
                                    }
                                }
                            }
                            else if(tempc is HermiteSpline)
                            {
                                var _th = (tempc as HermiteSpline);

                                // Splines as long as the generating spline are profile candidates.
                                // The first fixes lunkuo and uses its middle tessellated point as
                                // ProfileCenter; the second ends the walk.
                                if(IsEqual(_th.Length,hs.Length))
                                {
                                    if(ep.ps.ContainsKey("Profile1"))
                                    {
                                        ep.ps["Profile2"] = _th;
                                        return true;
                                    }
                                    else
                                    {
                                        ep.ps["Profile1"] = _th;

                                        lunkuo = tempc;
                                        var particals = lunkuo.Tessellate();
                                        ep.ps["ProfileCenter"] = particals[particals.Count / 2];
                                    }
                                }
                            }
                            return false;
                        });
                    }
                }
                //Profile2的点集参数是垂直于拉伸方向的
                ep.epv = EpProfileVertex.ConvertEpProfileVertex(lunkuo);
                // Each profile vertex is converted first and then moved by the instance transform
                // when one applies.
                foreach(EpProfileVertex q in ep.epv)
                {
                    q.vertex = Utils.ConvertRevitInternalPointToCad(q.vertex);
                    if(gtf.needTransform)
                    {
                        q.vertex = gtf.tf.OfPoint(q.vertex);
                    }
                }

                // When RPath exists, dir1 points from its centre to ProfileCenter and dir2 to its
                // middle tessellated point; both are flattened into RPath's plane by the same
                // double cross product.
                if(ep.ps.ContainsKey("RPath"))
                {
                    var arc = (ep.ps["RPath"] as Arc);
                    var particals = arc.Tessellate();
                    var dir1 = ((ep.ps["ProfileCenter"] as XYZ)- arc.Center).Normalize();
                    var dir2 = (particals[particals.Count / 2] - arc.Center).Normalize();
                    dir1 = arc.Normal.CrossProduct(dir1).CrossProduct(arc.Normal);
                    dir2 = arc.Normal.CrossProduct(dir2).CrossProduct(arc.Normal);
                    LogInfo(GlobalLogControl,"ProfileCenter:" + ep.ps["ProfileCenter"]);
                    LogInfo(GlobalLogControl,"RpathCenter:" + arc.Center);
                    LogInfo(GlobalLogControl,"PathPts[pathPts.Count/2]:" + particals[particals.Count / 2]);
                    if(ep.ps.ContainsKey("Profile2") && ep.ps.ContainsKey("Profile1"))
                    {
                        // Two arc profiles sharing centre and plane mean a closed revolution of
                        // 2π; otherwise the angle is RPath's parameter span. Spline profiles apply
                        // IsEqual on the two splines for the same test.
                        if((int)ep.ps["ProfileType"] == 1)
                        {
                            var _p1 = ep.ps["Profile1"] as Arc;
                            var _p2 = ep.ps["Profile2"] as Arc;
                            if(_p1.Center.IsAlmostEqualTo(_p2.Center) && IsParallel(_p1.Normal,_p2.Normal))
                                ang = Math.PI * 2.0;
                            else
                            {
                                var dori = rf.Origin;
                                var d1 = _p1.Center - dori;
                                var d2 = _p2.Center - dori;
                                LogInfo(GlobalLogControl,"End1:" + _p1.Center);
                                LogInfo(GlobalLogControl,"End2:" + _p2.Center);
                                LogInfo(GlobalLogControl,"Dir1:" + d1);
                                LogInfo(GlobalLogControl,"Dir2:" + d2);
                                LogInfo(GlobalLogControl,"DOri:" + dori);
                                ang = arc.GetEndParameter(1) - arc.GetEndParameter(0);
                            }

                        }
                        else if((int)ep.ps["ProfileType"] == 3)
                        {
                            var _p1 = ep.ps["Profile1"] as HermiteSpline;
                            var _p2 = ep.ps["Profile2"] as HermiteSpline;
                            if(IsEqual(_p1,_p2)) ang = Math.PI*2.0;
                            else
                            {
                                var dori = rf.Origin;
                                var pts1 = _p1.Tessellate();
                                var pts2 = _p2.Tessellate();
                                var end1 = pts1[pts1.Count / 2];
                                var end2 = pts2[pts2.Count / 2];
                                var d1 = end1 - dori;
                                var d2 = end2 - dori;
                                LogInfo(GlobalLogControl,"End1:" + end1);
                                LogInfo(GlobalLogControl,"End2:" + end2);
                                LogInfo(GlobalLogControl,"Dir1:" + d1);
                                LogInfo(GlobalLogControl,"Dir2:" + d2);
                                LogInfo(GlobalLogControl,"DOri:" + dori);
                                ang = arc.GetEndParameter(1) - arc.GetEndParameter(0);
                            }
                        }
                    }
                    // For a partial sweep, Axis is replaced by the normalized dir1 × dir2,
                    // transformed as a vector, so the axis follows the right-hand turn from dir1
                    // to dir2. A full turn keeps the axis stored earlier.
                    if(!IsEqual((double)ang,Math.PI * 2.0))
                    {
                        var es = dir1.CrossProduct(dir2).Normalize();
                        if(gtf.needTransform)
                        {
                            es = gtf.tf.OfVector(es);
                        }
                        ep.ps["Axis"] = es;
                        LogInfo(GlobalLogControl,"AXIS:" + ep.ps["Axis"]);
                    }
                }
                else
                {
                    // Without RPath, the face is treated as a full revolution around rf.Origin,
                    // which is converted and then transformed.
                    ang = Math.PI * 2.0;
                    ep.ps["Ori"] = Utils.ConvertRevitInternalPointToCad(rf.Origin);//用在网格体里的方向
                    LogInfo(GlobalLogControl,"ORI:" + ep.ps["Ori"]);
                    if(gtf.needTransform)
                    {
                        ep.ps["Ori"] = gtf.tf.OfPoint(ep.ps["Ori"] as XYZ);
                    }
                }
                // ang is stored in degrees, so a π/2 span taken from RPath becomes 90.
                ep.ps["Ang"] = (double)ang / Math.PI * 180.0;

                LogInfo(GlobalLogControl,"ANG:" + ang);
                ret.Add(ep);
            }
        }
        /// <summary>
        /// Builds a type 2 record from the first two circular edges of a conical face. Each arc, or
        /// spline replaced by the arc through its first, last and middle tessellated points,
        /// supplies a centre and a radius: P1 and R1 first, then P2 and R2. Only the centres are
        /// transformed; R1 and R2 stay as converted.
        /// </summary>
        private static void ConvertConicalFaceToEpPrimary(List<EpPrimary> ret,GiTransform gtf,Face f,bool log = false)
        {
            if(f is ConicalFace)
            {
                //横截面是两个圆弧和两个线构成
                ConicalFace coif = f as ConicalFace;
                EpPrimary ep = new EpPrimary();
                ep.type = 2;
                ep.face = f;

                foreach(CurveLoop cl in coif.GetEdgesAsCurveLoops())
                {

                    IteratorCurveloop(cl,(c) =>
                    {
                        if(c is Arc)
                        {
                            var tarc = (c as Arc);
                            // Once P1 is set, the next circle from any loop fills P2 and ends that
                            // loop's walk; a loop visited later can overwrite P2 again.
                            if(ep.ps.ContainsKey("P1"))
                            {
                                ep.ps["P2"] = Utils.ConvertRevitInternalPointToCad(tarc.Center);
                                ep.ps["R2"] = Utils.ConvertRevitInternalValToCad(tarc.Radius);
                                return true;//P1、P2获得之后跳出
                            }
                            else
                            {
                                ep.ps["P1"] = Utils.ConvertRevitInternalPointToCad(tarc.Center);
                                ep.ps["R1"] = Utils.ConvertRevitInternalValToCad(tarc.Radius);
                            }
                        }
                        else if(c is HermiteSpline)
                        {
                            var hs = (c as HermiteSpline);
                            var par = hs.Tessellate();
                            var tmparc = Arc.Create(par.First(),par.Last(),par[par.Count / 2]);
                            if(ep.ps.ContainsKey("P1"))
                            {
                                ep.ps["P2"] = Utils.ConvertRevitInternalPointToCad(tmparc.Center);
                                ep.ps["R2"] = Utils.ConvertRevitInternalValToCad(tmparc.Radius);
                                return true;//P1、P2获得之后跳出
                            }
                            else
                            {
                                ep.ps["P1"] = Utils.ConvertRevitInternalPointToCad(tmparc.Center);
                                ep.ps["R1"] = Utils.ConvertRevitInternalValToCad(tmparc.Radius);
                            }
                        }
                        return false;
                    });
                }
                // The casts expect both P1 and P2 to have been found whenever a transform is
                // applied.
                if(gtf.needTransform)
                {
                    ep.ps["P1"] = gtf.tf.OfPoint((XYZ)ep.ps["P1"]);
                    ep.ps["P2"] = gtf.tf.OfPoint((XYZ)ep.ps["P2"]);
                }
                ret.Add(ep);
            }
        }
        #endregion
        #region 实体面生成EP基本体
        /// <summary>
        /// Builds one type 3 record per loop accepted by CheckPlanarfaceIsValidGeometry, with a
        /// fixed length of 0.01 along the face normal. Loop vertices are expressed in a local frame
        /// taken from the first three vertices and flattened to Z = 0. ORI, X and Y keep the frame
        /// in world terms.
        /// </summary>
        private static void ConvertPlanerFaceToEpPrimary(List<EpPrimary> ret,GiTransform gtf,Face f,List<ThreePointPlanarFace> hasUsedfaces,bool log = false)
        {
            if(f is PlanarFace)
            {
                PlanarFace pf = f as PlanarFace;
                List<CurveLoop> laveLoops = new List<CurveLoop>();
                if(!CheckPlanarfaceIsValidGeometry(pf,hasUsedfaces,ref laveLoops)) return;
                foreach(var laveLoop in laveLoops)
                {
                    EpPrimary ep = new EpPrimary();
                    ep.type = 3;
                    ep.face = f;
                    double rextrudeDirL = 0.01;
                    var extrudeDir = pf.FaceNormal;
                    ep.ps["LEN"] = rextrudeDirL;
                    ep.ps["DIR"] = extrudeDir;
                    LogInfo(log,"lunkuo:");
                    LogInfo(log,laveLoop);
                    ep.epv = EpProfileVertex.ConvertEpProfileVertexFull(laveLoop);
                    // The frame needs the first three vertices not to be collinear. Example:
                    // (0,0,0), (1,0,0), (1,1,0) give X (1,0,0), NZ (0,0,1) and Y (0,1,0).
                    var X = (ep.epv[1].vertex - ep.epv[0].vertex).Normalize();//扫描线投影平面X轴
                    var NZ = (X.CrossProduct(ep.epv[2].vertex - ep.epv[1].vertex)).Normalize();//扫描线投影平面Z轴
                    var Y = (NZ.CrossProduct(X)).Normalize();//扫描线投影平面Y轴
                    ep.ps["X"] = X;
                    ep.ps["Y"] = Y;
                    ep.ps["ORI"] = Utils.ConvertRevitInternalPointToCad(ep.epv[0].vertex);

                    LogInfo(log,X.ToString());
                    LogInfo(log,Y.ToString());
                    LogInfo(log,NZ.ToString());
                    Transform t1 = Transform.Identity;
                    t1.BasisX = X;
                    t1.BasisY = Y;
                    t1.BasisZ = NZ;
                    // The basis is orthonormal and its origin stays at zero, so the inverse maps
                    // world offsets into frame coordinates; this is why vertices are made relative
                    // to ORI first.
                    t1 = t1.Inverse;
                    foreach(var v in ep.epv)
                    {
                        v.vertex = Utils.ConvertRevitInternalPointToCad(v.vertex) - (ep.ps["ORI"] as XYZ);
                        v.vertex = t1.OfPoint(v.vertex);
                        v.vertex = new XYZ(v.vertex.X,v.vertex.Y,0);
                    }
                    // DIR is rotated into the same local frame, while X and Y stay world vectors
                    // and only get the instance transform below.
                    ep.ps["DIR"] = t1.OfVector(ep.ps["DIR"] as XYZ);
                    LogInfo(GlobalLogControl,"DIRPLANER:" + ep.ps["DIR"]);

                    if(gtf.needTransform)
                    {
                        ep.ps["ORI"] = gtf.tf.OfPoint(ep.ps["ORI"] as XYZ);
                        ep.ps["X"] = gtf.tf.OfVector(ep.ps["X"] as XYZ);
                        ep.ps["Y"] = gtf.tf.OfVector(ep.ps["Y"] as XYZ);
                    }
                    ret.Add(ep);
                }
            }
        }
        /// <summary>
        /// The first matching face type wins, and a face of none of these five types adds nothing.
        /// Only the planar converter receives hasUsedfaces.
        /// </summary>
        public static void ConvertFaceToEpPrimaryByType(Face f,ref List<EpPrimary> ret,GiTransform gtf,List<ThreePointPlanarFace> hasUsedfaces,bool log = false)
        {
            LogInfo(GlobalLogControl,"facecode:" + f.GetHashCode());
            if(f is CylindricalFace)
                ConvertCylindricalFaceToEpPrimary(ret,gtf,f,log);
            else if(f is RevolvedFace)
                ConvertRevolvedFaceToEpPrimary(ret,gtf,f,log);
            else if(f is ConicalFace)
                ConvertConicalFaceToEpPrimary(ret,gtf,f,log);
            else if(f is RuledFace)
                ConvertRuledFaceToEpPrimary(ret,gtf,f,log);
            else if(f is PlanarFace)
                ConvertPlanerFaceToEpPrimary(ret,gtf,f,hasUsedfaces,log);
        }
        #endregion

        #region 面生成EP基本体成员
        //确定类型传入EpPrimary
        private static void ConvertRuledFaceToEpPrimary(List<EpPrimary> ret,GiTransform gtf,Face f,bool log = false)
        {
            // Builds a type 3 extrusion record from a ruled face bounded by two arcs with parallel
            // normals. fpc is the first arc, and spc is the first later arc that matches it under
            // IsSameRuleProfile. The vector between their first tessellated points gives the
            // extrusion length, and a side line decides the direction.
            if(f is RuledFace)
            {

                //从导入结果来看面相同曲线有相同的f得到的f.GetHashcode是一样的，所以同一个的多个face可以实例化为和一个element
                RuledFace rf = f as RuledFace;

                EpPrimary ep = new EpPrimary();
                ep.type = 3;
                ep.face = f;
                Curve fpc = null;
                Curve spc = null;
                foreach(CurveLoop cl in rf.GetEdgesAsCurveLoops())
                {

                    IteratorCurveloop(cl,(cc) =>
                    {
                        if(cc is Arc)
                        {
                            if(fpc == null)
                            {
                                fpc = cc;
                            }
                            else//第一个保留，第二个相同规避
                            {
                                if(IsSameRuleProfile(cc,fpc))
                                {
                                    spc = cc;
                                    return true;
                                }
                            }
                        }
                        return false;
                    });
                }
                // Without both arcs, no record is produced.
                if(fpc == null || spc == null) return;
                var fpcs = fpc.Tessellate();
                var spcs = spc.Tessellate();
                //提取方向
                XYZ extrudeDir = spcs[0] - fpcs[0];
                LogInfo(log,"direxp:" + (spcs[0]) + "-" + (fpcs[0]));
                // A second pass over all loops looks at side lines parallel to extrudeDir. If the
                // line's start lies in fpc's plane, DIR follows the line; if its end lies there,
                // DIR is reversed; otherwise a start in spc's plane gives extrudeDir. Each plane
                // is taken from the arc's first three tessellated points.
                foreach(CurveLoop cl in rf.GetEdgesAsCurveLoops())
                {
                    IteratorCurveloop(cl,(cc) =>
                    {
                        if(cc is Line)
                        {
                            var line = cc as Line;
                            LogInfo(GlobalLogControl,"ld:" + (line.Direction));
                            LogInfo(GlobalLogControl,"ed:" + (extrudeDir));
                            if(!IsParallel(line.Direction,extrudeDir)) return false;
                            LogInfo(GlobalLogControl,"edgeline0:" + (line.GetEndPoint(0)));
                            LogInfo(GlobalLogControl,"edgeline1:" + (line.GetEndPoint(1)));
                            LogInfo(GlobalLogControl,"fpcs0:" + (fpcs[0]));
                            LogInfo(GlobalLogControl,"fpcs1:" + (fpcs[1]));
                            LogInfo(GlobalLogControl,"fpcs2:" + (fpcs[2]));
                            LogInfo(GlobalLogControl,"spcs0:" + (spcs[0]));
                            LogInfo(GlobalLogControl,"spcs1:" + (spcs[1]));
                            LogInfo(GlobalLogControl,"spcs2:" + (spcs[2]));
                            if(IsInPlane(fpcs[0],fpcs[1],fpcs[2],line.GetEndPoint(0)))
                            {
                                ep.ps["DIR"] = (line.Direction);
                                return true;
                            }
                            else if(IsInPlane(fpcs[0],fpcs[1],fpcs[2],line.GetEndPoint(1)))
                            {
                                ep.ps["DIR"] = (-line.Direction);
                                return true;
                            }
                            else//多个平行的时候，如窗侧边的默认撒谎是一样的，需要确定哪个是在顶部面的真正投影方向，因此需要判断是否不能构成一个面
                            {
                                if(IsInPlane(spcs[0],spcs[1],spcs[2],line.GetEndPoint(0)))
                                {
                                    ep.ps["DIR"] = extrudeDir;
                                }
                            }
                        }
                        return false;
                    });
                }
                //计算实际拉伸方向和长度
                double rextrudeDirL = extrudeDir.GetLength();
                extrudeDir = extrudeDir.Normalize();
                LogInfo(GlobalLogControl,"DIR:" + (extrudeDir));
                // If no side line set DIR, the normalized extrudeDir is used.
                if(!ep.ps.ContainsKey("DIR"))
                    ep.ps["DIR"] = extrudeDir;
                ep.ps["LEN"] = Utils.ConvertRevitInternalValToCad(rextrudeDirL);
                //横截面点集,拉伸面集合cvs[0]是pfc外扩之后的lunkuo，cvs[1]等于pfc


                LogInfo(log,"lunkuo:");
                // cvs only wraps fpc so it can be logged.
                CurveLoop cvs = new CurveLoop();
                cvs.Append(fpc);
                LogInfo(log,cvs);

                // Profile vertices come from fpc and are flattened into the frame built from their
                // first three points, exactly as in the planar converter; SECORI records spc's
                // first tessellated point, converted.
                ep.epv = EpProfileVertex.ConvertEpProfileVertex(fpc);
                //线坐标
                var X = (ep.epv[1].vertex - ep.epv[0].vertex).Normalize();//扫描线投影平面X轴
                var NZ = X.CrossProduct(ep.epv[2].vertex - ep.epv[1].vertex).Normalize();//扫描线投影平面Z轴
                var Y = NZ.CrossProduct(X).Normalize();//扫描线投影平面Y轴
                ep.ps["X"] = X;
                ep.ps["Y"] = Y;
                ep.ps["ORI"] = Utils.ConvertRevitInternalPointToCad(ep.epv[0].vertex);
                ep.ps["SECORI"] = Utils.ConvertRevitInternalPointToCad(spc.Tessellate()[0]);
                //acad 和 revit的旋转矩阵方向是相反的，因此需要转置
                LogInfo(GlobalLogControl,"X:" + (X));
                Transform t1 = Transform.Identity;
                t1.BasisX = X;
                t1.BasisY = Y;
                t1.BasisZ = NZ;
                t1 = t1.Inverse;
                LogInfo(log,"TFORI:" + t1.Origin);
                LogInfo(log,"TFX:" + t1.BasisX);
                LogInfo(log,"TFY:" + t1.BasisY);
                LogInfo(log,"TFZ:" + t1.BasisZ);
                foreach(var v in ep.epv)
                {
                    //为了加速，不用变到都-z，因为不管怎么变都会变到相同的最小值
                    v.vertex = Utils.ConvertRevitInternalPointToCad(v.vertex) - (ep.ps["ORI"]as XYZ);
                    LogInfo(log,"OV:" + (v.vertex));
                    v.vertex = t1.OfPoint(v.vertex);
                    LogInfo(log,"V:" + (v.vertex));
                    v.vertex = new XYZ(v.vertex.X,v.vertex.Y,0);
                    LogInfo(log,"V2D:" + (v.vertex));
                }
                // DIR is rotated into the local frame; ORI, SECORI, X and Y are then moved by the
                // instance transform when one applies.
                ep.ps["DIR"] = t1.OfVector(ep.ps["DIR"] as XYZ);
                if(gtf.needTransform)
                {
                    ep.ps["ORI"] = gtf.tf.OfPoint(ep.ps["ORI"] as XYZ);
                    ep.ps["SECORI"] = gtf.tf.OfPoint(ep.ps["SECORI"] as XYZ);
                    ep.ps["X"] = gtf.tf.OfVector(ep.ps["X"] as XYZ);
                    ep.ps["Y"] = gtf.tf.OfVector(ep.ps["Y"] as XYZ);
                }
                LogInfo(log,"ORI:" + ep.ps["ORI"]);
                LogInfo(log,"SECORI:" + ep.ps["SECORI"]);

                ret.Add(ep);

            }
        }
        #endregion
        #region 面生成polyface
        /// <summary>
        /// Creates a type 5 record without analysing the face: it keeps the face, the detail factor
        /// and the transform, and each call adds exactly one record.
        /// </summary>
        public static void ConvertFaceToEpPolyface(Face f,ref List<EpPrimary> ret,GiTransform gtf,double detail = 0.0,bool log = false)
        {
            EpPrimary ep = new EpPrimary();
            ep.face = f;
            ep.type = 5;
            ep.detailfac = detail;
            ep.gtf = gtf;
            ret.Add(ep);
        }
        #endregion
        #region PlanarFace和许多方法的冲突解决
        //弧方向必须平行面法线，连通方向必须平行面法线
        public static bool CheckPlanarfaceIsValidGeometry(PlanarFace face,List<ThreePointPlanarFace> hasUsedfaces,ref List<CurveLoop> cvs)
        {
            // A loop is kept when the cross product of its first two straight edges is parallel to
            // the face normal; loops with fewer than two lines are skipped. Accepted loops are
            // appended to cvs without clearing it, and the result is true when cvs holds any loop.
            IList<CurveLoop> pcs = face.GetEdgesAsCurveLoops();
            foreach(CurveLoop cl in pcs)
            {
                var ledges = new List<Line>();
                IteratorCurveloop(cl,c =>
                {
                    if(c is Line) ledges.Add(c as Line);
                    return false;
                });
                if(ledges.Count < 2) continue;
                var normal = ledges[0].Direction.CrossProduct(ledges[1].Direction);
                if(IsParallel(normal.Normalize(),face.FaceNormal)) cvs.Add(cl);
            }
            if(cvs.Count > 0) return true;
            else return false;
        }
        #endregion
        #region 导入EP基本体
        public static void ConvertSolidFaceToEpPrimary(Solid s,ref List<EpPrimary> ret,GiTransform gtf,List<ThreePointPlanarFace> tppf)
        {
            foreach(Face f in s.Faces)
            {
                // Faces already represented in ret, as judged by FaceUtil.IsEqualFace, are
                // skipped.
                if(CheckContainsFace(ret,f)) continue;
                ConvertFaceToEpPrimaryByType(f,ref ret,gtf,tppf);
            }
        }
        /// <summary>
        /// Every face becomes a polyface record, with no duplicate check.
        /// </summary>
        public static void ConvertSolidFaceToEpPolyface(Solid s,ref List<EpPrimary> ret,GiTransform gtf,double detail = 0.0)
        {
            foreach(Face f in s.Faces)
            {
                ConvertFaceToEpPolyface(f,ref ret,gtf,detail);
            }
        }
        /// <summary>
        /// Symbol geometry is in the symbol's own coordinates, so each Solid gets a GiTransform set
        /// from gi.Transform. Its origin is passed through the point conversion to match vertices
        /// that are converted before being transformed. Only solids directly inside the symbol are
        /// converted.
        /// </summary>
        public static void ConvertGeometryInstanceToEpPrimary(GeometryObject obj,ref List<EpPrimary> ret,bool needtransform,List<ThreePointPlanarFace> tppf)
        {
            GeometryInstance gi = (GeometryInstance)obj;
            var gele = gi.GetSymbolGeometry();
            var geomIter = gele.GetEnumerator();
            geomIter.Reset();
            while(geomIter.MoveNext())
            {
                var o = geomIter.Current;
                if(o is Solid)
                {
                    Solid s = o as Solid;
                    GiTransform gtf = new GiTransform();
                    gtf.needTransform = true;//可以传入进来，由外面的上下文决定是否需要转置
                    gtf.tf = gi.Transform;//很像转置，就像一个局部坐标系转到全局坐标系的转置矩阵S=S*
                    gtf.tf.Origin = Utils.ConvertRevitInternalPointToCad(gtf.tf.Origin);
                    ConvertSolidFaceToEpPrimary(s,ref ret,gtf,tppf);
                }
            }
        }
        /// <summary>
        /// Works like the primary version, except that nested GeometryInstance objects are handled
        /// by a recursive call.
        /// </summary>
        public static void ConvertGeometryInstanceToEpPolyface(GeometryObject obj,ref List<EpPrimary> ret,bool needtransform,double detail = 0.0)
        {
            GeometryInstance gi = (GeometryInstance)obj;
            var gele = gi.GetSymbolGeometry();
            var geomIter = gele.GetEnumerator();
            geomIter.Reset();
            while(geomIter.MoveNext())
            {
                var o = geomIter.Current;
                if(o is Solid)
                {
                    Solid s = o as Solid;
                    GiTransform gtf = new GiTransform();
                    gtf.needTransform = true;//可以传入进来，由外面的上下文决定是否需要转置
                    gtf.tf = gi.Transform;//很像转置，就像一个局部坐标系转到全局坐标系的转置矩阵S=S*
                    gtf.tf.Origin = Utils.ConvertRevitInternalPointToCad(gtf.tf.Origin);
                    ConvertSolidFaceToEpPolyface(s,ref ret,gtf,detail);
                }
                else
                {
                    GeometryInstance ge = o as GeometryInstance;
                    if(ge != null)
                    {
                        ConvertGeometryInstanceToEpPolyface(o as GeometryInstance,ref ret,true,detail);
                    }
                }
            }
        }
        /// <summary>
        /// True only when Elements.GetElementCate returns the name of
        /// BuiltInCategory.OST_PipeFitting.
        /// </summary>
        public static bool CheckElementNeedTransform(Element e)
        {
            return Elements.GetElementCate(e) == BuiltInCategory.OST_PipeFitting.ToString();
        }
        /// <summary>
        /// Keeps the first of each group of records that IsEqualToPrimary treats as equal,
        /// preserving input order at quadratic cost. Example: A, B, A′ with A′ equal to A gives A,
        /// B.
        /// </summary>
        public static List<EpPrimary> DuplicatePrimary(List<EpPrimary> inputs)
        {
            List<EpPrimary> ret = new List<EpPrimary>();
            for(int i = 0;i < inputs.Count;i++)
            {
                bool isduplicate = false;
                for(int j = 0;j < ret.Count;j++)
                {
                    if(inputs[i].IsEqualToPrimary(ret[j]))
                    {
                        isduplicate = true;
                        break;
                    }
                }
                if(!isduplicate)
                    ret.Add(inputs[i]);
            }
            return ret;
        }
        /// <summary>
        /// For each cylindrical face, every edge arc whose normal is parallel to the axis
        /// contributes a ThreePointPlanarFace built from its first three tessellated points, the
        /// plane of that circular end. Other face types add nothing, and arcs lying on the same
        /// plane can add repeated entries.
        /// </summary>
        public static List<ThreePointPlanarFace> GetSolidHasUsedPlanarFace(Solid s)
        {
            List<ThreePointPlanarFace> ret = new List<ThreePointPlanarFace>();
            foreach(Face f in s.Faces)
            {
                if(f is CylindricalFace)
                {
                    CylindricalFace cf = f as CylindricalFace;
                    var edgeloops = f.GetEdgesAsCurveLoops();
                    foreach(var eps in edgeloops)
                    {
                        IteratorCurveloop(eps,c =>
                        {
                            if(c is Arc)
                            {
                                var arc = c as Arc;
                                LogInfo(GlobalLogControl,"Normal:" + arc.Normal);
                                if(IsParallel(arc.Normal,cf.Axis))
                                {
                                    var pts = arc.Tessellate();
                                    ret.Add(new ThreePointPlanarFace(pts[0],pts[1],pts[2]));
                                }
                            }
                            return false;
                        });
                    }
                }
            }

            return ret;

        }
        /// <summary>
        /// Uses untransformed symbol geometry and only the solids directly inside it; the collected
        /// points are logged when GlobalLogControl is set.
        /// </summary>
        public static List<ThreePointPlanarFace> GetGeometryInstanceHasUsedPlanarFace(GeometryInstance gi)
        {
            List<ThreePointPlanarFace> ret = new List<ThreePointPlanarFace>();
            var gele = gi.GetSymbolGeometry();
            var geomIter = gele.GetEnumerator();
            geomIter.Reset();
            while(geomIter.MoveNext())
            {
                var obj = geomIter.Current;
                if(obj is Solid)
                {
                    Solid s = obj as Solid;
                    ret.AddRange(GetSolidHasUsedPlanarFace(s));
                }
            }
            LogInfo(GlobalLogControl,"HasUsedFaceCount:" + ret.Count);
            foreach(var r in ret)
            {
                LogInfo(GlobalLogControl,"p1:" + r.p1);
                LogInfo(GlobalLogControl,"p2:" + r.p2);
                LogInfo(GlobalLogControl,"p3:" + r.p3);
            }
            return ret;
        }
        public static List<ThreePointPlanarFace> GetElemHasUsedPlanerFace(Element e)
        {
            List<ThreePointPlanarFace> ret = new List<ThreePointPlanarFace>();
            // These options match those of GetElementEpPrimary, so the planes come from the same
            // geometry that is converted; a null geometry gives an empty list.
            var opt = new Options();
            opt.IncludeNonVisibleObjects = false;
            opt.View = e.Document.ActiveView;
            opt.ComputeReferences = true;

            var geom = e.get_Geometry(opt);
            if(geom == null) return ret;
            var geomIter = geom.GetEnumerator();
            geomIter.Reset();
            while(geomIter.MoveNext())
            {
                var obj = geomIter.Current;
                if(obj is GeometryInstance)
                {
                    GetGeometryInstanceHasUsedPlanarFace(obj as GeometryInstance);
                }
                if(obj is Solid)
                {
                    ret = GetSolidHasUsedPlanarFace(obj as Solid);
                }
            }
            return ret;
        }
        //先cvurveloop 再facelist
        public static List<EpPrimary> GetElementEpPrimary(Element e,bool dup = true)
        {
            // Returns an empty list when the element has no geometry for the active view.
            List<EpPrimary> ret = new List<EpPrimary>();
            var opt = new Options();
            opt.IncludeNonVisibleObjects = false;
            opt.View = e.Document.ActiveView;
            opt.ComputeReferences = true;
            var geom = e.get_Geometry(opt);
            if(geom == null) return ret;
            // The cylinder end planes are gathered first so that every face conversion can receive
            // them.
            List<ThreePointPlanarFace> tppf = GetElemHasUsedPlanerFace(e);
            var isTransform = CheckElementNeedTransform(e);
            var geomIter = geom.GetEnumerator();
            geomIter.Reset();
            while(geomIter.MoveNext())
            {
                var obj = geomIter.Current;
                if(obj is GeometryInstance)
                {
                    ConvertGeometryInstanceToEpPrimary(obj,ref ret,isTransform,tppf);
                }
                if(obj is Solid)
                {
                    Solid s = obj as Solid;
                    // Solids held directly by the element get a fresh GiTransform with its default
                    // values.
                    GiTransform gtf = new GiTransform();
                    ConvertSolidFaceToEpPrimary(s,ref ret,gtf,tppf);
                }
            }
            if(dup)
            {
                // With dup true, the deduplicated list is returned.
                var dupppri = DuplicatePrimary(ret);
                return dupppri;
            }
            else
            {
                DuplicatePrimary(ret);
                return ret;
            }
        }
        /// <summary>
        /// Unlike GetElementEpPrimary, no view is set. The detail level starts at 1 +
        /// Param.GetViewDetail(e) and rises one step whenever nothing was collected. With
        /// ViewDetailLevel values Coarse 1, Medium 2 and Fine 3, a Coarse start retries at Medium
        /// and Fine, then stops with an empty list.
        /// </summary>
        public static List<EpPrimary> GetElementEpPolyface(Element e)
        {
            List<EpPrimary> ret = new List<EpPrimary>();
            var opt = new Options();
            opt.IncludeNonVisibleObjects = false;
            opt.ComputeReferences = true;
            opt.DetailLevel = (ViewDetailLevel)(1 + Param.GetViewDetail(e));
            while(true)
            {
                var geom = e.get_Geometry(opt);
                if(geom == null) return ret;
                var isTransform = CheckElementNeedTransform(e);
                var geomIter = geom.GetEnumerator();
                geomIter.Reset();
                while(geomIter.MoveNext())
                {
                    var obj = geomIter.Current;
                    if(obj is GeometryInstance)
                    {
                        // Instance geometry always gets a transform, and both paths pass the
                        // element's detail factor from Param.GetViewDetailFac.
                        ConvertGeometryInstanceToEpPolyface(obj,ref ret,true,Param.GetViewDetailFac(e));
                    }
                    if(obj is Solid)
                    {
                        Solid s = obj as Solid;
                        GiTransform gtf = new GiTransform();
                        ConvertSolidFaceToEpPolyface(s,ref ret,gtf,Param.GetViewDetailFac(e));
                    }
                }
                // An empty result moves DetailLevel one step finer and repeats the whole
                // collection; passing Fine ends the loop.
                if(ret.Count == 0)
                {
                    var dl = opt.DetailLevel++;
                    if(opt.DetailLevel <= ViewDetailLevel.Fine) continue; else break;
                }
                else break;
            }

            return ret;

        }
        #endregion
    }
}
