// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.DatabaseServices): handles, object ids and id collections.
using System;
using System.Collections;
using System.Collections.Generic;
using EvnoTec.ZaldeLix.Runtime;

namespace EvnoTec.ZaldeLix.DatabaseServices
{
    public enum OpenMode
    {
        ForRead = 0,
        ForWrite = 1,
        ForNotify = 2,
    }

    /// <summary>A handle: the number that names an object in its drawing, written in hexadecimal.</summary>
    public partial struct Handle : IEquatable<Handle>
    {
        public Handle(long value)
        {
            Value = value;
        }

        public long Value { get; }

        public bool Equals(Handle other)
        {
            return Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            return obj is Handle h && h.Value == Value;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public static bool operator ==(Handle a, Handle b)
        {
            return a.Value == b.Value;
        }

        public static bool operator !=(Handle a, Handle b)
        {
            return a.Value != b.Value;
        }

        public override string ToString()
        {
            return Value.ToString("X");
        }
    }

    /// <summary>An object of a database, named by its database and handle.</summary>
    public partial struct ObjectId : IEquatable<ObjectId>
    {
        private readonly Database m_db;
        private readonly long m_handle;

        internal ObjectId(Database db, long handle)
        {
            m_db = db;
            m_handle = handle;
        }

        public static ObjectId Null
        {
            get { return new ObjectId(); }
        }

        public bool IsNull
        {
            get { return m_db == null || m_handle == 0; }
        }

        public bool IsValid
        {
            get { return !IsNull && m_db.Lookup(m_handle) != null; }
        }

        public bool IsErased
        {
            get { var o = IsNull ? null : m_db.Lookup(m_handle); return o == null || o.IsErased; }
        }

        public bool IsEffectivelyErased
        {
            get
            {
                var o = IsNull ? null : m_db.Lookup(m_handle);
                if (o == null)
                    return true;
                for (; o != null; o = o.OwnerId.IsNull ? null : m_db.Lookup(o.OwnerId.m_handle))
                    if (o.IsErased)
                        return true;
                return false;
            }
        }

        public Handle Handle
        {
            get { return new Handle(m_handle); }
        }

        public Database Database
        {
            get { return m_db; }
        }

        public Database OriginalDatabase
        {
            get { return m_db; }
        }

        public RXClass ObjectClass
        {
            get { var o = IsNull ? null : m_db.Lookup(m_handle); return o == null ? null : o.GetRXClass(); }
        }

        public DBObject GetObject(OpenMode mode)
        {
            return GetObject(mode, false);
        }

        public DBObject GetObject(OpenMode mode, bool openErased)
        {
            if (IsNull)
                throw new Runtime.Exception(ErrorStatus.NullObjectId);
            var o = m_db.Lookup(m_handle);
            if (o == null)
                throw new Runtime.Exception(ErrorStatus.InvalidInput);
            if (o.IsErased && !openErased)
                throw new Runtime.Exception(ErrorStatus.WasErased);
            return o;
        }

        public bool Equals(ObjectId other)
        {
            return m_handle == other.m_handle && (m_handle == 0 || m_db == other.m_db);
        }

        public override bool Equals(object obj)
        {
            return obj is ObjectId id && Equals(id);
        }

        public override int GetHashCode()
        {
            return m_handle.GetHashCode();
        }

        public static bool operator ==(ObjectId a, ObjectId b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(ObjectId a, ObjectId b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            return "(" + m_handle.ToString("X") + ")";
        }
    }

    public partial class ObjectIdCollection : IEnumerable<ObjectId>
    {
        private readonly List<ObjectId> m_ids = new List<ObjectId>();

        public ObjectIdCollection() { }

        public ObjectIdCollection(ObjectId[] ids)
        {
            m_ids.AddRange(ids);
        }

        public int Count
        {
            get { return m_ids.Count; }
        }

        public ObjectId this[int index]
        {
            get { return m_ids[index]; }
            set { m_ids[index] = value; }
        }

        public int Add(ObjectId id)
        {
            m_ids.Add(id);
            return m_ids.Count - 1;
        }

        public bool Contains(ObjectId id)
        {
            return m_ids.Contains(id);
        }

        public int IndexOf(ObjectId id)
        {
            return m_ids.IndexOf(id);
        }

        public void Remove(ObjectId id)
        {
            m_ids.Remove(id);
        }

        public void RemoveAt(int index)
        {
            m_ids.RemoveAt(index);
        }

        public void Clear()
        {
            m_ids.Clear();
        }

        public IEnumerator<ObjectId> GetEnumerator()
        {
            return m_ids.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
