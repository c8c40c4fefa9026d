// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.DatabaseServices): data links (a table's link to an
// outside source, kept in the drawing's data link dictionary) and their manager.
using System;
using System.Collections.Generic;
using System.Linq;
using EvnoTec.ZaldeLix.Runtime;

namespace EvnoTec.ZaldeLix.DatabaseServices
{
    [Flags]
    public enum DataLinkOption
    {
        None = 0,
        PersistCache = 1,
        DisableInLongTransaction = 2,
        HasCustomData = 4,
        Anonymous = 8,
    }

    [Flags]
    public enum UpdateOption
    {
        None = 0,
        SkipFormat = 131072,
        UpdateRowHeight = 262144,
        UpdateColumnWidth = 524288,
        AllowSourceUpdate = 1048576,
        ForceFullSourceUpdate = 2097152,
        OverwriteContentModifiedAfterUpdate = 4194304,
        OverwriteFormatModifiedAfterUpdate = 8388608,
        ForPreview = 16777216,
        IncludeXrefs = 33554432,
        SkipFormatAfterFirstUpdate = 67108864,
    }

    public enum UpdateDirection
    {
        SourceToData = 1,
        DataToSource = 2,
    }

    public enum DataLinkGetSourceContext
    {
        Unknown = 0,
        SourceFileOrginalPath = 1,
        OrginalPath = 1,
        ForFileResolve = 2,
        ForEtransmit = 3,
        ForXrefManager = 4,
    }

    public partial class DataLink : DBObject
    {
        public string Name { get; set; } = "";

        public string Description { get; set; } = "";

        public string DataAdapterId { get; set; } = "";

        public string ConnectionString { get; set; } = "";

        public string ToolTip { get; set; } = "";

        public int UpdateOption { get; set; }

        public DataLinkOption DataLinkOption { get; set; }

        // The host's data adapters by id: the class whose static Update(DataLink, LinkedData) reads a link's source.
        // "ZcDxDataAdapter" is the id that the data extraction plug-in writes into its links; the host serves it
        // with the extraction engine's adapter.
        private static readonly Dictionary<string, string> s_adapters = new Dictionary<string, string>
        {
            { "ZcDxDataAdapter", "EvnoTec.ZaldeLix.MidaVex.MidaVexDataAdapterUtil, EvnoTecZaldeLixMidaVex" },
        };

        /// <summary>The link's source read by its data adapter, as a grid of text.</summary>
        internal TableContent ReadSource()
        {
            string typeName;
            var type = DataAdapterId != null && s_adapters.TryGetValue(DataAdapterId, out typeName) ? Type.GetType(typeName, false) : null;
            var update = type == null ? null : type.GetMethod("Update", new[] { typeof(DataLink), typeof(LinkedData) });
            if (update == null)
                throw new Runtime.Exception(ErrorStatus.NotApplicable, "no data adapter " + DataAdapterId);
            var content = new TableContent();
            var status = (ErrorStatus)update.Invoke(null, new object[] { this, content });
            if (status != ErrorStatus.OK)
                throw new Runtime.Exception(status);
            return content;
        }

        /// <summary>
        /// Refreshes the tables that use the link from its source (SourceToData), through the data adapter of
        /// DataAdapterId; the stand-in writes nothing back to a source (DataToSource).
        /// </summary>
        public void Update(UpdateDirection direction, UpdateOption option)
        {
            if (direction != UpdateDirection.SourceToData || Database == null)
                return;
            var content = ReadSource();
            foreach (var table in Database.Objects.OfType<Table>().Where(t => !t.IsErased).ToList())
                table.FillLinkedCells(ObjectId, content);
        }

        /// <summary>The file that the link reads: its connection string.</summary>
        public System.Collections.Specialized.StringCollection GetSourceFiles(DataLinkGetSourceContext context)
        {
            var files = new System.Collections.Specialized.StringCollection();
            if (!string.IsNullOrEmpty(ConnectionString))
                files.Add(ConnectionString);
            return files;
        }
    }

    public partial class DataLinkManager
    {
        private readonly Database m_db;

        internal DataLinkManager(Database db)
        {
            m_db = db;
        }

        private DBDictionary Dictionary
        {
            get { return m_db.DataLinkDictionaryId.GetObject(OpenMode.ForRead) as DBDictionary; }
        }

        public int DataLinkCount
        {
            get { return Dictionary.Count; }
        }

        public ObjectIdCollection GetDataLink()
        {
            var ids = new ObjectIdCollection();
            foreach (var entry in Dictionary)
                ids.Add(entry.Value);
            return ids;
        }

        /// <summary>The link of that name; ObjectId.Null when there is none.</summary>
        public ObjectId GetDataLink(string name)
        {
            var dict = Dictionary;
            return dict.Contains(name) ? dict.GetAt(name) : ObjectId.Null;
        }

        public ObjectId AddDataLink(DataLink dataLink)
        {
            if (string.IsNullOrEmpty(dataLink.Name))
                throw new Runtime.Exception(ErrorStatus.InvalidInput);
            if (Dictionary.Contains(dataLink.Name))
                throw new Runtime.Exception(ErrorStatus.DuplicateKey, dataLink.Name);
            return Dictionary.SetAt(dataLink.Name, dataLink);
        }

        public void RemoveDataLink(ObjectId id)
        {
            var dl = id.GetObject(OpenMode.ForWrite) as DataLink;
            if (dl != null)
                Dictionary.Remove(dl.Name);
            id.GetObject(OpenMode.ForWrite).Erase();
        }
    }
}
