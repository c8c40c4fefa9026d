// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.DatabaseServices): dictionaries of named objects.
using System;
using System.Collections;
using System.Collections.Generic;
using EvnoTec.ZaldeLix.Runtime;

namespace EvnoTec.ZaldeLix.DatabaseServices
{
    public partial struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }

        public ObjectId Value { get; }

    }

    public partial class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>
    {
        private readonly List<KeyValuePair<string, ObjectId>> m_entries = new List<KeyValuePair<string, ObjectId>>();

        private int Find(string key)
        {
            return m_entries.FindIndex(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        public int Count
        {
            get { return m_entries.Count; }
        }

        public bool Contains(string key)
        {
            return key != null && Find(key) >= 0;
        }

        public bool Contains(ObjectId id)
        {
            return m_entries.Exists(e => e.Value == id);
        }

        public ObjectId GetAt(string key)
        {
            int i = key == null ? -1 : Find(key);
            if (i < 0)
                throw new Runtime.Exception(ErrorStatus.KeyNotFound, key);
            return m_entries[i].Value;
        }

        public ObjectId SetAt(string key, DBObject value)
        {
            if (Database == null)
                throw new Runtime.Exception(ErrorStatus.NoDatabase);
            if (string.IsNullOrEmpty(key))
                throw new Runtime.Exception(ErrorStatus.InvalidKey);
            return Database.AddObject(value, ObjectId, key);
        }

        public void Remove(string key)
        {
            int i = Find(key);
            if (i < 0)
                throw new Runtime.Exception(ErrorStatus.KeyNotFound, key);
            m_entries.RemoveAt(i);
        }

        public string NameAt(ObjectId id)
        {
            var e = m_entries.Find(x => x.Value == id);
            return e.Key;
        }

        internal override void AddOwned(DBObject child, string key)
        {
            if (key == null)
                return;
            int i = Find(key);
            var entry = new KeyValuePair<string, ObjectId>(key, child.ObjectId);
            if (i >= 0)
                m_entries[i] = entry;
            else
                m_entries.Add(entry);
        }

        internal override void RemoveOwned(DBObject child)
        {
            m_entries.RemoveAll(e => e.Value == child.ObjectId);
        }

        public DbDictionaryEnumerator GetEnumerator()
        {
            return new DbDictionaryEnumerator(m_entries.FindAll(e => !e.Value.IsErased));
        }

        IEnumerator<DBDictionaryEntry> IEnumerable<DBDictionaryEntry>.GetEnumerator()
        {
            return GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public partial class DbDictionaryEnumerator : IEnumerator<DBDictionaryEntry>
    {
        private readonly List<KeyValuePair<string, ObjectId>> m_entries;
        private int m_index = -1;

        internal DbDictionaryEnumerator(List<KeyValuePair<string, ObjectId>> entries)
        {
            m_entries = entries;
        }

        public DBDictionaryEntry Current
        {
            get { return new DBDictionaryEntry(m_entries[m_index].Key, m_entries[m_index].Value); }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            return ++m_index < m_entries.Count;
        }

        public void Reset()
        {
            m_index = -1;
        }

        public void Dispose() { }
    }
}
