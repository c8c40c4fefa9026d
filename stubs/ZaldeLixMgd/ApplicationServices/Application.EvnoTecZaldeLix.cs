// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.ApplicationServices): the application's UI side that the
// host's WPF pieces (part 017) use: document windows, the main window, bindable system variables, command and close
// events of documents, help, the registry root.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using EvnoTec.ZaldeLix.Windows;

namespace EvnoTec.ZaldeLix.ApplicationServices.Core
{
    public static partial class Application
    {
        /// <summary>The host's main window.</summary>
        public static HostWindow MainWindow { get; } = new HostWindow();

        /// <summary>Raised when a system variable is changed through the host (its UI bindings).</summary>
        public static event EventHandler<SystemVariableChangedEventArgs> SystemVariableChanged;

        internal static void RaiseSystemVariableChanged(string name)
        {
            SystemVariableChanged?.Invoke(null, new SystemVariableChangedEventArgs(name, true));
        }
    }
}

namespace EvnoTec.ZaldeLix.ApplicationServices
{
    public static partial class Application
    {
        public static UIBindings UIBindings { get; } = new UIBindings();

        /// <summary>The windows of the open drawings.</summary>
        public static MultiDocWindowCollection DocumentWindowCollection { get; } = new MultiDocWindowCollection();

        /// <summary>The main window when it is not hosting an in-place session (always, in the stand-in).</summary>
        public static HostWindow NonInPlaceMainWindow
        {
            get { return Core.Application.MainWindow; }
        }

        /// <summary>Opens the host's help on a topic; the stand-in reports the topic on standard output.</summary>
        public static void InvokeHelp(object owner, string topic)
        {
            Console.WriteLine("; help: " + topic);
        }
    }

    /// <summary>Bindable views of host state.</summary>
    public partial class UIBindings
    {
        public SystemVariables SystemVariables { get; } = new SystemVariables();
    }

    /// <summary>System variables as bindable objects, one per name.</summary>
    public partial class SystemVariables
    {
        private readonly Dictionary<string, SystemVariable> m_items = new Dictionary<string, SystemVariable>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The host always has DBMOD (0: the drawing is unmodified), which the drawing tabs bind to.</summary>
        public SystemVariables()
        {
            if (Core.Application.TryGetSystemVariable("DBMOD") == null)
                Core.Application.SetSystemVariable("DBMOD", (short)0);
        }

        /// <summary>The variable of that name; null when the host has none.</summary>
        public SystemVariable this[string name]
        {
            get
            {
                SystemVariable variable;
                if (!m_items.TryGetValue(name, out variable))
                {
                    if (Core.Application.TryGetSystemVariable(name) == null)
                        return null;
                    variable = new SystemVariable(name);
                    m_items[name] = variable;
                }
                return variable;
            }
        }
    }

    /// <summary>One system variable; it tells listeners whenever the host's variable is set, also through Value.</summary>
    public partial class SystemVariable : INotifyPropertyChanged
    {
        internal SystemVariable(string name)
        {
            Name = name;
            Core.Application.SystemVariableChanged += (sender, e) =>
            {
                if (string.Equals(e.Name, Name, StringComparison.OrdinalIgnoreCase))
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
            };
        }

        public string Name { get; }

        public object Value
        {
            get { return Core.Application.TryGetSystemVariable(Name); }
            set
            {
                Core.Application.SetSystemVariable(Name, value);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    public partial class SystemVariableChangedEventArgs : EventArgs
    {
        public SystemVariableChangedEventArgs(string name, bool changed)
        {
            Name = name;
            Changed = changed;
        }

        public string Name { get; }

        public bool Changed { get; }
    }

    public partial class CommandEventArgs : EventArgs
    {
        public CommandEventArgs(string globalCommandName)
        {
            GlobalCommandName = globalCommandName;
        }

        public string GlobalCommandName { get; }
    }

    public partial class DocumentBeginCloseEventArgs : EventArgs
    {
    }

    public partial class Document
    {
        public event EventHandler<CommandEventArgs> CommandEnded;

        public event EventHandler<DocumentBeginCloseEventArgs> BeginDocumentClose;

        internal void RaiseCommandEnded(string globalCommandName)
        {
            CommandEnded?.Invoke(this, new CommandEventArgs(globalCommandName));
        }

        internal void RaiseBeginDocumentClose()
        {
            BeginDocumentClose?.Invoke(this, new DocumentBeginCloseEventArgs());
        }
    }

    public partial class DocumentCollection
    {
        public Document CurrentDocument
        {
            get { return MdiActiveDocument; }
        }

        /// <summary>Whether the user may switch documents (always, in the stand-in).</summary>
        public bool DocumentActivationEnabled { get; set; } = true;

        /// <summary>Closes a document: it leaves the collection after its BeginDocumentClose.</summary>
        internal void Close(Document document)
        {
            document.RaiseBeginDocumentClose();
            m_documents.Remove(document);
            if (MdiActiveDocument == document)
                MdiActiveDocument = m_documents.Count > 0 ? m_documents[m_documents.Count - 1] : null;
        }
    }

    public static partial class Utilities
    {
        /// <summary>The host's registry root under HKEY_CURRENT_USER.</summary>
        public static string getRegistryRootKey()
        {
            return "Software\\EvnoTec\\ZaldeLix";
        }
    }

    /// <summary>A searcher the command line asks for matches.</summary>
    public partial interface ICmdLineSearcher
    {
    }
}
