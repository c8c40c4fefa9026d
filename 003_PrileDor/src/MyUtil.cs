/*
 * Revit geometry helpers: a comparer that puts first the line owning the endpoint nearest basept,
 * a face paired with a reference point and ordered by that point's Z, and a transform paired with
 * a flag saying whether to apply it.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PrileDor
{
    public class ComparerSortLineByDirection : Comparer<Line>
    {
        public XYZ basept;
        public override int Compare(Line? x, Line? y)
        {
            if(x==null || y==null)
                return -1;
            double xp0 = Math.Abs((x.GetEndPoint(0).DistanceTo(basept)));
            double xp1 = Math.Abs((x.GetEndPoint(1).DistanceTo(basept)));
            double yp0 = Math.Abs((y.GetEndPoint(0).DistanceTo(basept)));
            double yp1 = Math.Abs((y.GetEndPoint(1).DistanceTo(basept)));
            double minv = Math.Min(Math.Min(Math.Min(xp0, xp1), yp0), yp1);
            // Returns -1 when x owns the closest of the four endpoints, else 1. Example: with
            // basept at the origin, x endpoints 2 and 5 away and y endpoints 1 and 4 away, the
            // minimum 1 belongs to y, so y sorts first.
            if (GeometryUtil.IsEqual(xp0,minv) || GeometryUtil.IsEqual(xp1,minv))
                return -1;
            return 1;
        }
    }

    public class SortFace
    {
        public XYZ pt;
        public Face f;
    }

    public class ComparerSortFaceByZ : Comparer<SortFace>
    {
        public override int Compare(SortFace? x, SortFace? y)
        {
            if (x.pt.Z - y.pt.Z < 0)
                return -1;
            else if (Math.Abs(x.pt.Z - y.pt.Z) < 0.000001)
                return 0;
            else
                return 1;
        }
    }

    public class GiTransform
    {
        public bool needTransform;
        public Transform tf;

        public GiTransform()//需要初始化
        {
            needTransform = false;
            tf = Transform.Identity;
        }
    }
}
