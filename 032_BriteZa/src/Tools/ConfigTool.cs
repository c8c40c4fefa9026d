/*
 * Reads values from a JSON config file, by default one extracted from the embedded resource into a
 * BriteZa folder under the temp directory, overwriting the previous copy on each call.
 * GetConfigValue goes through Microsoft.Extensions.Configuration with colon-separated keys and
 * returns strings or null. GetConfigValueV2 parses the file with System.Text.Json, follows a
 * dot-separated path and returns typed values.
 */
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.IO;

namespace BriteZa.Tools
{
    internal class ConfigTool
    {

        // 获取配置文件中某路径的值
        public object GetConfigValue(string configPath, string filePath = "")
        {
            if (string.IsNullOrEmpty(filePath))
            {
                filePath = Path.Combine(Path.GetTempPath(), "BriteZa", "config.json");
                FileTool.ExtractResource("BriteZa.resources.config.json", filePath);
            }
            // The file is not optional, so a missing file throws when the configuration is built;
            // array items are addressed by index keys such as Configs:0.
            var builder = new ConfigurationBuilder().AddJsonFile(filePath, false, true);

            var configuration = builder.Build();
            // Returns null for a missing key and a string for any leaf value, numbers included.
            return configuration[configPath];
        }

        public object GetConfigValueV2(string configPath, string filePath = "")
        {
            if (string.IsNullOrEmpty(filePath))
            {
                filePath = Path.Combine(Path.GetTempPath(), "BriteZa", "config.json");
                FileTool.ExtractResource("BriteZa.resources.config.json", filePath);
            }
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(filePath)))
            {
                JsonElement root = document.RootElement;
                return GetValueByPath(root, configPath);
            }
        }
        // 根据路径递归查找值的函数
        private  object GetValueByPath(JsonElement element, string path)
        {
            // An empty path yields no parts, so the element itself is converted; the recursion
            // below uses this for array items and object members.
            var parts = string.IsNullOrEmpty(path) ? Array.Empty<string>() : path.Split('.');
            foreach (var part in parts)
            {
                // Only object properties are followed, so a path cannot step into array items.
                if (element.ValueKind == JsonValueKind.Object && element.TryGetProperty(part, out JsonElement newElement))
                {
                    element = newElement;
                }
                else
                {
                    // 路径无法解析，返回默认值
                    return null;
                }
            }

            // 根据当前元素类型返回合适的数据类型
            switch (element.ValueKind)
            {
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    // 3 gives long 3, while 2.5 fails TryGetInt64 and gives double 2.5.
                    return element.TryGetInt64(out long l) ? l : element.GetDouble(); // 尝试转为 long 或 double
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(GetValueByPath(item, "")); // 默认处理数组中的每个元素
                    }
                    return list;
                case JsonValueKind.Object:
                    var obj = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        obj[property.Name] = GetValueByPath(property.Value, string.Empty); // 处理子对象
                    }
                    return obj;
                case JsonValueKind.Null:
                    return null;
                default:
                    return null;
            }
        }

    }
}
