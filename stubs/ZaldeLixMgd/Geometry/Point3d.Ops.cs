// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.Geometry): Point3d's arithmetic, transformation and text form.
using System.Globalization;

namespace EvnoTec.ZaldeLix.Geometry
{
    public partial struct Point3d
    {
        public Point3d(double[] xyz) : this(xyz[0], xyz[1], xyz[2]) { }

        public static Point3d Origin
        {
            get { return new Point3d(0, 0, 0); }
        }

        public double DistanceTo(Point3d p)
        {
            return (p - this).Length;
        }

        public Point3d TransformBy(Matrix3d m)
        {
            return m.Apply(X, Y, Z, 1);
        }

        public Point3d Add(Vector3d v)
        {
            return this + v;
        }

        public static Point3d operator +(Point3d p, Vector3d v)
        {
            return new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        }

        public static Point3d operator -(Point3d p, Vector3d v)
        {
            return new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        }

        public static Vector3d operator -(Point3d a, Point3d b)
        {
            return new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static bool operator ==(Point3d a, Point3d b)
        {
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }

        public static bool operator !=(Point3d a, Point3d b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Point3d p && p == this;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() * 31) ^ (Z.GetHashCode() * 17);
        }

        public double[] ToArray()
        {
            return new[] { X, Y, Z };
        }

        /// <summary>"x,y,z" in invariant culture, the form the stand-in's drawing files use.</summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z);
        }

        public static Point3d Parse(string text)
        {
            var parts = text.Split(',');
            double[] v = new double[3];
            for (int i = 0; i < parts.Length && i < 3; i++)
                v[i] = double.Parse(parts[i], CultureInfo.InvariantCulture);
            return new Point3d(v);
        }
    }
}
