/*
 * Wraps a planar face with two public flags, valid starting true and use starting false; nothing
 * here changes them afterwards.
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

public class ValidPlanarFace
{
  public PlanarFace face;
  public bool valid;
  public bool use;

  public ValidPlanarFace(PlanarFace f)
  {
    this.face = f;
    this.valid = true;
    this.use = false;
  }
}
