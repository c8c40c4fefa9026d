// Stand-in for Revit's geometry primitives (Autodesk.Revit.DB): points, transforms and curves, in Revit's internal units (feet).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>Carries its own GUID, so that Type.GUID tells it apart from other types under Mono too.</summary>
    [System.Runtime.InteropServices.Guid("3c7e4b52-8f1d-4f0a-9a61-5d2b8e9c0a11")]
    public class XYZ
    {
        public XYZ() { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static XYZ Zero => new XYZ();
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);
        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator -(XYZ a) => new XYZ(-a.X, -a.Y, -a.Z);
        public static XYZ operator *(XYZ a, double f) => new XYZ(a.X * f, a.Y * f, a.Z * f);
        public static XYZ operator *(double f, XYZ a) => a * f;
        public static XYZ operator /(XYZ a, double f) => new XYZ(a.X / f, a.Y / f, a.Z / f);
        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);
        public bool IsZeroLength() => GetLength() < 1e-9;
        public XYZ Normalize() { double l = GetLength(); return l < 1e-12 ? new XYZ() : this / l; }
        public double DotProduct(XYZ o) => X * o.X + Y * o.Y + Z * o.Z;
        public XYZ CrossProduct(XYZ o) => new XYZ(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X);
        public double DistanceTo(XYZ o) => (this - o).GetLength();
        public bool IsAlmostEqualTo(XYZ o) => IsAlmostEqualTo(o, 1e-9);
        public bool IsAlmostEqualTo(XYZ o, double tolerance) => DistanceTo(o) <= tolerance;
        public double AngleTo(XYZ o)
        {
            double c = Normalize().DotProduct(o.Normalize());
            return Math.Acos(Math.Max(-1, Math.Min(1, c)));
        }
        /// <summary>Angle from this vector to o, counterclockwise about normal, in [0, 2π).</summary>
        public double AngleOnPlaneTo(XYZ o, XYZ normal)
        {
            XYZ n = normal.Normalize();
            XYZ a = this - n * DotProduct(n), b = o - n * o.DotProduct(n);
            double ang = Math.Atan2(a.CrossProduct(b).DotProduct(n), a.DotProduct(b));
            return ang < 0 ? ang + 2 * Math.PI : ang;
        }
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.000000000}, {1:0.000000000}, {2:0.000000000})", X, Y, Z);
    }

    public class UV
    {
        public UV() { }
        public UV(double u, double v) { U = u; V = v; }
        public double U { get; }
        public double V { get; }
    }

    public class Transform
    {
        public XYZ Origin { get; set; } = new XYZ();
        public XYZ BasisX { get; set; } = XYZ.BasisX;
        public XYZ BasisY { get; set; } = XYZ.BasisY;
        public XYZ BasisZ { get; set; } = XYZ.BasisZ;
        public static Transform Identity => new Transform();

        public XYZ OfVector(XYZ v) => BasisX * v.X + BasisY * v.Y + BasisZ * v.Z;
        public XYZ OfPoint(XYZ p) => Origin + OfVector(p);

        public Transform Inverse
        {
            get
            {
                double[,] m = { { BasisX.X, BasisY.X, BasisZ.X }, { BasisX.Y, BasisY.Y, BasisZ.Y }, { BasisX.Z, BasisY.Z, BasisZ.Z } };
                double det = m[0, 0] * (m[1, 1] * m[2, 2] - m[1, 2] * m[2, 1]) - m[0, 1] * (m[1, 0] * m[2, 2] - m[1, 2] * m[2, 0]) + m[0, 2] * (m[1, 0] * m[2, 1] - m[1, 1] * m[2, 0]);
                double[,] inv = new double[3, 3];
                for (int r = 0; r < 3; r++)
                    for (int c = 0; c < 3; c++)
                    {
                        int r1 = (c + 1) % 3, r2 = (c + 2) % 3, c1 = (r + 1) % 3, c2 = (r + 2) % 3;
                        inv[r, c] = (m[r1, c1] * m[r2, c2] - m[r1, c2] * m[r2, c1]) / det;
                    }
                var t = new Transform
                {
                    BasisX = new XYZ(inv[0, 0], inv[1, 0], inv[2, 0]),
                    BasisY = new XYZ(inv[0, 1], inv[1, 1], inv[2, 1]),
                    BasisZ = new XYZ(inv[0, 2], inv[1, 2], inv[2, 2]),
                };
                t.Origin = -t.OfVector(Origin);
                return t;
            }
        }

        public static Transform CreateTranslation(XYZ v) => new Transform { Origin = v };

        /// <summary>Rotation by angle (radians, right hand) about axis through the origin.</summary>
        public static Transform CreateRotation(XYZ axis, double angle) => CreateRotationAtPoint(axis, angle, new XYZ());

        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ point)
        {
            XYZ k = axis.Normalize();
            Func<XYZ, XYZ> rot = v => v * Math.Cos(angle) + k.CrossProduct(v) * Math.Sin(angle) + k * (k.DotProduct(v) * (1 - Math.Cos(angle)));
            var t = new Transform { BasisX = rot(XYZ.BasisX), BasisY = rot(XYZ.BasisY), BasisZ = rot(XYZ.BasisZ) };
            t.Origin = point - t.OfVector(point);
            return t;
        }

        public Transform Multiply(Transform right) => new Transform
        {
            BasisX = OfVector(right.BasisX), BasisY = OfVector(right.BasisY), BasisZ = OfVector(right.BasisZ), Origin = OfPoint(right.Origin)
        };
    }

    public class Plane
    {
        public XYZ Origin { get; private set; }
        public XYZ Normal { get; private set; }
        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin) => new Plane { Normal = normal.Normalize(), Origin = origin };
    }

    public class Frame
    {
        public Frame() { }
        public Frame(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ) { Origin = origin; BasisX = basisX; BasisY = basisY; BasisZ = basisZ; }
        public XYZ Origin { get; set; } = new XYZ();
        public XYZ BasisX { get; set; } = XYZ.BasisX;
        public XYZ BasisY { get; set; } = XYZ.BasisY;
        public XYZ BasisZ { get; set; } = XYZ.BasisZ;
        public void Transform(Transform t)
        {
            Origin = t.OfPoint(Origin); BasisX = t.OfVector(BasisX); BasisY = t.OfVector(BasisY); BasisZ = t.OfVector(BasisZ);
        }
    }

    public abstract class Curve : GeometryObject
    {
        public abstract XYZ GetEndPoint(int index);
        public abstract double GetEndParameter(int index);
        /// <summary>Point at a parameter: raw, or normalized to [0, 1] over the curve.</summary>
        public abstract XYZ Evaluate(double parameter, bool normalized);
        public abstract Curve CreateTransformed(Transform t);
        public virtual IList<XYZ> Tessellate()
        {
            int n = Segments;
            var pts = new List<XYZ>();
            for (int i = 0; i <= n; i++) pts.Add(Evaluate((double)i / n, true));
            return pts;
        }
        protected virtual int Segments => 16;
        public virtual double Length
        {
            get
            {
                var pts = Tessellate();
                double l = 0;
                for (int i = 1; i < pts.Count; i++) l += pts[i].DistanceTo(pts[i - 1]);
                return l;
            }
        }
        public abstract string Describe();
        public virtual Curve CreateReversed() => throw new NotSupportedException();
    }

    public class Line : Curve
    {
        XYZ p0, p1;
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            if (endpoint1.IsAlmostEqualTo(endpoint2))
                throw new Exceptions.ArgumentsInconsistentException("Curve length is too small.");
            return new Line { p0 = endpoint1, p1 = endpoint2 };
        }
        public XYZ Direction => (p1 - p0).Normalize();
        public override XYZ GetEndPoint(int index) => index == 0 ? p0 : p1;
        public override double GetEndParameter(int index) => index == 0 ? 0 : p0.DistanceTo(p1);
        public override XYZ Evaluate(double parameter, bool normalized) => p0 + (p1 - p0) * (normalized ? parameter : parameter / p0.DistanceTo(p1));
        public override Curve CreateTransformed(Transform t) => new Line { p0 = t.OfPoint(p0), p1 = t.OfPoint(p1) };
        public override IList<XYZ> Tessellate() => new List<XYZ> { p0, p1 };
        public override Curve CreateReversed() => new Line { p0 = p1, p1 = p0 };
        public override double Length => p0.DistanceTo(p1);
        public override string Describe() => "line " + Fmt.P(p0) + " " + Fmt.P(p1);
    }

    /// <summary>Circular arc: center + r (cos a XDirection + sin a YDirection) for a in [start, end].</summary>
    public class Arc : Curve
    {
        public XYZ Center { get; private set; }
        public double Radius { get; private set; }
        public XYZ XDirection { get; private set; }
        public XYZ YDirection { get; private set; }
        double sa, ea;
        public XYZ Normal => XDirection.CrossProduct(YDirection).Normalize();

        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            if (radius <= 1e-9 || endAngle <= startAngle)
                throw new Exceptions.ArgumentsInconsistentException("Invalid arc.");
            return new Arc { Center = center, Radius = radius, sa = startAngle, ea = endAngle, XDirection = xAxis.Normalize(), YDirection = yAxis.Normalize() };
        }

        /// <summary>The arc from end0 to end1 that passes through pointOnArc.</summary>
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            XYZ a = end0, b = pointOnArc, c = end1;
            XYZ ab = b - a, ac = c - a;
            XYZ n = ab.CrossProduct(ac);
            if (n.GetLength() < 1e-12)
                throw new Exceptions.ArgumentsInconsistentException("The points are collinear.");
            XYZ center = a + (n.CrossProduct(ab) * ac.DotProduct(ac) + ac.CrossProduct(n) * ab.DotProduct(ab)) / (2 * n.DotProduct(n));
            XYZ x = (a - center).Normalize();
            XYZ nz = n.Normalize();
            XYZ y = nz.CrossProduct(x);
            double end = x.AngleOnPlaneTo(c - center, nz);
            return new Arc { Center = center, Radius = center.DistanceTo(a), sa = 0, ea = end, XDirection = x, YDirection = y };
        }

        public override double GetEndParameter(int index) => index == 0 ? sa : ea;
        public override XYZ GetEndPoint(int index) => At(index == 0 ? sa : ea);
        XYZ At(double ang) => Center + XDirection * (Radius * Math.Cos(ang)) + YDirection * (Radius * Math.Sin(ang));
        public override XYZ Evaluate(double parameter, bool normalized) => At(normalized ? sa + (ea - sa) * parameter : parameter);
        public override Curve CreateTransformed(Transform t) => new Arc { Center = t.OfPoint(Center), Radius = Radius, sa = sa, ea = ea, XDirection = t.OfVector(XDirection), YDirection = t.OfVector(YDirection) };
        protected override int Segments => Math.Max(2, (int)Math.Ceiling((ea - sa) / (Math.PI / 12)));
        public override double Length => Radius * (ea - sa);
        public override Curve CreateReversed()
        {
            XYZ n = -Normal, x = (GetEndPoint(1) - Center).Normalize();
            return new Arc { Center = Center, Radius = Radius, sa = 0, ea = ea - sa, XDirection = x, YDirection = n.CrossProduct(x) };
        }
        public override string Describe() => "arc " + Fmt.P(Center) + " " + Fmt.D(Radius) + " " + Fmt.D(sa) + " " + Fmt.D(ea) + " " + Fmt.P(XDirection) + " " + Fmt.P(YDirection);
    }

    public class Ellipse : Curve
    {
        XYZ center, xd, yd;
        double rx, ry, sa, ea;
        public static Curve CreateCurve(XYZ center, double xRadius, double yRadius, XYZ xAxis, XYZ yAxis, double startParameter, double endParameter)
            => new Ellipse { center = center, rx = xRadius, ry = yRadius, xd = xAxis.Normalize(), yd = yAxis.Normalize(), sa = startParameter, ea = endParameter };
        public override double GetEndParameter(int index) => index == 0 ? sa : ea;
        public override XYZ GetEndPoint(int index) => Evaluate(index == 0 ? sa : ea, false);
        public override XYZ Evaluate(double parameter, bool normalized)
        {
            double a = normalized ? sa + (ea - sa) * parameter : parameter;
            return center + xd * (rx * Math.Cos(a)) + yd * (ry * Math.Sin(a));
        }
        public override Curve CreateTransformed(Transform t) => new Ellipse { center = t.OfPoint(center), rx = rx, ry = ry, xd = t.OfVector(xd), yd = t.OfVector(yd), sa = sa, ea = ea };
        public override string Describe() => "ellipse " + Fmt.P(center) + " " + Fmt.D(rx) + " " + Fmt.D(ry);
    }

    /// <summary>A spline through its control points with tangents (cubic Hermite pieces).</summary>
    public class HermiteSpline : Curve
    {
        public IList<XYZ> ControlPoints { get; private set; } = new List<XYZ>();
        public IList<XYZ> Tangents { get; private set; } = new List<XYZ>();
        public static HermiteSpline Create(IList<XYZ> controlPoints, bool periodic) => new HermiteSpline { ControlPoints = controlPoints.ToList() };
        public override double GetEndParameter(int index) => index == 0 ? 0 : 1;
        public override XYZ GetEndPoint(int index) => index == 0 ? ControlPoints[0] : ControlPoints[ControlPoints.Count - 1];
        public override XYZ Evaluate(double parameter, bool normalized)
        {
            double s = parameter * (ControlPoints.Count - 1);
            int i = Math.Min((int)s, ControlPoints.Count - 2);
            return ControlPoints[i] + (ControlPoints[i + 1] - ControlPoints[i]) * (s - i);
        }
        public override Curve CreateTransformed(Transform t) => new HermiteSpline { ControlPoints = ControlPoints.Select(t.OfPoint).ToList() };
        public override string Describe() => "spline " + string.Join(" ", ControlPoints.Select(Fmt.P));
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        readonly List<Curve> curves = new List<Curve>();
        public static CurveLoop Create(IList<Curve> curves)
        {
            var cl = new CurveLoop();
            foreach (Curve c in curves) cl.Append(c);
            return cl;
        }
        public void Append(Curve curve) => curves.Add(curve);
        public int NumberOfCurves() => curves.Count;
        public IEnumerator<Curve> GetEnumerator() => curves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    static class Fmt
    {
        public static string D(double d) => d.ToString("R", CultureInfo.InvariantCulture);
        public static string P(XYZ p) => D(p.X) + "," + D(p.Y) + "," + D(p.Z);
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class ArgumentsInconsistentException : System.ArgumentException
    {
        public ArgumentsInconsistentException(string message) : base(message) { }
    }

    public class InvalidOperationException : System.InvalidOperationException
    {
        public InvalidOperationException(string message) : base(message) { }
    }
}
