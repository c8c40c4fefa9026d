/*
 * Holds three points, given in order, as plain public fields with no checks; the type does nothing
 * else with them.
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

#nullable disable

namespace PrileDor;

public class ThreePointPlanarFace
{
  public XYZ p1;
  public XYZ p2;
  public XYZ p3;

  public ThreePointPlanarFace(XYZ pt1, XYZ pt2, XYZ pt3)
  {
    this.p1 = pt1;
    this.p2 = pt2;
    this.p3 = pt3;
  }
}
