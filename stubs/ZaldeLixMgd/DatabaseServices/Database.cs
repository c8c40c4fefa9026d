// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.DatabaseServices): a drawing held in memory. Its
// file is the stand-in's own plain text form (DrawingFile.cs), not the host's binary drawing format.
using System;
using System.Collections.Generic;
using System.IO;
using EvnoTec.ZaldeLix.Geometry;
using EvnoTec.ZaldeLix.Runtime;

namespace EvnoTec.ZaldeLix.DatabaseServices
{
    public partial class Database : IDisposable
    {
        private readonly SortedDictionary<long, DBObject> m_objects = new SortedDictionary<long, DBObject>();
        private long m_nextHandle = 1;

        public Database() : this(true, false) { }

        /// <summary>A drawing; with buildDefaultDrawing it holds the block table with model and paper space,
        /// the named objects dictionary with its table style and data link dictionaries.</summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            // The noDocument argument is not used here; it changes nothing about the drawing
            // built.
            TransactionManager = new TransactionManager(this);
            if (buildDefaultDrawing)
                BuildDefaults();
        }

        private void BuildDefaults()
        {
            var bt = new BlockTable();
            BlockTableId = AddObject(bt, ObjectId.Null, null);
            var ms = new BlockTableRecord { Name = BlockTableRecord.ModelSpace };
            bt.Add(ms);
            var ps = new BlockTableRecord { Name = BlockTableRecord.PaperSpace };
            bt.Add(ps);
            var nod = new DBDictionary();
            NamedObjectsDictionaryId = AddObject(nod, ObjectId.Null, null);
            var styles = new DBDictionary();
            nod.SetAt("ACAD_TABLESTYLE", styles);
            var standard = new TableStyle { Name = "Standard" };
            styles.SetAt("Standard", standard);
            nod.SetAt("ACAD_DATALINK", new DBDictionary());
            nod.SetAt("ACAD_VISUALSTYLE", new DBDictionary());
        }

        /// <summary>Gives the object a handle in this drawing and hands it to its owner under the key.</summary>
        internal ObjectId AddObject(DBObject obj, ObjectId ownerId, string key)
        {
            if (obj.m_database != null && obj.m_database != this)
                throw new Runtime.Exception(ErrorStatus.WrongDatabase);
            if (obj.m_database == null)
            {
                obj.m_database = this;
                obj.m_handle = m_nextHandle++;
                m_objects[obj.m_handle] = obj;
                TransactionManager.OnObjectAdded(obj);
            }
            obj.OwnerId = ownerId;
            var owner = ownerId.IsNull ? null : Lookup(ownerId.Handle.Value);
            if (owner != null)
                owner.AddOwned(obj, key);
            return obj.ObjectId;
        }

        /// <summary>Puts an object read from a file under its own handle.</summary>
        internal void PutObject(DBObject obj, long handle)
        {
            obj.m_database = this;
            obj.m_handle = handle;
            m_objects[handle] = obj;
            if (handle >= m_nextHandle)
                m_nextHandle = handle + 1;
        }

        internal void RemoveObject(DBObject obj)
        {
            m_objects.Remove(obj.m_handle);
        }

        internal DBObject Lookup(long handle)
        {
            DBObject o;
            return m_objects.TryGetValue(handle, out o) ? o : null;
        }

        internal IEnumerable<DBObject> Objects
        {
            get { return m_objects.Values; }
        }

        public TransactionManager TransactionManager { get; }

        public ObjectId BlockTableId { get; internal set; }

        public ObjectId NamedObjectsDictionaryId { get; internal set; }

        private ObjectId NamedDictionary(string name)
        {
            var nod = Lookup(NamedObjectsDictionaryId.Handle.Value) as DBDictionary;
            return nod != null && nod.Contains(name) ? nod.GetAt(name) : ObjectId.Null;
        }

        public ObjectId TableStyleDictionaryId
        {
            get { return NamedDictionary("ACAD_TABLESTYLE"); }
        }

        public ObjectId DataLinkDictionaryId
        {
            get { return NamedDictionary("ACAD_DATALINK"); }
        }

