// Stand-in for the JSONObject class that 002_DetailClass and 003_PrileDor use: a JSON tree of
// objects (keys with values), arrays (list) and strings, printed through Newtonsoft.Json.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type = Type.NULL;
    /// <summary>Values of an object (in step with keys) or the items of an array.</summary>
    public List<JSONObject> list = new List<JSONObject>();
    /// <summary>Keys of an object, in the order they were added.</summary>
    public List<string> keys = new List<string>();
    public string str;
    public double n;

    public JSONObject() { }

    public void AddField(string name, string val)
    {
        AddField(name, new JSONObject { type = Type.STRING, str = val });
    }

    public void AddField(string name, JSONObject obj)
    {
        type = Type.OBJECT;
        keys.Add(name);
        list.Add(obj);
    }

    public void Add(JSONObject obj)
    {
        type = Type.ARRAY;
        list.Add(obj);
    }

    /// <summary>The value of the first field of that name, or null.</summary>
    public JSONObject this[string name]
    {
        get
        {
            int i = keys.IndexOf(name);
            return i < 0 ? null : list[i];
        }
    }

    /// <summary>The JSON text; pretty indents it.</summary>
    public string Print(bool pretty)
    {
        return ToToken().ToString(pretty ? Formatting.Indented : Formatting.None);
    }

    /// <summary>An object that was never given a field prints as {}.</summary>
    private JToken ToToken()
    {
        switch (type)
        {
            case Type.STRING:
                return new JValue(str);
            case Type.NUMBER:
                return new JValue(n);
            case Type.ARRAY:
                JArray array = new JArray();
                foreach (JSONObject item in list) array.Add(item.ToToken());
                return array;
            default:
                JObject obj = new JObject();
                for (int i = 0; i < keys.Count; i++)
                    if (obj[keys[i]] == null) obj.Add(keys[i], list[i].ToToken());
                return obj;
        }
    }
}
