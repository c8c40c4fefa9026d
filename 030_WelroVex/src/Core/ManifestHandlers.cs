using System;
using System.Collections.Generic;
using System.Linq;
using ZwXML;
using ZwXMLWin;

namespace WelroVex
{
    public delegate void ManifastItemHandler(ZaldeLixMigrateContext ctx, Element elm, XMLPath xPath);

    /// <summary>Progress of a run: the last message, handed on to whoever listens.</summary>
    public class ProgressService
    {
        public event Action<string> Notified;

        public string Message { get; private set; }

        public void Notify(string msg)
        {
            Message = msg;
            Notified?.Invoke(msg);
        }
    }

    /// <summary>A window of the migrator, shown for one purpose (operation).</summary>
    public interface IMigratorGUI
    {
        AppOperation Purpose { get; }
    }

    /// <summary>Compares manifest paths below their root (the profile's name, which differs between profiles), ignoring case.</summary>
    public class ProfileXMLPathComparer : IEqualityComparer<XMLPath>
    {
        private static string Key(XMLPath p) { return p.RemoveFirst().ToString().ToUpperInvariant(); }

        public bool Equals(XMLPath x, XMLPath y) { return x != null && y != null && Key(x) == Key(y); }

        public int GetHashCode(XMLPath p) { return Key(p).GetHashCode(); }
    }

    /// <summary>
    /// Handlers for the elements of a manifest, by path. For each element the reader calls its begin handler
    /// (else the default one), then its line handler (else the default one, which writes it).
    /// </summary>
    public abstract class ZALDELIXMigrateManifestHandlerBase
    {
        private readonly Dictionary<XMLPath, ManifastItemHandler> m_begin;
        private readonly Dictionary<XMLPath, ManifastItemHandler> m_line;
        private readonly ManifastItemHandler m_defaultBegin;
        private readonly ManifastItemHandler m_defaultLine;

        protected ZALDELIXMigrateManifestHandlerBase(IEqualityComparer<XMLPath> comparer, ProgressService progressSvc,
            ManifastItemHandler beginHandler, ManifastItemHandler lineHandler)
        {
            m_begin = new Dictionary<XMLPath, ManifastItemHandler>(comparer);
            m_line = new Dictionary<XMLPath, ManifastItemHandler>(comparer);
            ProgressSvc = progressSvc;
            m_defaultBegin = beginHandler;
            m_defaultLine = lineHandler;
        }

        public ProgressService ProgressSvc { get; private set; }

        public abstract void InitializeHandlers();
        public abstract ZaldeLixVer CurrentVersion { get; }
        public abstract ZaldeLixVer FromVersion { get; }

        /// <summary>A path that the migration XML doesn't list (null) gets no handler.</summary>
        public void AddElmBeginHandler(XMLPath path, ManifastItemHandler handler) { if (path != null) m_begin[path] = handler; }

        public void AddElmLineHandler(XMLPath path, ManifastItemHandler handler) { if (path != null) m_line[path] = handler; }

        internal void HandleElement(ZaldeLixMigrateContext ctx, Element elm, XMLPath path)
        {
            ManifastItemHandler h;
            (m_begin.TryGetValue(path, out h) ? h : m_defaultBegin)?.Invoke(ctx, elm, path);
            (m_line.TryGetValue(path, out h) ? h : m_defaultLine)?.Invoke(ctx, elm, path);
        }
    }

    public abstract class ZALDELIXMigrateFuncManifestHandlerBase : ZALDELIXMigrateManifestHandlerBase
    {
        protected ZALDELIXMigrateFuncManifestHandlerBase(ZaldeLixVer handleVer, ZaldeLixMigrateContext ctx, ProgressService progressSvc,
            ManifastItemHandler beginHandler, ManifastItemHandler lineHandler)
            : base(new ProfileXMLPathComparer(), progressSvc, beginHandler, lineHandler)
        {
            HandleVersion = handleVer;
            MigrateContext = ctx;
        }

        public ZaldeLixVer HandleVersion { get; private set; }
        public ZaldeLixMigrateContext MigrateContext { get; private set; }
    }

    /// <summary>Walks a manifest document through a handler: keys, then their values and sub-keys.</summary>
    public class MigrateManifastReader : ISerializer
    {
        private readonly ZaldeLixMigrateContext m_ctx;
        private readonly ZALDELIXMigrateManifestHandlerBase m_handler;

        public MigrateManifastReader(ZaldeLixMigrateContext ctx, ZALDELIXMigrateManifestHandlerBase handler)
        {
            m_ctx = ctx;
            m_handler = handler;
        }

        public void Serialize(Document doc)
        {
            if (doc.Root == null) return;
            m_handler.InitializeHandlers();
            Walk(doc.Root);
        }

        private void Walk(Element elm)
        {
            m_handler.HandleElement(m_ctx, elm, elm.Path);
            if (elm.Class == SystemRegisterDeserializer.s_strKey)
                foreach (Element sub in elm.SubElements.Values.ToList())
                    Walk(sub);
        }
    }

    public class ManifestHandler
    {
        /// <summary>Called when a package has been distributed, with whether it went through.</summary>
        public delegate void FinishDistributingDelegate(bool success);
    }

    public class MissingApplicationInstallPathException : ZwBase.ZwException
    {
        public MissingApplicationInstallPathException(string application)
            : base("WelroVex", "InstallPath", string.Format("{0} is not installed", application), ZwBase.FaultLevel.fatal) { }
    }
}
