// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.Geometry): Vector3d's axes, arithmetic and text form.
using System;
using System.Globalization;

namespace EvnoTec.ZaldeLix.Geometry
{
    public partial struct Vector3d
    {
        public static Vector3d XAxis { get { return new Vector3d(1, 0, 0); } }

        public static Vector3d YAxis { get { return new Vector3d(0, 1, 0); } }

        public static Vector3d ZAxis { get { return new Vector3d(0, 0, 1); } }

        public double Length
        {
            get { return Math.Sqrt(X * X + Y * Y + Z * Z); }
        }

        public Vector3d CrossProduct(Vector3d v)
        {
            return new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        }

        public double DotProduct(Vector3d v)
        {
            return X * v.X + Y * v.Y + Z * v.Z;
        }

        public Vector3d GetNormal()
        {
            double l = Length;
            return l == 0 ? this : new Vector3d(X / l, Y / l, Z / l);
        }

        public Vector3d TransformBy(Matrix3d m)
        {
            var p = m.Apply(X, Y, Z, 0);
            return new Vector3d(p.X, p.Y, p.Z);
        }

        public static Vector3d operator *(double s, Vector3d v)
        {
            return new Vector3d(s * v.X, s * v.Y, s * v.Z);
        }

        public static Vector3d operator +(Vector3d a, Vector3d b)
        {
            return new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static bool operator ==(Vector3d a, Vector3d b)
        {
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }

        public static bool operator !=(Vector3d a, Vector3d b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Vector3d v && v == this;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() * 31) ^ (Z.GetHashCode() * 17);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z);
        }

        public static Vector3d Parse(string text)
        {
            var p = Point3d.Parse(text);
            return new Vector3d(p.X, p.Y, p.Z);
        }
    }
}
