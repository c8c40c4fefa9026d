// Stand-in for the JSONObject class: the members that 003_PrileDor calls (parse, field test, text form).
using System.Globalization;
using Newtonsoft.Json.Linq;

public partial class JSONObject
{
    /// <summary>Parses JSON text into the tree.</summary>
    public static JSONObject Create(string text)
    {
        // Parses with Newtonsoft's JToken.Parse, so malformed text throws JsonReaderException,
        // then FromToken copies the token tree into JSONObject nodes; a JSON null stays a node of
        // Type.NULL.
        return FromToken(JToken.Parse(text));
    }

    public bool HasField(string name)
    {
        return type == Type.OBJECT && keys.Contains(name);
    }

    /// <summary>Compact JSON text; a whole number prints without a fraction.</summary>
    public override string ToString()
    {
        return type == Type.NUMBER ? n.ToString(CultureInfo.InvariantCulture) : type == Type.BOOL ? str : Print(false);
    }

    private static JSONObject FromToken(JToken token)
    {
        JSONObject o = new JSONObject();
        switch (token.Type)
        {
            case JTokenType.Object:
                o.type = Type.OBJECT;
                foreach (JProperty p in ((JObject)token).Properties())
                    o.AddField(p.Name, FromToken(p.Value));
                break;
            case JTokenType.Array:
                o.type = Type.ARRAY;
                foreach (JToken item in (JArray)token)
                    o.Add(FromToken(item));
                break;
            case JTokenType.Integer:
            case JTokenType.Float:
                o.type = Type.NUMBER;
                o.n = token.Value<double>();
                break;
            case JTokenType.Boolean:
                o.type = Type.BOOL;
                o.str = token.ToString().ToLowerInvariant();
                break;
            case JTokenType.Null:
                break;
            default:
                o.type = Type.STRING;
                o.str = token.Value<string>();
                break;
        }
        return o;
    }
}