        public ObjectId VisualStyleDictionaryId
        {
            get { return NamedDictionary("ACAD_VISUALSTYLE"); }
        }

        private ObjectId m_tableStyle;

        /// <summary>The current table style (Standard unless set).</summary>
        public ObjectId Tablestyle
        {
            get
            {
                if (m_tableStyle.IsNull)
                {
                    var styles = Lookup(TableStyleDictionaryId.Handle.Value) as DBDictionary;
                    if (styles != null && styles.Contains("Standard"))
                        return styles.GetAt("Standard");
                }
                return m_tableStyle;
            }
            set { m_tableStyle = value; }
        }

        private ObjectId m_currentSpaceId;

        public ObjectId CurrentSpaceId
        {
            get { return m_currentSpaceId.IsNull ? SymbolUtilityServices.GetBlockModelSpaceId(this) : m_currentSpaceId; }
            set { m_currentSpaceId = value; }
        }

        /// <summary>The geolocation object; none in the stand-in's drawings.</summary>
        public ObjectId GeoDataObject
        {
            get { return ObjectId.Null; }
        }

        public DataLinkManager DataLinkManager
        {
            // Each read builds a new manager over the same drawing, so the manager holds no state
            // of its own beyond the drawing it reads.
            get { return new DataLinkManager(this); }
        }

        public string Filename { get; internal set; } = "";

        public string OriginalFileName { get; internal set; } = "";

        public UnitsValue Insunits { get; set; } = UnitsValue.Millimeters;

        public int Lunits { get; set; } = 2;

        public int Luprec { get; set; } = 4;

        public int Aunits { get; set; } = 0;

        public int Auprec { get; set; } = 0;

        public byte LightingUnits { get; set; } = 2;

        public bool TileMode { get; set; } = true;

        public Point3d Ucsorg { get; set; } = Point3d.Origin;

        public Vector3d Ucsxdir { get; set; } = Vector3d.XAxis;

        public Vector3d Ucsydir { get; set; } = Vector3d.YAxis;

        public Vector3d Pucsxdir { get; set; } = Vector3d.XAxis;

        public Vector3d Pucsydir { get; set; } = Vector3d.YAxis;

        public DatabaseSummaryInfo SummaryInfo { get; set; } = new DatabaseSummaryInfo();

