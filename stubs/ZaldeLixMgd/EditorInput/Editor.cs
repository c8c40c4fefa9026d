// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.EditorInput): the command line. Each prompt is
// written to Editor.Output and answered by one line of Editor.Input (standard input unless set); the end of
// the input cancels the prompt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using EvnoTec.ZaldeLix.ApplicationServices;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.Geometry;

namespace EvnoTec.ZaldeLix.EditorInput
{
    public enum PromptStatus
    {
        None = 5000,
        Modeless = 5027,
        Other = 5028,
        OK = 5100,
        Keyword = -5005,
        Cancel = -5002,
        Error = -5001,
    }

    public partial class Editor
    {
        private readonly Document m_document;

        internal Editor(Document document)
        {
            m_document = document;
        }

        /// <summary>Where the answers to prompts come from.</summary>
        public static TextReader Input { get; set; } = Console.In;

        /// <summary>Where prompts and messages go.</summary>
        public static TextWriter Output { get; set; } = Console.Out;

        public Document Document
        {
            get { return m_document; }
        }

        /// <summary>The objects selected before the command started (pick-first set).</summary>
        internal ObjectId[] ImpliedSelection { get; set; } = new ObjectId[0];

        public void WriteMessage(string message)
        {
            Output.Write(message);
            Output.Flush();
        }

        public void WriteMessage(string format, params object[] args)
        {
            WriteMessage(string.Format(format, args));
        }

        internal static string Ask(string message)
        {
            Output.Write((message ?? "").TrimStart('\n') + " ");
            Output.Flush();
            string line = Input.ReadLine();
            Output.WriteLine(line ?? "*Cancel*");
            return line;
        }

        public PromptResult GetString(string message)
        {
            return GetString(new PromptStringOptions(message));
        }

        public PromptResult GetString(PromptStringOptions options)
        {
            string line = Ask(options.Message);
            if (line == null)
                return new PromptResult(PromptStatus.Cancel, null);
            if (!options.AllowSpaces && line.IndexOf(' ') >= 0)
                line = line.Substring(0, line.IndexOf(' '));
            if (line.Length == 0 && options.DefaultValue != null && options.UseDefaultValue)
                line = options.DefaultValue;
            return new PromptResult(PromptStatus.OK, line);
        }

        /// <summary>An answer is one of the keywords (or a unique start of one); an empty answer takes the default.</summary>
        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            var names = options.Keywords.Select(k => k.GlobalName).ToList();
            while (true)
            {
                string line = Ask(options.Message + " [" + string.Join("/", names) + "]" + (options.Keywords.Default != null ? " <" + options.Keywords.Default + ">" : "") + ":");
                if (line == null)
                    return new PromptResult(PromptStatus.Cancel, null);
                line = line.Trim();
                if (line.Length == 0)
                {
                    if (options.Keywords.Default != null)
                        return new PromptResult(PromptStatus.OK, options.Keywords.Default);
                    if (options.AllowNone)
                        return new PromptResult(PromptStatus.None, "");
                    continue;
                }
                var match = names.Where(n => n.StartsWith(line, StringComparison.OrdinalIgnoreCase)).ToList();
                if (match.Count == 1)
                    return new PromptResult(PromptStatus.OK, match[0]);
                WriteMessage("Invalid option keyword.\n");
            }
        }

