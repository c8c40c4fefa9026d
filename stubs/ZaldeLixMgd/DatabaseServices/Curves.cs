// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.DatabaseServices): the plain entities of a drawing.
using System;
using EvnoTec.ZaldeLix.Geometry;

namespace EvnoTec.ZaldeLix.DatabaseServices
{
    public partial class Curve : Entity
    {
    }

    public partial class Line : Curve
    {
        public Line() { }

        public Line(Point3d start, Point3d end)
        {
            StartPoint = start;
            EndPoint = end;
        }

        public Point3d StartPoint { get; set; }

        public Point3d EndPoint { get; set; }

        public double Length
        {
            get { return StartPoint.DistanceTo(EndPoint); }
        }

        public override Extents3d GeometricExtents
        {
            get
            {
                return new Extents3d(
                    new Point3d(Math.Min(StartPoint.X, EndPoint.X), Math.Min(StartPoint.Y, EndPoint.Y), Math.Min(StartPoint.Z, EndPoint.Z)),
                    new Point3d(Math.Max(StartPoint.X, EndPoint.X), Math.Max(StartPoint.Y, EndPoint.Y), Math.Max(StartPoint.Z, EndPoint.Z)));
            }
        }
    }

    public partial class Circle : Curve
    {
        public Point3d Center { get; set; }

        public double Radius { get; set; }

        public double Area
        {
            get { return Math.PI * Radius * Radius; }
        }

        public override Extents3d GeometricExtents
        {
            get { return new Extents3d(new Point3d(Center.X - Radius, Center.Y - Radius, Center.Z), new Point3d(Center.X + Radius, Center.Y + Radius, Center.Z)); }
        }
    }

    public partial class Polyline : Curve
    {
    }

    public partial class Solid3d : Entity
    {
    }

    /// <summary>A drawing's geographic location; the stand-in's drawings have none.</summary>
    public partial class GeoLocationData : DBObject
    {
    }
}
