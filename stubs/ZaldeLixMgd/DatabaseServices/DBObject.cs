// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.DatabaseServices): the base of every object that a
// drawing holds, and of every entity.
using System;
using System.Collections.Generic;
using EvnoTec.ZaldeLix.Geometry;
using EvnoTec.ZaldeLix.Runtime;

namespace EvnoTec.ZaldeLix.DatabaseServices
{
    public partial class DBObject : GraphicsInterface.Drawable
    {
        internal long m_handle;
        internal Database m_database;

        public ObjectId ObjectId
        {
            get { return m_database == null ? ObjectId.Null : new ObjectId(m_database, m_handle); }
        }

        public ObjectId Id
        {
            get { return ObjectId; }
        }

        public Handle Handle
        {
            get { return new Handle(m_handle); }
        }

        public Database Database
        {
            get { return m_database; }
        }

        public ObjectId OwnerId { get; internal set; }

        public ObjectId ExtensionDictionary { get; internal set; }

        public bool IsErased { get; internal set; }

        public bool IsNewObject
        {
            get { return m_database == null; }
        }

        public bool IsWriteEnabled
        {
            get { return true; }
        }

        public bool IsReadEnabled
        {
            get { return true; }
        }

        /// <summary>Extended data: (1001, application name) followed by that application's values.</summary>
        public ResultBuffer XData { get; set; }

        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            if (XData == null)
                return null;
            ResultBuffer result = null;
            foreach (var tv in XData)
            {
                if (tv.TypeCode == (short)DxfCode.ExtendedDataRegAppName)
                {
                    if (result != null)
                        break;
                    if (string.Equals(tv.Value as string, applicationName, StringComparison.OrdinalIgnoreCase))
                        result = new ResultBuffer(tv);
                }
                else if (result != null)
                {
                    result.Add(tv);
                }
            }
            return result;
        }

        public void CreateExtensionDictionary()
        {
            if (!ExtensionDictionary.IsNull)
                return;
            if (m_database == null)
                throw new Runtime.Exception(ErrorStatus.NoDatabase);
            var dict = new DBDictionary();
            m_database.AddObject(dict, ObjectId, null);
            ExtensionDictionary = dict.ObjectId;
        }

        public void UpgradeOpen() { }

        public void DowngradeOpen() { }

        public void Erase()
        {
            Erase(true);
        }

        public virtual void Erase(bool erasing)
        {
            IsErased = erasing;
        }

        public void Close() { }

        /// <summary>Takes an object that this one owns (an entity of a block, an entry of a table or dictionary).</summary>
        internal virtual void AddOwned(DBObject child, string key)
        {
        }

        /// <summary>Writes what the generic writer can't (lists, cells) as extra fields of this object's line.</summary>
        internal virtual void WriteExtraFields(List<KeyValuePair<string, string>> fields)
        {
        }

        /// <summary>Reads a field that WriteExtraFields wrote; false when the key isn't one of them.</summary>
        internal virtual bool ReadExtraField(string key, string value)
        {
            return false;
        }
    }

    public partial class Entity : DBObject
    {
        private string m_layer = "0";

        public string Layer
        {
            get { return m_layer; }
            set { m_layer = value; }
        }

        public bool Visible { get; set; } = true;

        public int ColorIndex { get; set; } = 256;

        public virtual Extents3d GeometricExtents
        {
            get { throw new Runtime.Exception(ErrorStatus.NotApplicable); }
        }

        public void SetDatabaseDefaults()
        {
            SetDatabaseDefaults(HostApplicationServices.WorkingDatabase);
        }

        public virtual void SetDatabaseDefaults(Database db)
        {
            m_layer = "0";
        }
    }
}
