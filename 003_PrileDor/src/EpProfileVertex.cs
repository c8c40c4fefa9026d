/*
 * Holds profile points tagged with an integer flag, builds ordered lists of them from Revit curves
 * or curve loops, and writes each point to a binary stream. The overloads differ in how they flag
 * points and how they treat shared ends.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Linq;
using System.IO;

#nullable disable

namespace PrileDor;

public class EpProfileVertex
{
  public int flag;
  public XYZ vertex;

  public EpProfileVertex(int f, XYZ v)
  {
    this.flag = f;
    this.vertex = v;
  }

  public override string ToString()
  {
    return this.flag.ToString() + ":" + this.vertex.ToString();
  }

  /// <summary>
  /// Writes a 4-byte int and then three 8-byte doubles, and returns that byte count: 4 + 3 × 8 =
  /// 28.
  /// </summary>
  public int SerialOut(BinaryWriter bw)
  {
    bw.Write(this.flag);
    bw.Write(this.vertex.X);
    bw.Write(this.vertex.Y);
    bw.Write(this.vertex.Z);
    return 28;
  }

  public static List<EpProfileVertex> ConvertEpProfileVertex(Curve c)
  {
    List<EpProfileVertex> pvs = new List<EpProfileVertex>();
    if (c is Arc)
    {
      Arc arc = c as Arc;
      // An arc yields only three vertices, however many points the tessellation gives: the first
      // and last are flagged 2 and the second tessellated point is flagged 3.
      IList<XYZ> xyzList = (IList<XYZ>) arc.Tessellate();
      pvs.Add(new EpProfileVertex(2, (XYZ) xyzList[0]));
      pvs.Add(new EpProfileVertex(3, xyzList[1]));
      pvs.Add(new EpProfileVertex(2, xyzList[xyzList.Count - 1]));
    }
    else if (c is Line)
    {
      Line line = c as Line;
      XYZ xyz1 = line.GetEndPoint(0);
      XYZ xyz2 = line.GetEndPoint(1);
      pvs.Add(new EpProfileVertex(1, xyz1));
      pvs.Add(new EpProfileVertex(4, xyz2));
    }
    else
    {
      foreach (XYZ xyz in (IEnumerable<XYZ>) c.Tessellate())
        pvs.Add(new EpProfileVertex(1, xyz));
      // Curves other than arcs and lines keep every tessellated point, and the last point is
      // reflagged 4.
      pvs[pvs.Count - 1].flag = 4;
    }
    return pvs;
  }
  /// <summary>
  /// Non-line curves are dropped. A four-line square gives 2 points for the first line, 1 each for
  /// the next two because their starts match the previous end, and a flag-4 end for the last: 5 in
  /// all.
  /// </summary>
  public static List<EpProfileVertex> ConvertEpProfileVertex(CurveLoop cl)
  {
    List<Line> ledges = new List<Line>();
    GeometryUtil.IteratorCurveloop(cl, (GeometryUtil.ProcessIterCurve) (c =>
    {
      if (c is Line)
        ledges.Add(c as Line);
      return false;
    }));
    List<EpProfileVertex> ret = new List<EpProfileVertex>();
    for (int index = 0; index < ((IEnumerable<Line>) ledges).Count<Line>(); index++)
    {
      Line line = ledges[index];
      XYZ endPoint1 = line.GetEndPoint(0);
      XYZ endPoint2 = line.GetEndPoint(1);
      if (index == 0)
      {
        ret.Add(new EpProfileVertex(1, endPoint1));
        ret.Add(new EpProfileVertex(1, endPoint2));
      }
      else if (index == ((IEnumerable<Curve>) cl).Count<Curve>() - 1)
      {
        if (!endPoint1.IsAlmostEqualTo(((IEnumerable<EpProfileVertex>) ret).Last<EpProfileVertex>().vertex))
          ret.Add(new EpProfileVertex(1, endPoint1));
        ret.Add(new EpProfileVertex(4, endPoint2));
      }
      else
      {
        if (!endPoint1.IsAlmostEqualTo(((IEnumerable<EpProfileVertex>) ret).Last<EpProfileVertex>().vertex))
          ret.Add(new EpProfileVertex(1, endPoint1));
        ret.Add(new EpProfileVertex(1, endPoint2));
      }
    }
    return ret;
  }
  /// <summary>
  /// After the first curve, each curve's first point is dropped as the previous end. A line
  /// followed by a 5-point arc gives 2 + 4 = 6 vertices. Other curve types are skipped.
  /// </summary>
  public static List<EpProfileVertex> ConvertEpProfileVertexFull(CurveLoop cl)
  {
    List<EpProfileVertex> ret = new List<EpProfileVertex>();
    GeometryUtil.IteratorCurveloop(cl, (GeometryUtil.ProcessIterCurve) (c =>
    {
      if (c is Arc)
      {
        Arc arc = c as Arc;
        if (ret.Count == 0)
        {
          IList<XYZ> xyzList = (IList<XYZ>) arc.Tessellate();
          for (int index = 0; index < xyzList.Count; ++index)
            ret.Add(new EpProfileVertex(1, xyzList[index]));
        }
        else
        {
          IList<XYZ> xyzList = (IList<XYZ>) arc.Tessellate();
          for (int index = 1; index < xyzList.Count; ++index)
            ret.Add(new EpProfileVertex(1, xyzList[index]));
        }
      }
      else if (c is Line)
      {
        Line line = c as Line;
        if (ret.Count == 0)
        {
          ret.Add(new EpProfileVertex(1, line.GetEndPoint(0)));
          ret.Add(new EpProfileVertex(1, line.GetEndPoint(1)));
        }
        else
          ret.Add(new EpProfileVertex(1, line.GetEndPoint(1)));
      }
      return false;
    }));
    return ret;
  }
}
