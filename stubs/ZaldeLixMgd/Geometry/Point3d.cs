// Stand-in for the CAD host's managed API: EvnoTec.ZaldeLix.Geometry.Point3d.
namespace EvnoTec.ZaldeLix.Geometry
{
    public partial struct Point3d
    {
        private double m_x, m_y, m_z;

        public Point3d(double x, double y, double z)
        {
            m_x = x;
            m_y = y;
            m_z = z;
        }

        public double X { get { return m_x; } }
        public double Y { get { return m_y; } }
        public double Z { get { return m_z; } }
    }
}