        public PromptPointResult GetPoint(string message)
        {
            return GetPoint(new PromptPointOptions(message));
        }

        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            return ReadPoint(options.Message);
        }

        /// <summary>A point as "x,y" or "x,y,z".</summary>
        internal static PromptPointResult ReadPoint(string message)
        {
            while (true)
            {
                string line = Ask(message);
                if (line == null)
                    return new PromptPointResult(PromptStatus.Cancel, Point3d.Origin);
                try
                {
                    return new PromptPointResult(PromptStatus.OK, Point3d.Parse(line.Trim()));
                }
                catch (FormatException)
                {
                    Output.WriteLine("Point or option keyword required.");
                }
            }
        }

        /// <summary>Objects as handles (hexadecimal) separated by spaces, or "all" for every entity of the current space.</summary>
        public PromptSelectionResult GetSelection()
        {
            return GetSelection(new PromptSelectionOptions());
        }

        public PromptSelectionResult GetSelection(PromptSelectionOptions options)
        {
            string line = Ask(options.MessageForAdding ?? "Select objects:");
            if (line == null)
                return new PromptSelectionResult(PromptStatus.Cancel, null);
            var db = m_document.Database;
            var ids = new List<ObjectId>();
            if (line.Trim().Equals("all", StringComparison.OrdinalIgnoreCase))
            {
                var space = db.CurrentSpaceId.GetObject(OpenMode.ForRead) as BlockTableRecord;
                ids.AddRange(space);
            }
            else
            {
                foreach (var word in line.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    long h;
                    ObjectId id;
                    if (long.TryParse(word, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out h) && db.TryGetObjectId(new Handle(h), out id) && !id.IsErased)
                        ids.Add(id);
                    else
                        WriteMessage("No object " + word + ".\n");
                }
            }
            if (ids.Count == 0)
                return new PromptSelectionResult(PromptStatus.Error, null);
            return new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
        }

        public PromptSelectionResult SelectImplied()
        {
            if (ImpliedSelection.Length == 0)
                return new PromptSelectionResult(PromptStatus.Error, null);
            return new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ImpliedSelection));
        }

        public void SetImpliedSelection(ObjectId[] ids)
        {
            ImpliedSelection = ids ?? new ObjectId[0];
        }

        /// <summary>Runs a jig: its sampler takes input until it answers OK or Cancel, and the entity follows.</summary>
        public PromptResult Drag(Jig jig)
        {
            return jig.Run();
        }

        public void UpdateScreen() { }

        public void Regen() { }
    }

    public partial class PromptOptions
    {
        public PromptOptions(string message)
        {
            Message = message;
        }

        public string Message { get; set; }

        public KeywordCollection Keywords { get; } = new KeywordCollection();

        public bool AppendKeywordsToMessage { get; set; }
    }

    public partial class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message) { }

        public bool AllowSpaces { get; set; }

        public string DefaultValue { get; set; }

        public bool UseDefaultValue { get; set; }
    }

    public partial class PromptKeywordOptions : PromptOptions
    {
        public PromptKeywordOptions(string message) : base(message) { }

        /// <summary>globalKeywords: the keywords separated by spaces.</summary>
        public PromptKeywordOptions(string messageAndKeywords, string globalKeywords) : base(messageAndKeywords)
        {
            foreach (var k in globalKeywords.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                Keywords.Add(k);
        }

        public bool AllowNone { get; set; }
    }

    public partial class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }

        public Point3d BasePoint { get; set; }

        public bool UseBasePoint { get; set; }

        public bool AllowNone { get; set; }
    }

    public partial class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; }

        public string MessageForRemoval { get; set; }

        public bool SingleOnly { get; set; }
    }

    public partial class Keyword
    {
        internal Keyword(string globalName, string localName)
        {
            GlobalName = globalName;
            LocalName = localName;
        }

        public string GlobalName { get; }

        public string LocalName { get; }
    }

    public partial class KeywordCollection : IEnumerable<Keyword>
    {
        private readonly List<Keyword> m_keywords = new List<Keyword>();

        public string Default { get; set; }

        public int Count
        {
            get { return m_keywords.Count; }
        }

        public void Add(string globalName)
        {
            Add(globalName, globalName);
        }

        public void Add(string globalName, string localName)
        {
            m_keywords.Add(new Keyword(globalName, localName));
        }

        public IEnumerator<Keyword> GetEnumerator()
        {
            return m_keywords.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public partial class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult)
        {
            Status = status;
            StringResult = stringResult;
        }

        public PromptStatus Status { get; }

        public string StringResult { get; }

        public override string ToString()
        {
            return "(" + Status + "," + StringResult + ")";
        }
    }

    public partial class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value) : base(status, null)
        {
            Value = value;
        }

        public Point3d Value { get; }
    }

    public partial class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value)
        {
            Status = status;
            Value = value;
        }

        public PromptStatus Status { get; }

        public SelectionSet Value { get; }
    }

    public partial class SelectionSet : IEnumerable<ObjectId>
    {
        private readonly List<ObjectId> m_ids;

        internal SelectionSet(IEnumerable<ObjectId> ids)
        {
            m_ids = ids.ToList();
        }

        public int Count
        {
            get { return m_ids.Count; }
        }

        public ObjectId[] GetObjectIds()
        {
            return m_ids.ToArray();
        }

        public IEnumerator<ObjectId> GetEnumerator()
        {
            return m_ids.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
