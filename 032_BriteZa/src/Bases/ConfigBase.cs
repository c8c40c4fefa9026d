/*
 * Looks up one value in a JSON settings file by a dotted path with array indexes. It walks the
 * parsed document part by part and converts the element it reaches into plain .NET values, and the
 * document is released once that conversion is done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace BriteZa.Bases
{
    /// <summary>
    /// Reads values from a JSON settings file, by default the config.json embedded in the
    /// executable. Paths use '.' between names and [i] for array items, for example
    /// "UIActionConfigs.Configs[0].ActionParametersENG[1]". Values come back typed: string, long
    /// or double, bool, List&lt;object&gt;, Dictionary&lt;string, object&gt;; a missing path gives null.
    /// </summary>
    internal class ConfigBase
    {
        public static object GetConfigValue(string configPath, string filePath = "")
        {
            if (string.IsNullOrEmpty(filePath))
            {
                // Without a file path, the embedded config.json is extracted to a BriteZa folder
                // under the temp path on every call, and that copy is read.
                filePath = Path.Combine(Path.GetTempPath(), "BriteZa", "config.json");
                FileBase.ExtractResource("BriteZa.resources.config.json", filePath);
            }
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(filePath)))
            {
                JsonElement element = document.RootElement;
                foreach (string part in configPath.Split('.'))
                {
                    // Each part is an optional name followed by any number of [n] indexes.
                    // "Configs[0]" gives the name "Configs" and the index 0, while "[1]" alone
                    // indexes the current element.
                    Match match = Regex.Match(part, @"^([^\[]*)((?:\[\d+\])*)$");
                    string name = match.Groups[1].Value;
                    // A name applied to a non-object, or a property that is absent, ends the
                    // lookup with null.
                    if (name.Length > 0 && !(element.ValueKind == JsonValueKind.Object && element.TryGetProperty(name, out element)))
                    {
                        return null;
                    }
                    foreach (Match index in Regex.Matches(match.Groups[2].Value, @"\d+"))
                    {
                        int i = int.Parse(index.Value);
                        // An index on a non-array, or one at or beyond the array's length, gives
                        // null.
                        if (element.ValueKind != JsonValueKind.Array || i >= element.GetArrayLength())
                        {
                            return null;
                        }
                        element = element[i];
                    }
                }
                return ToValue(element);
            }
        }

        private static object ToValue(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    // Whole numbers that fit in Int64 come back as long, for example 3 as 3L; 3.5
                    // comes back as double.
                    return element.TryGetInt64(out long l) ? l : element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(ToValue(item));
                    }
                    return list;
                case JsonValueKind.Object:
                    var obj = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        // When a property name repeats in the JSON, the later value replaces the
                        // earlier one.
                        obj[property.Name] = ToValue(property.Value);
                    }
                    return obj;
                default:
                    // A JSON null gives null, just as a missing path does, so the two cannot be
                    // told apart.
                    return null;
            }
        }
    }
}
