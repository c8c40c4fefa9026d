// Stand-in for Teigha.DatabaseServices: a drawing database held in memory, read from the
// stand-in's plain text form of a drawing (one record a line, fields split by '|'):
//   textstyle|NAME|FONTFILE     dimstyle|NAME      xref|FILE
//   mtext|TEXTSTYLE|CONTENTS    text|TEXTSTYLE|CONTENTS
//   dimension|rotated|DIMSTYLE  dimension|3pointangular|DIMSTYLE
// Lines starting with '#' are comments.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Teigha.Runtime;

namespace Teigha.DatabaseServices
{
    public enum OpenMode { ForRead, ForWrite, ForNotify }

    public enum FileOpenMode { OpenForReadAndReadShare, OpenForReadAndWriteNoShare, OpenForReadAndAllShare }

    public enum FindFileHint { Default, FontFile, XRefDrawing }

    public struct ObjectId
    {
        readonly DBObject target;

        internal ObjectId(DBObject target) { this.target = target; }

        public DBObject GetObject(OpenMode mode) { return target; }

        public DBObject GetObject(OpenMode mode, bool openErased, bool forceOpenOnLockedLayer) { return target; }
    }

    public class DBObject : RXObject
    {
        internal ObjectId Id { get { return new ObjectId(this); } }
    }

    /// <summary>A symbol table: its records, enumerated as ids.</summary>
    public class SymbolTable<T> : DBObject, IEnumerable<ObjectId> where T : DBObject
    {
        internal List<T> Records { get; } = new List<T>();

        public IEnumerator<ObjectId> GetEnumerator() { return Records.Select(r => r.Id).GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class BlockTable : SymbolTable<BlockTableRecord> { }

    public class TextStyleTable : SymbolTable<TextStyleTableRecord> { }

    public class DimStyleTable : SymbolTable<DimStyleTableRecord> { }

    public class BlockTableRecord : DBObject, IEnumerable<ObjectId>
    {
        internal List<Entity> Entities { get; } = new List<Entity>();

        public IEnumerator<ObjectId> GetEnumerator() { return Entities.Select(e => e.Id).GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class TextStyleTableRecord : DBObject
    {
        public string Name { get; internal set; }

        internal string FileName { get; set; }
    }

    public class DimStyleTableRecord : DBObject
    {
        public string Name { get; internal set; }
    }

    public class Entity : DBObject { }

    public class MText : Entity
    {
        internal override string ClassName { get { return "AcDbMText"; } }

        public ObjectId TextStyleId { get; set; }

        internal string Contents { get; set; }
    }

    public class DBText : Entity
    {
        internal override string ClassName { get { return "AcDbText"; } }

        public ObjectId TextStyleId { get; set; }

        internal string TextString { get; set; }
    }

    public class Dimension : Entity
    {
        public ObjectId DimensionStyle { get; set; }
    }

    public class RotatedDimension : Dimension
    {
        internal override string ClassName { get { return "AcDbRotatedDimension"; } }
    }

    public class Point3AngularDimension : Dimension
    {
        internal override string ClassName { get { return "AcDb3PointAngularDimension"; } }
    }

    public class Database : DBObject
    {
        readonly BlockTable blocks = new BlockTable();
        readonly TextStyleTable textStyles = new TextStyleTable();
        readonly DimStyleTable dimStyles = new DimStyleTable();
        internal List<string> XRefs { get; } = new List<string>();

        /// <summary>A new database; with buildDefaultDrawing it holds a model space and the Standard styles.</summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            if (!buildDefaultDrawing) return;
            blocks.Records.Add(new BlockTableRecord());
            textStyles.Records.Add(new TextStyleTableRecord { Name = "Standard", FileName = "txt.shx" });
            dimStyles.Records.Add(new DimStyleTableRecord { Name = "Standard" });
        }

        public string Filename { get; private set; } = "";

        public ObjectId BlockTableId { get { return blocks.Id; } }

        public ObjectId TextStyleTableId { get { return textStyles.Id; } }

        public ObjectId DimStyleTableId { get { return dimStyles.Id; } }

        public FileDependencyManager FileDependencyManager { get { return new FileDependencyManager(this); } }

        internal IEnumerable<TextStyleTableRecord> TextStyles { get { return textStyles.Records; } }

        /// <summary>Reads a drawing in the stand-in's text form; NoShare modes keep others out while it is read.</summary>
        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password)
        {
            string[] lines;
            using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read,
                mode == FileOpenMode.OpenForReadAndAllShare ? FileShare.ReadWrite : mode == FileOpenMode.OpenForReadAndReadShare ? FileShare.Read : FileShare.None))
            using (var reader = new StreamReader(stream, Encoding.UTF8))
                lines = reader.ReadToEnd().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
            var model = new BlockTableRecord();
            blocks.Records.Clear();
            blocks.Records.Add(model);
            Func<string, ObjectId> textStyle = name => textStyles.Records.First(s => s.Name == name).Id;
            Func<string, ObjectId> dimStyle = name => dimStyles.Records.First(s => s.Name == name).Id;
            foreach (var line in lines.Where(l => l.Trim() != "" && !l.StartsWith("#")))
            {
                var f = line.Split('|');
                switch (f[0])
                {
                    case "textstyle": textStyles.Records.Add(new TextStyleTableRecord { Name = f[1], FileName = f[2] }); break;
                    case "dimstyle": dimStyles.Records.Add(new DimStyleTableRecord { Name = f[1] }); break;
                    case "xref": XRefs.Add(f[1]); break;
                    case "mtext": model.Entities.Add(new MText { TextStyleId = textStyle(f[1]), Contents = f[2] }); break;
                    case "text": model.Entities.Add(new DBText { TextStyleId = textStyle(f[1]), TextString = f[2] }); break;
                    case "dimension":
                        model.Entities.Add(f[1] == "rotated" ? (Dimension)new RotatedDimension { DimensionStyle = dimStyle(f[2]) }
                            : new Point3AngularDimension { DimensionStyle = dimStyle(f[2]) });
                        break;
                    default: throw new InvalidDataException(fileName + ": not a drawing line: " + line);
                }
            }
            Filename = Path.GetFullPath(fileName);
        }
    }

