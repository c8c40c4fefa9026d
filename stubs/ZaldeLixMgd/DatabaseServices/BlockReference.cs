// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.DatabaseServices): block references (inserts) and
// their attribute references.
using System;
using System.Collections;
using System.Collections.Generic;
using EvnoTec.ZaldeLix.Geometry;
using EvnoTec.ZaldeLix.Runtime;

namespace EvnoTec.ZaldeLix.DatabaseServices
{
    public partial class BlockReference : Entity
    {
        public BlockReference()
        {
            AttributeCollection = new AttributeCollection(this);
        }

        public BlockReference(Point3d position, ObjectId blockTableRecord) : this()
        {
            Position = position;
            BlockTableRecord = blockTableRecord;
        }

        public Point3d Position { get; set; }

        /// <summary>Rotation about the normal, in radians.</summary>
        public double Rotation { get; set; }

        public Scale3d ScaleFactors { get; set; } = new Scale3d(1);

        public Vector3d Normal { get; set; } = Vector3d.ZAxis;

        public ObjectId BlockTableRecord { get; set; }

        public ObjectId DynamicBlockTableRecord
        {
            get { return BlockTableRecord; }
        }

        public bool IsDynamicBlock
        {
            get { return false; }
        }

        public string Name
        {
            get
            {
                var btr = BlockTableRecord.IsNull || BlockTableRecord.Database == null ? null : BlockTableRecord.Database.Lookup(BlockTableRecord.Handle.Value) as BlockTableRecord;
                return btr == null ? "" : btr.Name;
            }
        }

        /// <summary>From the block's coordinates to the drawing's: scale, then rotate, then move to Position.</summary>
        public Matrix3d BlockTransform
        {
            get
            {
                var s = ScaleFactors;
                var scale = new Matrix3d(new double[] { s.X, 0, 0, 0, 0, s.Y, 0, 0, 0, 0, s.Z, 0, 0, 0, 0, 1 });
                return Matrix3d.Displacement(Position - Point3d.Origin) * Matrix3d.Rotation(Rotation, Normal, Point3d.Origin) * scale;
            }
        }

        public AttributeCollection AttributeCollection { get; }

        public override Extents3d GeometricExtents
        {
            get { return new Extents3d(Position, Position); }
        }

        internal override void AddOwned(DBObject child, string key)
        {
            if (child is AttributeReference)
                AttributeCollection.Take(child.ObjectId);
        }

        internal override void RemoveOwned(DBObject child)
        {
            AttributeCollection.Drop(child.ObjectId);
        }
    }

    public partial class MInsertBlock : BlockReference
    {
        public int Rows { get; set; } = 1;

        public int Columns { get; set; } = 1;

        public double RowSpacing { get; set; }

        public double ColumnSpacing { get; set; }
    }

    public partial class AttributeCollection : IEnumerable
    {
        private readonly BlockReference m_owner;
        private readonly List<ObjectId> m_ids = new List<ObjectId>();

        internal AttributeCollection(BlockReference owner)
        {
            m_owner = owner;
        }

        public int Count
        {
            get { return m_ids.Count; }
        }

        public ObjectId this[int index]
        {
            get { return m_ids[index]; }
        }

        public ObjectId AppendAttribute(AttributeReference attribute)
        {
            if (m_owner.Database == null)
                throw new Runtime.Exception(ErrorStatus.NoDatabase);
            return m_owner.Database.AddObject(attribute, m_owner.ObjectId, null);
        }

        internal void Take(ObjectId id)
        {
            if (!m_ids.Contains(id))
                m_ids.Add(id);
        }

        internal void Drop(ObjectId id)
        {
            m_ids.Remove(id);
        }

        public IEnumerator GetEnumerator()
        {
            return new ObjectIterator(m_ids);
        }
    }

    /// <summary>Walks object ids; Current is the ObjectId, boxed.</summary>
    public partial class ObjectIterator : IEnumerator
    {
        private readonly List<ObjectId> m_ids;
        private int m_index = -1;

        internal ObjectIterator(List<ObjectId> ids)
        {
            m_ids = new List<ObjectId>(ids);
        }

        public object Current
        {
            get { return m_ids[m_index]; }
        }

        public ObjectId ObjectId
        {
            get { return m_ids[m_index]; }
        }

        public bool MoveNext()
        {
            return ++m_index < m_ids.Count;
        }

        public void Reset()
        {
            m_index = -1;
        }
    }
}
