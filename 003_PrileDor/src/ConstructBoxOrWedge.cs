/*
 * Collects planar faces into a chain joined by shared edges, then turns the chain into a primitive
 * record with an origin, axes and sizes. AppendFace keeps a face only if it shares an edge with a
 * face already held, and it logs each link as an AdjFace. ConvertToEpPrimary runs after all
 * appends: it closes the ring between the last and first faces and reads only the first link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Rectangle = System.Drawing.Rectangle;
using System.Windows;
using System.Windows.Interop;
using Application = Autodesk.Revit.Creation.Application;
using Line = Autodesk.Revit.DB.Line;
using Math = System.Math;

#nullable disable

namespace PrileDor;

public class ConstructBoxOrWedge
{
  private List<PlanarFace> geo;
  private List<ConstructBoxOrWedge.AdjFace> adjs;

  public ConstructBoxOrWedge()
  {
    this.geo = new List<PlanarFace>();
    this.adjs = new List<ConstructBoxOrWedge.AdjFace>();
  }

  /// <summary>
  /// Only each face's first curve loop is used. Two curves match when their start-to-end vectors
  /// are equal (c.end - c.start == cc.end - cc.start), wherever the curves lie. If the matching
  /// curve of l is not a Line, edge becomes null.
  /// </summary>
  public bool HasCommonEdge(PlanarFace l, PlanarFace r, ref Line edge)
  {
    CurveLoop cvl = l.GetEdgesAsCurveLoops()[0];
    CurveLoop cvr = r.GetEdgesAsCurveLoops()[0];
    bool has = false;
    Line e = (Line) null;
    GeometryUtil.IteratorCurveloop(cvl, (GeometryUtil.ProcessIterCurve) (c =>
    {
      GeometryUtil.IteratorCurveloop(cvr, (GeometryUtil.ProcessIterCurve) (cc =>
      {
        if (!(c.GetEndPoint(0) - cc.GetEndPoint(0) + (cc.GetEndPoint(1) - c.GetEndPoint(1))).IsZeroLength())
          return false;
        has = true;
        e = c as Line;
        return true;
      }));
      return has;
    }));
    if (has)
      edge = e;
    return has;
  }

  /// <summary>
  /// Returns false and stores nothing when f shares an edge with no held face. Held faces with the
  /// same hash code as f are skipped as the same face.
  /// </summary>
  public bool AppendFace(PlanarFace f)
  {
    if (this.geo.Count == 0)
    {
      this.geo.Add(f);
      return true;
    }
    for (int index = 0; index < this.geo.Count; ++index)
    {
      PlanarFace geoElement = this.geo[index];
      if (geoElement.GetHashCode() != f.GetHashCode())
      {
        Line edge = (Line) null;
        if (this.HasCommonEdge(geoElement, f, ref edge))
        {
          // If the neighbour is at the tail, f goes after it; for any other neighbour, f is
          // inserted just before it.
          if ((GeometryObject) geoElement == (GeometryObject) this.geo.Last<PlanarFace>())
            this.geo.Add(f);
          else
            this.geo.Insert(index, f);
          ConstructBoxOrWedge.AdjFace adjFace = new ConstructBoxOrWedge.AdjFace();
          adjFace.set(geoElement, f, edge);
          this.adjs.Add(adjFace);
          return true;
        }
      }
    }
    return false;
  }

  public EpPrimary ConvertToEpPrimary(GiTransform gtf)
  {
    Line line = (Line) null;
    // With four faces added in ring order, the appends give three links and this check adds the
    // fourth. Last throws if nothing was appended.
    if (this.HasCommonEdge(this.geo.Last<PlanarFace>(), this.geo.First<PlanarFace>(), ref line))
    {
      ConstructBoxOrWedge.AdjFace adjFace = new ConstructBoxOrWedge.AdjFace();
      adjFace.set(this.geo.Last<PlanarFace>(), this.geo.First<PlanarFace>(), line);
      this.adjs.Add(adjFace);
    }
    GeometryUtil.LogInfo(GeometryUtil.GlobalLogControl, "GeoCount:" + this.geo.Count.ToString());
    GeometryUtil.LogInfo(GeometryUtil.GlobalLogControl, "AdjsCount:" + this.adjs.Count.ToString());
    if (this.geo.Count < 4 || this.adjs.Count < 4)
      return (EpPrimary) null;
    EpPrimary ep = new EpPrimary();
    ep.type = 4;
    foreach (ConstructBoxOrWedge.AdjFace adj in this.adjs)
    {
      GeometryUtil.LogInfo(GeometryUtil.GlobalLogControl, adj.getEdge());
    }
    // The origin, X axis and L come from the first link's edge, converted from Revit internal
    // units.
    Line l1 = this.adjs[0].getEdge();
    ep.ps["ORI"] = (object) Utils.ConvertRevitInternalPointToCad(l1.GetEndPoint(0));
    ep.ps["XVEC"] = (object) l1.Direction.Normalize();
    ep.ps["L"] = (object) Utils.ConvertRevitInternalValToCad(l1.Length);
    CurveLoop ledges1 = this.adjs[0].getFace1().GetEdgesAsCurveLoops()[0];
    // W and YVEC come from the first edge of the face that is not parallel to the shared edge.
    // Every curve is cast to Line, so these loops must be all lines.
    GeometryUtil.IteratorCurveloop(ledges1, (GeometryUtil.ProcessIterCurve) (c =>
    {
      Line e = c as Line;
      if (GeometryUtil.IsParallel(e.Direction, this.adjs[0].getEdge().Direction))
        return false;
      ep.ps["YVEC"] = (object) e.Direction.Normalize();
      ep.ps["W"] = (object) Utils.ConvertRevitInternalValToCad(e.Length);
      return true;
    }));
    CurveLoop ledges2 = this.adjs[0].getFace2().GetEdgesAsCurveLoops()[0];
    GeometryUtil.IteratorCurveloop(ledges2, (GeometryUtil.ProcessIterCurve) (c =>
    {
      Line e = c as Line;
      if (GeometryUtil.IsParallel(e.Direction, this.adjs[0].getEdge().Direction))
        return false;
      ep.ps["H"] = (object) Utils.ConvertRevitInternalValToCad(e.Length);
      return true;
    }));
    // Only ORI, XVEC and YVEC are transformed; L, W and H keep their computed values.
    if (gtf.needTransform)
    {
      ep.ps["ORI"] = (object) gtf.tf.OfPoint(ep.ps["ORI"] as XYZ);
      ep.ps["XVEC"] = (object) gtf.tf.OfVector(ep.ps["XVEC"] as XYZ);
      ep.ps["YVEC"] = (object) gtf.tf.OfVector(ep.ps["YVEC"] as XYZ);
    }
    return ep;
  }

  public struct AdjFace
  {
    private PlanarFace f1;
    private PlanarFace f2;
    private Line l;

    public void set(PlanarFace pf1, PlanarFace pf2, Line line)
    {
      this.f1 = pf1;
      this.f2 = pf2;
      this.l = line;
    }

    public Line getEdge()
    {
      return this.l;
    }

    public PlanarFace getFace1()
    {
      return this.f1;
    }

    public PlanarFace getFace2()
    {
      return this.f2;
    }
  }
}
