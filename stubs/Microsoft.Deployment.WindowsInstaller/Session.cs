// Stand-in for Windows Installer's custom-action API (WiX DTF): CustomActionAttribute, ActionResult, and a Session that holds the
// installer's properties in memory (an unset property reads as "", as in Windows Installer) and keeps its log lines.
using System;
using System.Collections.Generic;

namespace Microsoft.Deployment.WindowsInstaller
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CustomActionAttribute : Attribute
    {
        public CustomActionAttribute() { }

        public CustomActionAttribute(string name) { Name = name; }

        public string Name { get; private set; }
    }

    public enum ActionResult { Success, UserExit, Failure, NotExecuted, SkipRemainingActions }

    public class Database
    {
        /// <summary>The code page of the package's strings; 0 is the neutral one.</summary>
        public int CodePage { get; set; }
    }

    public class Session
    {
        private readonly Dictionary<string, string> m_properties = new Dictionary<string, string>();

        public Session(IDictionary<string, string> properties, int codePage = 0)
        {
            foreach (var kv in properties) m_properties[kv.Key] = kv.Value;
            Database = new Database { CodePage = codePage };
        }

        public Database Database { get; private set; }

        public List<string> LogLines { get; } = new List<string>();

        public event Action<string> Logged;

        public string this[string property]
        {
            get { string v; return m_properties.TryGetValue(property, out v) ? v : ""; }
            set { m_properties[property] = value ?? ""; }
        }

        public void Log(string msg)
        {
            LogLines.Add(msg);
            Logged?.Invoke(msg);
        }
    }
}
