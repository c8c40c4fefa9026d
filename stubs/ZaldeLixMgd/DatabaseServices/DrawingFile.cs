// Stand-in for the CAD host's drawing file: the stand-in's own plain text form of what a Database holds.
// One object a line: "TypeName field=value ...", values quoted ("...") when they hold spaces. Fields:
//   handle=<hex>           the object's handle (given by the reader when left out)
//   owner=<hex>|@<block>   its owner (default: the block table for block definitions, model space for
//                          entities, the BlockReference above for an AttributeReference)
//   key=<name>             its entry name in the owning dictionary
//   any settable property: text, numbers, enum names, points "x,y,z", object ids as <hex> or @<block name>,
//   result buffers as "code:value|code:value".
// A line "Database ..." holds the drawing's header values, "DatabaseSummaryInfo ..." its summary, "#" starts a comment.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using EvnoTec.ZaldeLix.Geometry;
using EvnoTec.ZaldeLix.Runtime;

namespace EvnoTec.ZaldeLix.DatabaseServices
{
    internal static class DrawingFile
    {
        private static readonly HashSet<string> s_skipped = new HashSet<string> { "OwnerId", "Filename", "OriginalFileName", "IsErased", "CustomPropertyTable" };

        private static IEnumerable<PropertyInfo> FieldsOf(Type type)
        {
            foreach (var p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (s_skipped.Contains(p.Name) || p.GetIndexParameters().Length > 0 || !p.CanRead)
                    continue;
                var setter = p.GetSetMethod(true);
                if (setter == null || setter.IsPrivate)
                    continue;
                if (IsSimple(p.PropertyType))
                    yield return p;
            }
        }

        private static bool IsSimple(Type t)
        {
            return t == typeof(string) || t == typeof(bool) || t == typeof(int) || t == typeof(short) || t == typeof(byte) || t == typeof(long) || t == typeof(double)
                || t.IsEnum || t == typeof(Point3d) || t == typeof(Vector3d) || t == typeof(Scale3d) || t == typeof(ObjectId) || t == typeof(Handle)
                || t == typeof(ResultBuffer);
        }

        // ---------------------------------------------------------------- writing

        public static void Write(Database db, string fileName)
        {
            File.WriteAllText(fileName, ToText(db), new UTF8Encoding(false));
        }

        public static string ToText(Database db)
        {
            var sb = new StringBuilder();
            sb.Append("# ZaldeLix stand-in drawing\n");
            AppendLine(sb, "Database", FieldValues(db, new List<KeyValuePair<string, string>>()));
            AppendLine(sb, "DatabaseSummaryInfo", SummaryFields(db.SummaryInfo));
            foreach (var obj in db.Objects.ToList())
            {
                if (obj.IsErased)
                    continue;
                var fields = new List<KeyValuePair<string, string>>();
                fields.Add(new KeyValuePair<string, string>("handle", obj.Handle.ToString()));
                if (!obj.OwnerId.IsNull)
                {
                    fields.Add(new KeyValuePair<string, string>("owner", obj.OwnerId.Handle.ToString()));
                    var dict = db.Lookup(obj.OwnerId.Handle.Value) as DBDictionary;
                    if (dict != null)
                        fields.Add(new KeyValuePair<string, string>("key", dict.NameAt(obj.ObjectId)));
                }
                FieldValues(obj, fields);
                obj.WriteExtraFields(fields);
                AppendLine(sb, obj.GetType().Name, fields);
            }
            return sb.ToString();
        }

        private static List<KeyValuePair<string, string>> SummaryFields(DatabaseSummaryInfo info)
        {
            var fields = FieldValues(info, new List<KeyValuePair<string, string>>());
            foreach (var pair in info.CustomPropertyTable)
                fields.Add(new KeyValuePair<string, string>("Custom." + pair.Key, pair.Value));
            return fields;
        }

