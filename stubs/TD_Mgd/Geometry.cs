// Stand-in for Teigha.Geometry: points, vectors and 4x4 transformation matrices.
using System;

namespace Teigha.Geometry
{
    public struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public Point3d TransformBy(Matrix3d m)
        {
            var r = m.Apply(X, Y, Z, 1);
            return new Point3d(r[0], r[1], r[2]);
        }

        public static Point3d operator +(Point3d p, Vector3d v) { return new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z); }
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        /// <summary>A vector moves with the linear part of the matrix only.</summary>
        public Vector3d TransformBy(Matrix3d m)
        {
            var r = m.Apply(X, Y, Z, 0);
            return new Vector3d(r[0], r[1], r[2]);
        }
    }

    public struct Matrix3d
    {
        readonly double[] m;

        internal Matrix3d(double[] values) { m = values; }

        double[] Values { get { return m ?? Identity.m; } }

        internal static Matrix3d Identity { get { return new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }); } }

        /// <summary>Scales by sx, sy, sz, then moves by dx, dy, dz.</summary>
        internal static Matrix3d ScaleMove(double sx, double sy, double sz, double dx, double dy, double dz)
        {
            return new Matrix3d(new double[] { sx, 0, 0, dx, 0, sy, 0, dy, 0, 0, sz, dz, 0, 0, 0, 1 });
        }

        internal double[] Apply(double x, double y, double z, double w)
        {
            var a = Values;
            var r = new double[4];
            for (int i = 0; i < 4; i++) r[i] = a[i * 4] * x + a[i * 4 + 1] * y + a[i * 4 + 2] * z + a[i * 4 + 3] * w;
            return r;
        }

        public static Matrix3d operator *(Matrix3d left, Matrix3d right)
        {
            double[] a = left.Values, b = right.Values, r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++) r[i * 4 + j] += a[i * 4 + k] * b[k * 4 + j];
            return new Matrix3d(r);
        }

        /// <summary>The inverse, by Gauss-Jordan elimination.</summary>
        public Matrix3d Inverse()
        {
            double[] a = (double[])Values.Clone(), r = (double[])Identity.m.Clone();
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int i = c + 1; i < 4; i++) if (Math.Abs(a[i * 4 + c]) > Math.Abs(a[p * 4 + c])) p = i;
                if (a[p * 4 + c] == 0) throw new InvalidOperationException("singular matrix");
                for (int j = 0; j < 4; j++)
                {
                    double t = a[c * 4 + j]; a[c * 4 + j] = a[p * 4 + j]; a[p * 4 + j] = t;
                    t = r[c * 4 + j]; r[c * 4 + j] = r[p * 4 + j]; r[p * 4 + j] = t;
                }
                double d = a[c * 4 + c];
                for (int j = 0; j < 4; j++) { a[c * 4 + j] /= d; r[c * 4 + j] /= d; }
                for (int i = 0; i < 4; i++)
                {
                    if (i == c) continue;
                    double f = a[i * 4 + c];
                    for (int j = 0; j < 4; j++) { a[i * 4 + j] -= f * a[c * 4 + j]; r[i * 4 + j] -= f * r[c * 4 + j]; }
                }
            }
            return new Matrix3d(r);
        }
    }
}
