// Stand-in for ZwRalbezoCore's configuration protocol: a named section of items and sub-sections,
// with a plain implementation (ConfigSection) that the engine fills from its settings.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZwRalbezoCore
{
    public interface IConfigItemProtocol
    {
        string Name { get; }
        string Value { get; }
    }

    public interface IConfigSectionProtocol
    {
        string Name { get; }
        int ItemCount { get; }
        IEnumerable<IConfigItemProtocol> Items { get; }
        string this[string name] { get; }
        string GetItemValue(string name);
        bool GetItemValue(string name, bool defaultValue);
        IConfigSectionProtocol GetSectionByName(string name);
    }

    public class ConfigItem : IConfigItemProtocol
    {
        public ConfigItem(string name, string value) { Name = name; Value = value; }
        public string Name { get; }
        public string Value { get; }
    }

    public class ConfigSection : IConfigSectionProtocol
    {
        private readonly List<IConfigItemProtocol> items = new List<IConfigItemProtocol>();
        private readonly List<IConfigSectionProtocol> sections = new List<IConfigSectionProtocol>();

        public ConfigSection(string name) { Name = name; }

        public string Name { get; }
        public int ItemCount => items.Count;
        public IEnumerable<IConfigItemProtocol> Items => items;

        public ConfigSection Add(string name, string value)
        {
            items.Add(new ConfigItem(name, value));
            return this;
        }

        public ConfigSection Add(ConfigSection section)
        {
            sections.Add(section);
            return this;
        }

        /// <summary>An item's value, or a section's attribute of that name; null when absent.</summary>
        public string this[string name] => GetItemValue(name) ?? (Attributes.TryGetValue(name, out string value) ? value : null);

        public Dictionary<string, string> Attributes { get; } = new Dictionary<string, string>();

        public string GetItemValue(string name) => items.FirstOrDefault(i => i.Name == name)?.Value;

        public bool GetItemValue(string name, bool defaultValue) => bool.TryParse(GetItemValue(name), out bool value) ? value : defaultValue;

        public IConfigSectionProtocol GetSectionByName(string name) => sections.FirstOrDefault(s => s.Name == name);
    }
}
