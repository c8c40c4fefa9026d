// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.DatabaseServices): an entity's layer as an object id,
// moving entities by a matrix, and the normal and width factor of lines and texts.
using System;
using EvnoTec.ZaldeLix.Geometry;

namespace EvnoTec.ZaldeLix.DatabaseServices
{
    public partial class Entity
    {
        // The layer record named by Layer; null while the entity is in no drawing.
        public ObjectId LayerId
        {
            get
            {
                var layers = Database == null ? null : Database.LayerTableId.GetObject(OpenMode.ForRead) as LayerTable;
                return layers != null && layers.Has(Layer) ? layers[Layer] : ObjectId.Null;
            }
            set
            {
                var layer = value.IsNull ? null : value.GetObject(OpenMode.ForRead) as LayerTableRecord;
                if (layer != null)
                    Layer = layer.Name;
            }
        }

        public virtual void TransformBy(Matrix3d transform)
        {
            throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable);
        }
    }

    public partial class Line
    {
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;

        public override void TransformBy(Matrix3d transform)
        {
            StartPoint = StartPoint.TransformBy(transform);
            EndPoint = EndPoint.TransformBy(transform);
            Normal = Normal.TransformBy(transform).GetNormal();
        }
    }

    public partial class DBText
    {
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;

        public double WidthFactor { get; set; } = 1;

        // Moves the insertion point, turns the normal and the text direction (its rotation in the XY plane).
        public override void TransformBy(Matrix3d transform)
        {
            var direction = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0).TransformBy(transform);
            Position = Position.TransformBy(transform);
            Normal = Normal.TransformBy(transform).GetNormal();
            Rotation = Math.Atan2(direction.Y, direction.X);
        }
    }
}