    public abstract class HostApplicationServices : RXObject
    {
        public static HostApplicationServices Current { get; set; }

        public static Database WorkingDatabase { get; set; }

        /// <summary>The full path of a file that a drawing refers to, or "" where it is not found.</summary>
        public abstract string FindFile(string fileName, Database database, FindFileHint hint);
    }

    public class FileDependencyInfo
    {
        public int Index { get; internal set; }
        public string Feature { get; internal set; }
        public string FileName { get; internal set; }
        public string FoundPath { get; internal set; }
        public string FullFileName { get; internal set; }
        public string FingerprintGuid { get; internal set; } = "";
        public string VersionGuid { get; internal set; } = "";
        public long TimeStamp { get; internal set; }
        public long FileSize { get; internal set; }
        public bool IsAffectsGraphics { get; internal set; }
        public int ReferenceCount { get; internal set; }
    }

    /// <summary>The files a drawing depends on: the fonts of its text styles and its xrefs.</summary>
    public class FileDependencyManager : RXObject
    {
        readonly Database database;
        List<FileDependencyInfo> entries = new List<FileDependencyInfo>();
        int next;

        internal FileDependencyManager(Database database) { this.database = database; }

        /// <summary>Starts a walk over the entries of a feature ("" for all).</summary>
        public void IteratorInitialize(string feature, bool activeOnly, bool walkXrefTree, bool affectsGraphicsOnly)
        {
            var all = database.TextStyles.GroupBy(s => s.FileName, StringComparer.OrdinalIgnoreCase)
                .Select(g => Entry("Acad:Text", g.Key, FindFileHint.FontFile, g.Count()))
                .Concat(database.XRefs.GroupBy(x => x, StringComparer.OrdinalIgnoreCase).Select(g => Entry("Acad:XRef", g.Key, FindFileHint.XRefDrawing, g.Count())));
            entries = all.Where(e => feature == "" || e.Feature == feature).ToList();
            for (int i = 0; i < entries.Count; i++) entries[i].Index = i + 1;
            next = 0;
        }

        FileDependencyInfo Entry(string feature, string fileName, FindFileHint hint, int references)
        {
            string found = HostApplicationServices.Current == null ? "" : HostApplicationServices.Current.FindFile(fileName, database, hint);
            var file = found == "" ? null : new FileInfo(found);
            return new FileDependencyInfo
            {
                Feature = feature,
                FileName = fileName,
                FoundPath = found == "" ? "" : Path.GetDirectoryName(found),
                FullFileName = found,
                TimeStamp = file == null ? 0 : (long)(file.LastWriteTimeUtc - new DateTime(1970, 1, 1)).TotalSeconds,
                FileSize = file == null ? 0 : file.Length,
                IsAffectsGraphics = true,
                ReferenceCount = references
            };
        }

        /// <summary>The index of the next entry, 0 after the last.</summary>
        public int IteratorNext { get { return next < entries.Count ? entries[next++].Index : 0; } }

        public FileDependencyInfo GetEntry(int index) { return entries[index - 1]; }
    }

    public class LayoutManager : RXObject { }

    public class LayoutEventArgs : EventArgs { }
}
