// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.DatabaseServices): a leader, a polyline of vertices with
// an arrowhead at its first vertex. Its file form keeps the vertices as "Vertices=x,y,z;x,y,z...".
using System;
using System.Collections.Generic;
using System.Linq;
using EvnoTec.ZaldeLix.Geometry;

namespace EvnoTec.ZaldeLix.DatabaseServices
{
    public partial class Leader : Curve
    {
        private readonly List<Point3d> m_vertices = new List<Point3d>();

        public Vector3d Normal { get; set; } = Vector3d.ZAxis;

        // The arrowhead size and block.
        public double Dimasz { get; set; } = 2.5;

        public ObjectId Dimldrblk { get; set; }

        public int NumVertices
        {
            get { return m_vertices.Count; }
        }

        public Point3d VertexAt(int index)
        {
            return m_vertices[index];
        }

        public bool AppendVertex(Point3d vertex)
        {
            m_vertices.Add(vertex);
            return true;
        }

        public void SetVertexAt(int index, Point3d vertex)
        {
            m_vertices[index] = vertex;
        }

        public void SetPlane(Plane plane)
        {
            Normal = plane.Normal;
        }

        public void SetDimstyleData(DimStyleTableRecord style)
        {
            Dimasz = style.Dimasz;
            Dimldrblk = style.Dimldrblk;
        }

        public override void TransformBy(Matrix3d transform)
        {
            for (int i = 0; i < m_vertices.Count; i++)
                m_vertices[i] = m_vertices[i].TransformBy(transform);
            Normal = Normal.TransformBy(transform).GetNormal();
        }

        public override Extents3d GeometricExtents
        {
            get
            {
                return new Extents3d(new Point3d(m_vertices.Min(p => p.X), m_vertices.Min(p => p.Y), m_vertices.Min(p => p.Z)),
                    new Point3d(m_vertices.Max(p => p.X), m_vertices.Max(p => p.Y), m_vertices.Max(p => p.Z)));
            }
        }

        internal override void WriteExtraFields(List<KeyValuePair<string, string>> fields)
        {
            fields.Add(new KeyValuePair<string, string>("Vertices", string.Join(";", m_vertices)));
        }

        internal override bool ReadExtraField(string key, string value)
        {
            if (key != "Vertices")
                return false;
            m_vertices.Clear();
            m_vertices.AddRange(value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(Point3d.Parse));
            return true;
        }
    }
}