        /// <summary>Days spent editing the drawing (TDINDWG).</summary>
        public double TotalEditingTime { get; set; }

        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            // The createIfNotFound and identifier arguments are not used here: an unknown handle
            // always throws KeyNotFound rather than giving a new id.
            var o = Lookup(objHandle.Value);
            if (o == null)
                throw new Runtime.Exception(ErrorStatus.KeyNotFound);
            return o.ObjectId;
        }

        public bool TryGetObjectId(Handle handle, out ObjectId id)
        {
            var o = Lookup(handle.Value);
            id = o == null ? ObjectId.Null : o.ObjectId;
            return o != null;
        }

        /// <summary>Reads a drawing in the stand-in's text form into this (empty) database.</summary>
        public void ReadDwgFile(string fileName, FileShare mode, bool allowCPConversion, string password)
        {
            // The mode, allowCPConversion and password arguments are not used here; the file must
            // be in the text form that DrawingFile writes, so any other content fails there with
            // NotZwdwgFile or CorruptDxfFile.
            if (!File.Exists(fileName))
                throw new Runtime.Exception(ErrorStatus.FileNotFound);
            DrawingFile.Read(this, fileName);
            Filename = Path.GetFullPath(fileName);
            OriginalFileName = Filename;
        }

        public void SaveAs(string fileName, DwgVersion version)
        {
            DrawingFile.Write(this, fileName);
            Filename = Path.GetFullPath(fileName);
        }

        public void SaveAs(string fileName, bool bBakAndRename, DwgVersion version, object security)
        {
            // The bBakAndRename and security arguments are dropped here, so no backup file is made
            // and nothing is protected.
            SaveAs(fileName, version);
        }

        public void Dispose()
        {
            // Dispose only sets the flag here; the drawing's objects and handles stay in memory
            // and can still be looked up.
            IsDisposed = true;
        }

        public bool IsDisposed { get; private set; }
    }

    public enum DwgVersion
    {
        Current = 0,
        Newest = 1,
    }

    public enum FindFileHint
    {
        Default = 0,
        FontFile = 1,
        CompiledShapeFile = 2,
        TrueTypeFontFile = 3,
        EmbeddedImageFile = 4,
        XRefDrawing = 5,
        PatternFile = 6,
        ArxApplication = 7,
        FontMapFile = 8,
        UnderlayFile = 9,
        DataLinkFile = 10,
    }

    public enum UnitsValue
    {
        Undefined = 0,
        Inches = 1,
        Feet = 2,
        Miles = 3,
        Millimeters = 4,
        Centimeters = 5,
        Meters = 6,
        Kilometers = 7,
    }

    public enum UnitType
    {
        Unitless = 0,
        Distance = 1,
        Angle = 2,
        Area = 4,
        Volume = 8,
    }

    public enum DataType
    {
        Unknown = 0,
        Long = 1,
        Double = 2,
        String = 4,
        Date = 8,
        Point = 16,
        Point3d = 32,
        ObjectId = 64,
        Buffer = 128,
        ResultBuffer = 256,
        General = 512,
        Integer = Long,
        Real = Double,
        Text = String,
    }

    public partial class DatabaseSummaryInfo
    {
        public string Title { get; set; } = "";
        public string Subject { get; set; } = "";
        public string Author { get; set; } = "";
        public string Keywords { get; set; } = "";
        public string Comments { get; set; } = "";
        public string HyperlinkBase { get; set; } = "";
        public string LastSavedBy { get; set; } = "";
        public string RevisionNumber { get; set; } = "";

        public Dictionary<string, string> CustomPropertyTable { get; } = new Dictionary<string, string>();

        public System.Collections.IDictionaryEnumerator CustomProperties
        {
            get { return new System.Collections.Hashtable(CustomPropertyTable).GetEnumerator(); }
        }
    }

    /// <summary>The host's working drawing and its file search.</summary>
    public partial class HostApplicationServices
    {
        private static Database s_workingDatabase;

        /// <summary>The drawing that commands work on: set by the host, else the active document's.</summary>
        public static Database WorkingDatabase
        {
            get
            {
                if (s_workingDatabase != null)
                    return s_workingDatabase;
                var doc = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                return doc == null ? null : doc.Database;
            }
            set { s_workingDatabase = value; }
        }

        public static HostApplicationServices Current { get; } = new HostApplicationServices();

        /// <summary>The full path of an existing file: as given, else beside the drawing, else in the working directory.</summary>
        public virtual string FindFile(string fileName, Database database, FindFileHint hint)
        {
            // The hint is not used here, and no search path is tried beyond the given path and the
            // drawing's own folder; a relative fileName resolves against the process working
            // directory through File.Exists.
            if (File.Exists(fileName))
                return Path.GetFullPath(fileName);
            if (database != null && !string.IsNullOrEmpty(database.Filename))
            {
                string beside = Path.Combine(Path.GetDirectoryName(database.Filename), Path.GetFileName(fileName));
                if (File.Exists(beside))
                    return beside;
            }
            throw new Runtime.Exception(ErrorStatus.FileNotFound);
        }
    }

    public static partial class SymbolUtilityServices
    {
        public const string BlockModelSpaceName = "*Model_Space";

        public const string BlockPaperSpaceName = "*Paper_Space";

        public static bool IsBlockModelSpaceName(string name)
        {
            return string.Equals(name, BlockModelSpaceName, StringComparison.OrdinalIgnoreCase);
        }

        public static ObjectId GetBlockModelSpaceId(Database db)
        {
            var bt = db.Lookup(db.BlockTableId.Handle.Value) as BlockTable;
            return bt != null && bt.Has(BlockModelSpaceName) ? bt[BlockModelSpaceName] : ObjectId.Null;
        }
    }
}
