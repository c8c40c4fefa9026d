// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.Geometry): Matrix3d's inverse and the coordinate system
// that it maps the world one to.
using System;

namespace EvnoTec.ZaldeLix.Geometry
{
    public partial struct Matrix3d
    {
        // The matrix that maps the world coordinate system onto the given one.
        public static Matrix3d AlignCoordinateSystem(Point3d origin, Vector3d xAxis, Vector3d yAxis, Vector3d zAxis)
        {
            return new Matrix3d(new double[] { xAxis.X, yAxis.X, zAxis.X, origin.X, xAxis.Y, yAxis.Y, zAxis.Y, origin.Y, xAxis.Z, yAxis.Z, zAxis.Z, origin.Z, 0, 0, 0, 1 });
        }

        public CoordinateSystem3d CoordinateSystem3d
        {
            get
            {
                return new CoordinateSystem3d(Apply(0, 0, 0, 1),
                    new Vector3d(this[0, 0], this[1, 0], this[2, 0]), new Vector3d(this[0, 1], this[1, 1], this[2, 1]));
            }
        }

        // Gauss-Jordan elimination with partial pivoting.
        public Matrix3d Inverse()
        {
            double[] a = ToArray(), r = Identity.ToArray();
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int i = c + 1; i < 4; i++)
                    if (Math.Abs(a[i * 4 + c]) > Math.Abs(a[p * 4 + c]))
                        p = i;
                if (a[p * 4 + c] == 0)
                    throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "singular matrix");
                for (int j = 0; j < 4; j++)
                {
                    double t = a[c * 4 + j]; a[c * 4 + j] = a[p * 4 + j]; a[p * 4 + j] = t;
                    t = r[c * 4 + j]; r[c * 4 + j] = r[p * 4 + j]; r[p * 4 + j] = t;
                }
                double d = a[c * 4 + c];
                for (int j = 0; j < 4; j++)
                {
                    a[c * 4 + j] /= d;
                    r[c * 4 + j] /= d;
                }
                for (int i = 0; i < 4; i++)
                {
                    double f = a[i * 4 + c];
                    if (i == c || f == 0)
                        continue;
                    for (int j = 0; j < 4; j++)
                    {
                        a[i * 4 + j] -= f * a[c * 4 + j];
                        r[i * 4 + j] -= f * r[c * 4 + j];
                    }
                }
            }
            return new Matrix3d(r);
        }
    }
}