        private static List<KeyValuePair<string, string>> FieldValues(object obj, List<KeyValuePair<string, string>> fields)
        {
            object fresh = null;
            try { fresh = Activator.CreateInstance(obj.GetType(), true); } catch { }
            foreach (var p in FieldsOf(obj.GetType()))
            {
                object value;
                try { value = p.GetValue(obj); } catch { continue; }
                if (value == null || (p.PropertyType == typeof(ObjectId) && ((ObjectId)value).IsNull))
                    continue;
                string text = Format(value);
                if (fresh != null)
                {
                    object def = null;
                    try { def = p.GetValue(fresh); } catch { }
                    if (def != null && Format(def) == text)
                        continue;
                }
                fields.Add(new KeyValuePair<string, string>(p.Name, text));
            }
            return fields;
        }

        private static string Format(object value)
        {
            switch (value)
            {
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case bool b: return b ? "true" : "false";
                case ObjectId id: return id.Handle.ToString();
                case ResultBuffer rb: return string.Join("|", rb.AsArray().Select(tv => tv.TypeCode + ":" + Escape(Convert.ToString(tv.Value, CultureInfo.InvariantCulture))));
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        private static string Escape(string s)
        {
            return (s ?? "").Replace("\\", "\\\\").Replace("|", "\\|");
        }

        private static void AppendLine(StringBuilder sb, string type, List<KeyValuePair<string, string>> fields)
        {
            sb.Append(type);
            foreach (var f in fields)
                sb.Append(' ').Append(f.Key).Append('=').Append(Quote(f.Value));
            sb.Append('\n');
        }

        private static string Quote(string v)
        {
            if (v.Length > 0 && v.All(c => !char.IsWhiteSpace(c) && c != '"' && c != '#'))
                return v;
            var sb = new StringBuilder("\"");
            foreach (char c in v)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.Append('"').ToString();
        }

        // ---------------------------------------------------------------- reading

        private class Line
        {
            public int Number;
            public string Type;
            public List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();
            public DBObject Object;
            public bool Existing;

            public string Get(string key)
            {
                foreach (var f in Fields)
                    if (f.Key == key)
                        return f.Value;
                return null;
            }
        }

        public static void Read(Database db, string fileName)
        {
            string[] text;
            try
            {
                text = File.ReadAllLines(fileName, Encoding.UTF8);
            }
            catch (IOException)
            {
                throw new Runtime.Exception(ErrorStatus.FileSharingViolation);
            }
            var lines = new List<Line>();
            for (int i = 0; i < text.Length; i++)
            {
                var line = Parse(text[i], i + 1);
                if (line != null)
                    lines.Add(line);
            }
            if (lines.Count > 0 && lines.All(l => l.Type != "Database" && Type(l.Type) == null))
                throw new Runtime.Exception(ErrorStatus.NotZwdwgFile);
            if (db.BlockTableId.IsNull)
                typeof(Database).GetMethod("BuildDefaults", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(db, null);

            // 1. the objects, under their own handles first, then the others
            foreach (var line in lines)
            {
                string h = line.Get("handle");
                if (h == null || line.Type == "Database" || line.Type == "DatabaseSummaryInfo")
                    continue;
                long handle = ParseHex(h, line);
                var existing = db.Lookup(handle);
                if (existing != null && existing.GetType().Name == line.Type)
                {
                    line.Object = existing;
                    line.Existing = true;
                    continue;
                }
                line.Object = Create(line);
                db.PutObject(line.Object, handle);
            }
            var added = new List<Line>();
            foreach (var line in lines)
            {
                if (line.Object != null || line.Type == "Database" || line.Type == "DatabaseSummaryInfo")
                    continue;
                line.Object = Create(line);
                db.AddObject(line.Object, ObjectId.Null, null);
            }

            // 2. plain values (ids later: they may name blocks)
            foreach (var line in lines)
            {
                object target = line.Type == "Database" ? db : line.Type == "DatabaseSummaryInfo" ? (object)db.SummaryInfo : line.Object;
                SetFields(db, target, line, false);
            }

            // 3. owners, in file order
            DBObject lastBlockReference = null;
            foreach (var line in lines)
            {
                var obj = line.Object;
                if (obj == null)
                    continue;
                if (!(obj is AttributeReference) && obj is BlockReference)
                    lastBlockReference = obj;
                string o = line.Get("owner");
                ObjectId owner;
                if (o != null)
                    owner = ResolveId(db, o, line);
                else if (line.Existing)
                    continue;
                else if (obj is BlockTableRecord)
                    owner = db.BlockTableId;
                else if (obj is AttributeReference && lastBlockReference != null)
                    owner = lastBlockReference.ObjectId;
                else if (obj is Entity)
                    owner = SymbolUtilityServices.GetBlockModelSpaceId(db);
                else
                    continue;
                db.AddObject(obj, owner, line.Get("key"));
            }

            // 4. object ids
            foreach (var line in lines)
            {
                object target = line.Type == "Database" ? db : line.Type == "DatabaseSummaryInfo" ? (object)db.SummaryInfo : line.Object;
                SetFields(db, target, line, true);
            }
        }

        private static Type Type(string name)
        {
            var t = typeof(DBObject).Assembly.GetType("EvnoTec.ZaldeLix.DatabaseServices." + name);
            return t != null && typeof(DBObject).IsAssignableFrom(t) ? t : null;
        }

        private static DBObject Create(Line line)
        {
            var t = Type(line.Type);
            if (t == null)
                throw new Runtime.Exception(ErrorStatus.CorruptDxfFile, "line " + line.Number + ": unknown object type " + line.Type);
            return (DBObject)Activator.CreateInstance(t, true);
        }

        private static void SetFields(Database db, object target, Line line, bool ids)
        {
            if (target == null)
                return;
            var props = FieldsOf(target.GetType()).ToDictionary(p => p.Name);
            foreach (var f in line.Fields)
            {
                if (f.Key == "handle" || f.Key == "owner" || f.Key == "key")
                    continue;
                if (target is DatabaseSummaryInfo info && f.Key.StartsWith("Custom.", StringComparison.Ordinal))
                {
                    if (!ids)
                        info.CustomPropertyTable[f.Key.Substring(7)] = f.Value;
                    continue;
                }
                PropertyInfo p;
                if (!props.TryGetValue(f.Key, out p))
                {
                    var dbo = target as DBObject;
                    if (!ids && (dbo == null || !dbo.ReadExtraField(f.Key, f.Value)))
                        throw new Runtime.Exception(ErrorStatus.CorruptDxfFile, "line " + line.Number + ": " + line.Type + " has no field " + f.Key);
                    continue;
                }
                if ((p.PropertyType == typeof(ObjectId)) != ids)
                    continue;
                try
                {
                    p.SetValue(target, ids ? ResolveId(db, f.Value, line) : ParseValue(p.PropertyType, f.Value));
                }
                catch (TargetInvocationException e)
                {
                    throw new Runtime.Exception(ErrorStatus.CorruptDxfFile, "line " + line.Number + ": " + f.Key + ": " + e.InnerException.Message);
                }
                catch (FormatException)
                {
                    throw new Runtime.Exception(ErrorStatus.CorruptDxfFile, "line " + line.Number + ": bad value of " + f.Key + ": " + f.Value);
                }
            }
        }

        private static ObjectId ResolveId(Database db, string value, Line line)
        {
            if (value.StartsWith("@", StringComparison.Ordinal))
            {
                var bt = db.Lookup(db.BlockTableId.Handle.Value) as BlockTable;
                string name = value.Substring(1);
                if (bt == null || !bt.Has(name))
                    throw new Runtime.Exception(ErrorStatus.CorruptDxfFile, "line " + line.Number + ": no block " + name);
                return bt[name];
            }
            var o = db.Lookup(ParseHex(value, line));
            if (o == null)
                throw new Runtime.Exception(ErrorStatus.CorruptDxfFile, "line " + line.Number + ": no object " + value);
            return o.ObjectId;
        }

        private static long ParseHex(string value, Line line)
        {
            long h;
            if (!long.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out h) || h <= 0)
                throw new Runtime.Exception(ErrorStatus.CorruptDxfFile, "line " + line.Number + ": bad handle " + value);
            return h;
        }

        internal static object ParseValue(Type t, string v)
        {
            if (t == typeof(string)) return v;
            if (t == typeof(bool)) return bool.Parse(v);
            if (t == typeof(int)) return int.Parse(v, CultureInfo.InvariantCulture);
            if (t == typeof(short)) return short.Parse(v, CultureInfo.InvariantCulture);
            if (t == typeof(byte)) return byte.Parse(v, CultureInfo.InvariantCulture);
            if (t == typeof(long)) return long.Parse(v, CultureInfo.InvariantCulture);
            if (t == typeof(double)) return double.Parse(v, CultureInfo.InvariantCulture);
            if (t.IsEnum) return Enum.Parse(t, v, true);
            if (t == typeof(Point3d)) return Point3d.Parse(v);
            if (t == typeof(Vector3d)) return Vector3d.Parse(v);
            if (t == typeof(Scale3d)) return Scale3d.Parse(v);
            if (t == typeof(Handle)) return new Handle(long.Parse(v, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
            if (t == typeof(ResultBuffer)) return ParseResultBuffer(v);
            throw new FormatException();
        }

        private static ResultBuffer ParseResultBuffer(string v)
        {
            var rb = new ResultBuffer();
            var items = new List<string>();
            var cur = new StringBuilder();
            for (int i = 0; i < v.Length; i++)
            {
                if (v[i] == '\\' && i + 1 < v.Length) { cur.Append(v[++i]); continue; }
                if (v[i] == '|') { items.Add(cur.ToString()); cur.Clear(); continue; }
                cur.Append(v[i]);
            }
            if (cur.Length > 0 || items.Count > 0)
                items.Add(cur.ToString());
            foreach (var item in items)
            {
                int colon = item.IndexOf(':');
                short code = short.Parse(item.Substring(0, colon), CultureInfo.InvariantCulture);
                string text = item.Substring(colon + 1);
                object value = text;
                if ((code >= 10 && code < 60) || (code >= 1010 && code < 1060))
                    value = double.Parse(text, CultureInfo.InvariantCulture);
                else if ((code >= 60 && code < 100) || code == 1070 || code == 1071)
                    value = int.Parse(text, CultureInfo.InvariantCulture);
                rb.Add(new TypedValue(code, value));
            }
            return rb;
        }

        private static Line Parse(string text, int number)
        {
            int i = 0;
            var tokens = new List<string>();
            while (i < text.Length)
            {
                while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
                if (i >= text.Length || text[i] == '#') break;
                var sb = new StringBuilder();
                while (i < text.Length && !char.IsWhiteSpace(text[i]))
                {
                    if (text[i] == '"')
                    {
                        i++;
                        while (i < text.Length && text[i] != '"')
                        {
                            if (text[i] == '\\' && i + 1 < text.Length)
                            {
                                i++;
                                sb.Append(text[i] == 'n' ? '\n' : text[i] == 'r' ? '\r' : text[i] == 't' ? '\t' : text[i]);
                            }
                            else
                                sb.Append(text[i]);
                            i++;
                        }
                        i++;
                    }
                    else
                        sb.Append(text[i++]);
                }
                tokens.Add(sb.ToString());
            }
            if (tokens.Count == 0)
                return null;
            var line = new Line { Number = number, Type = tokens[0] };
            for (int k = 1; k < tokens.Count; k++)
            {
                int eq = tokens[k].IndexOf('=');
                if (eq <= 0)
                    throw new Runtime.Exception(ErrorStatus.CorruptDxfFile, "line " + number + ": expected field=value, got " + tokens[k]);
                line.Fields.Add(new KeyValuePair<string, string>(tokens[k].Substring(0, eq), tokens[k].Substring(eq + 1)));
            }
            return line;
        }
    }
}
