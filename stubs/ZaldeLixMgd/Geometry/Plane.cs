// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.Geometry): a plane through a point with a normal, and a
// coordinate system (origin and axes).
namespace EvnoTec.ZaldeLix.Geometry
{
    public partial class Plane
    {
        public Plane(Point3d origin, Vector3d normal)
        {
            PointOnPlane = origin;
            Normal = normal.GetNormal();
        }

        public Point3d PointOnPlane { get; }

        public Vector3d Normal { get; }
    }

    public partial struct CoordinateSystem3d
    {
        public CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis)
        {
            Origin = origin;
            Xaxis = xAxis;
            Yaxis = yAxis;
        }

        public Point3d Origin { get; }

        public Vector3d Xaxis { get; }

        public Vector3d Yaxis { get; }

        public Vector3d Zaxis
        {
            get { return Xaxis.CrossProduct(Yaxis); }
        }
    }
}
