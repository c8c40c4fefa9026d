// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.DatabaseServices): symbol tables, the block table
// and its records (a block definition, or model/paper space, holding entities in order).
using System;
using System.Collections;
using System.Collections.Generic;
using EvnoTec.ZaldeLix.Runtime;

namespace EvnoTec.ZaldeLix.DatabaseServices
{
    public partial class SymbolTable : DBObject, IEnumerable<ObjectId>
    {
        private readonly Dictionary<string, ObjectId> m_records = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);
        private readonly List<ObjectId> m_order = new List<ObjectId>();

        public ObjectId this[string name]
        {
            get
            {
                ObjectId id;
                if (name == null || !m_records.TryGetValue(name, out id))
                    throw new Runtime.Exception(ErrorStatus.KeyNotFound, name);
                return id;
            }
        }

        public bool Has(string name)
        {
            return name != null && m_records.ContainsKey(name);
        }

        public ObjectId Add(SymbolTableRecord record)
        {
            if (Database == null)
                throw new Runtime.Exception(ErrorStatus.NoDatabase);
            if (string.IsNullOrEmpty(record.Name))
                throw new Runtime.Exception(ErrorStatus.NameInvalid);
            // "*U" asks for a new anonymous name.
            if (record.Name == "*U" || record.Name == "*T")
                record.Name = record.Name + m_order.Count;
            if (Has(record.Name))
                throw new Runtime.Exception(ErrorStatus.DuplicateKey, record.Name);
            return Database.AddObject(record, ObjectId, null);
        }

        internal override void AddOwned(DBObject child, string key)
        {
            var rec = child as SymbolTableRecord;
            if (rec == null || m_order.Contains(rec.ObjectId))
                return;
            m_records[rec.Name] = rec.ObjectId;
            m_order.Add(rec.ObjectId);
        }

        internal override void RemoveOwned(DBObject child)
        {
            m_order.Remove(child.ObjectId);
            var rec = child as SymbolTableRecord;
            if (rec != null)
                m_records.Remove(rec.Name);
        }

        internal void Rename(string oldName, string newName, ObjectId id)
        {
            if (oldName != null)
                m_records.Remove(oldName);
            if (newName != null)
                m_records[newName] = id;
        }

        public SymbolTableEnumerator GetEnumerator()
        {
            return new SymbolTableEnumerator(m_order.FindAll(id => !id.IsErased));
        }

        IEnumerator<ObjectId> IEnumerable<ObjectId>.GetEnumerator()
        {
            return GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public partial class SymbolTableEnumerator : IEnumerator<ObjectId>
    {
        private readonly List<ObjectId> m_ids;
        private int m_index = -1;

        internal SymbolTableEnumerator(List<ObjectId> ids)
        {
            m_ids = ids;
        }

        public ObjectId Current
        {
            get { return m_ids[m_index]; }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            return ++m_index < m_ids.Count;
        }

        public void Reset()
        {
            m_index = -1;
        }

        public void Dispose() { }
    }

    public partial class SymbolTableRecord : DBObject
    {
        private string m_name;

        public string Name
        {
            get { return m_name; }
            set
            {
                var table = OwnerId.IsNull || Database == null ? null : Database.Lookup(OwnerId.Handle.Value) as SymbolTable;
                if (table != null)
                    table.Rename(m_name, value, ObjectId);
                m_name = value;
            }
        }

        public bool IsDependent
        {
            get { return m_name != null && m_name.IndexOf('|') > 0; }
        }
    }

    public partial class BlockTable : SymbolTable
    {
    }

    public partial class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";

        public const string PaperSpace = "*Paper_Space";

        private readonly List<ObjectId> m_entities = new List<ObjectId>();

        public bool IsLayout
        {
            get { return Name != null && (Name.StartsWith("*Model_Space", StringComparison.OrdinalIgnoreCase) || Name.StartsWith("*Paper_Space", StringComparison.OrdinalIgnoreCase)); }
        }

        public bool IsAnonymous
        {
            get { return Name != null && Name.StartsWith("*", StringComparison.Ordinal) && !IsLayout; }
        }

        /// <summary>The path of the drawing that this block attaches, for an external reference.</summary>
        public string PathName { get; set; } = "";

        public bool IsFromExternalReference
        {
            get { return !string.IsNullOrEmpty(PathName); }
        }

        public bool IsFromOverlayReference { get; set; }

        public Geometry.Point3d Origin { get; set; }

        public string Comments { get; set; } = "";

        public bool HasAttributeDefinitions
        {
            get
            {
                foreach (var id in m_entities)
                    if (!id.IsErased && id.GetObject(OpenMode.ForRead) is AttributeDefinition)
                        return true;
                return false;
            }
        }

        public ObjectId AppendEntity(Entity entity)
        {
            // A block not yet in a drawing keeps its entities until it is added to one.
            if (Database == null)
            {
                m_pending.Add(entity);
                return ObjectId.Null;
            }
            return Database.AddObject(entity, ObjectId, null);
        }

        internal override void AddOwned(DBObject child, string key)
        {
            if (child is Entity && !m_entities.Contains(child.ObjectId))
                m_entities.Add(child.ObjectId);
        }

        internal override void RemoveOwned(DBObject child)
        {
            m_entities.Remove(child.ObjectId);
        }

        /// <summary>The block references to this block in its drawing.</summary>
        public ObjectIdCollection GetBlockReferenceIds(bool directOnly, bool forceValidity)
        {
            var ids = new ObjectIdCollection();
            if (Database == null)
                return ids;
            foreach (var o in Database.Objects)
            {
                var br = o as BlockReference;
                if (br != null && !br.IsErased && br.BlockTableRecord == ObjectId)
                    ids.Add(br.ObjectId);
            }
            return ids;
        }

        /// <summary>The attached drawing of an external reference, read from its file; null when it can't be read.</summary>
        public Database GetXrefDatabase(bool includeUnresolved)
        {
            if (!IsFromExternalReference || Database == null)
                return null;
            string path = PathName;
            if (!System.IO.Path.IsPathRooted(path) && !string.IsNullOrEmpty(Database.Filename))
                path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Database.Filename), path);
            if (!System.IO.File.Exists(path))
                return null;
            var xdb = new Database(false, true);
            xdb.ReadDwgFile(path, System.IO.FileShare.Read, true, null);
            return xdb;
        }

        public BlockTableRecordEnumerator GetEnumerator()
        {
            return new BlockTableRecordEnumerator(m_entities.FindAll(id => !id.IsErased));
        }

        IEnumerator<ObjectId> IEnumerable<ObjectId>.GetEnumerator()
        {
            return GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public partial class BlockTableRecordEnumerator : SymbolTableEnumerator
    {
        internal BlockTableRecordEnumerator(List<ObjectId> ids) : base(ids) { }
    }
}
