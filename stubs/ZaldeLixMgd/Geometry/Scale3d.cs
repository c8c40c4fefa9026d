// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.Geometry): scale factors and extents.
using System;
using System.Globalization;

namespace EvnoTec.ZaldeLix.Geometry
{
    public partial struct Scale3d
    {
        public Scale3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Scale3d(double factor) : this(factor, factor, factor) { }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public bool IsProportional()
        {
            return Math.Abs(X - Y) < 1e-10 && Math.Abs(X - Z) < 1e-10;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z);
        }

        public static Scale3d Parse(string text)
        {
            var p = Point3d.Parse(text);
            return new Scale3d(p.X, p.Y, p.Z);
        }
    }

    public partial struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max)
        {
            MinPoint = min;
            MaxPoint = max;
        }

        public Point3d MinPoint { get; }

        public Point3d MaxPoint { get; }
    }
}
