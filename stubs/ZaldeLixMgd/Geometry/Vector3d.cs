// Stand-in for the CAD host's managed API: EvnoTec.ZaldeLix.Geometry.Vector3d.
namespace EvnoTec.ZaldeLix.Geometry
{
    public partial struct Vector3d
    {
        private double m_x, m_y, m_z;

        public Vector3d(double x, double y, double z)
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
