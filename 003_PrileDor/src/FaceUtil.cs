/*
 * Compares Revit curves and faces geometrically: first their exact runtime types, then key
 * measurements through GeometryUtil.IsEqual.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Rectangle = System.Drawing.Rectangle;
using System.Windows; 
using System.Windows.Interop;
using Application = Autodesk.Revit.Creation.Application;
using Line = Autodesk.Revit.DB.Line;
using Math = System.Math;

namespace PrileDor
{
	public class FaceUtil
	{
		
		/// <summary>
		/// Endpoints are compared in order, so a reversed copy of a line is not equal.
		/// </summary>
		public static bool IsEqualLine(Line l, Line r)
		{
			return GeometryUtil.IsEqual(l.GetEndPoint(0), r.GetEndPoint(0)) &&
			       GeometryUtil.IsEqual(l.GetEndPoint(1), r.GetEndPoint(1));
		}

		/// <summary>
		/// Arcs must share their center, normal, radius and both endpoints in order.
		/// </summary>
		public static bool IsEqualArc(Arc l, Arc r)
		{
            return	GeometryUtil.IsEqual(l.Center, r.Center) &&
			        GeometryUtil.IsEqual(l.Normal, r.Normal) &&
			        GeometryUtil.IsEqual(l.Radius, r.Radius) &&
			        GeometryUtil.IsEqual(l.GetEndPoint(0), r.GetEndPoint(0)) &&
			        GeometryUtil.IsEqual(l.GetEndPoint(1), r.GetEndPoint(1));
		}

		/// <summary>
		/// Types must match exactly. Curves other than arcs and lines are compared by length and
		/// endpoints only.
		/// </summary>
		public static bool IsEqualCurve(Curve l, Curve r)
		{
			if (l.GetType() != r.GetType())
				return false;
			else if (l is Arc)
				return IsEqualArc(l as Arc, r as Arc);
			else if (l is Line)
				return IsEqualLine(l as Line, r as Line);
            return GeometryUtil.IsEqual(l.Length, r.Length) &&
                   GeometryUtil.IsEqual(l.GetEndPoint(0), r.GetEndPoint(0)) &&
                   GeometryUtil.IsEqual(l.GetEndPoint(1), r.GetEndPoint(1));
		} 
		
		/// <summary>
		/// Only two ConicalFace instances can compare equal, by origin, axis, area and half angle.
		/// Cylindrical, revolved, planar and every other face type return false.
		/// </summary>
		public static bool IsEqualFace(Face f1,Face f2)
        {
            if (f1.GetType() != f2.GetType())
                return false;
            if (f1.GetType() == typeof(CylindricalFace))
            {
                return false;
            }
            if (f1.GetType() == typeof(RevolvedFace))
            {
                return false;
            }
            if(f1.GetType()==typeof(ConicalFace))
            {
                ConicalFace cf1 = f1 as ConicalFace;
                ConicalFace cf2 = f2 as ConicalFace;
                if (!GeometryUtil.IsEqual(cf1.Origin, cf2.Origin))
                    return false;
                if (!GeometryUtil.IsEqual(cf1.Axis, cf2.Axis))
                    return false;
                if (!GeometryUtil.IsEqual(cf1.Area, cf2.Area))
                    return false;
                if (!GeometryUtil.IsEqual(cf1.HalfAngle, cf2.HalfAngle))
                    return false;
                return true;
            }
            return false;
        }
    }
}
