// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.Geometry): a 4x4 transformation matrix, row major.
using System;

namespace EvnoTec.ZaldeLix.Geometry
{
    public partial struct Matrix3d
    {
        private readonly double[] m_data;

        public Matrix3d(double[] data)
        {
            if (data == null || data.Length != 16)
                throw new ArgumentException("16 values are needed", "data");
            m_data = (double[])data.Clone();
        }

        public static Matrix3d Identity
        {
            get { return new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }); }
        }

        private double[] Data
        {
            get { return m_data ?? Identity.m_data; }
        }

        public double this[int row, int column]
        {
            get { return Data[row * 4 + column]; }
        }

        public double[] ToArray()
        {
            return (double[])Data.Clone();
        }

        public static Matrix3d Displacement(Vector3d v)
        {
            return new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });
        }

        public static Matrix3d Scaling(double s, Point3d center)
        {
            return new Matrix3d(new double[] { s, 0, 0, center.X * (1 - s), 0, s, 0, center.Y * (1 - s), 0, 0, s, center.Z * (1 - s), 0, 0, 0, 1 });
        }

        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            var u = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            var r = new Matrix3d(new double[]
            {
                t * u.X * u.X + c, t * u.X * u.Y - s * u.Z, t * u.X * u.Z + s * u.Y, 0,
                t * u.X * u.Y + s * u.Z, t * u.Y * u.Y + c, t * u.Y * u.Z - s * u.X, 0,
                t * u.X * u.Z - s * u.Y, t * u.Y * u.Z + s * u.X, t * u.Z * u.Z + c, 0,
                0, 0, 0, 1,
            });
            return Displacement(center - Point3d.Origin) * r * Displacement(Point3d.Origin - center);
        }

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var r = new double[16];
            var x = a.Data;
            var y = b.Data;
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += x[i * 4 + k] * y[k * 4 + j];
            return new Matrix3d(r);
        }

        /// <summary>leftSide * this.</summary>
        public Matrix3d PreMultiplyBy(Matrix3d leftSide)
        {
            return leftSide * this;
        }

        /// <summary>this * rightSide.</summary>
        public Matrix3d PostMultiplyBy(Matrix3d rightSide)
        {
            return this * rightSide;
        }

        internal Point3d Apply(double x, double y, double z, double w)
        {
            var d = Data;
            return new Point3d(
                d[0] * x + d[1] * y + d[2] * z + d[3] * w,
                d[4] * x + d[5] * y + d[6] * z + d[7] * w,
                d[8] * x + d[9] * y + d[10] * z + d[11] * w);
        }
    }
}
