// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.DatabaseServices): what the host's WPF pieces (part 017)
// read of a drawing: partial loading, the save event, and the URL a drawing came from.
using System;

namespace EvnoTec.ZaldeLix.DatabaseServices
{
    public partial class Database
    {
        /// <summary>Whether only part of the drawing was loaded (never, in the stand-in: drawings are read whole).</summary>
        public bool IsPartiallyOpened
        {
            get { return false; }
        }

        /// <summary>Raised after the drawing was saved by a host command.</summary>
        public event EventHandler<DatabaseIOEventArgs> SaveComplete;

        internal void RaiseSaveComplete(string fileName)
        {
            SaveComplete?.Invoke(this, new DatabaseIOEventArgs(fileName));
        }
    }

    public partial class DatabaseIOEventArgs : EventArgs
    {
        public DatabaseIOEventArgs(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }
    }

    public partial class HostApplicationServices
    {
        /// <summary>The web address a drawing was opened from; null for a local file.</summary>
        public virtual Uri GetUrl(string fileName)
        {
            Uri uri;
            if (Uri.TryCreate(fileName, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                return uri;
            return null;
        }
    }
}
