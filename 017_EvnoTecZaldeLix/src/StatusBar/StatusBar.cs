using System;
using System.Collections.Generic;
using System.Linq;

namespace EvnoTec.ZaldeLix.StatusBar
{
    /// <summary>
    /// Holds the pane, overflow and tray collections; Dispose releases nothing because the body is
    /// empty.
    /// </summary>
    public class StatusBar : IDisposable
    {
        #region Public Properties

        /// <summary>
        /// The collection of panes in the status bar.
        /// </summary>
        public IList<Pane> Panes { get; internal set; }

        /// <summary>
        /// The list of panes that are hidden due to lack of space in the status bar.
        /// </summary>
        public IList<Pane> OverflowPanes { get; internal set; }

        /// <summary>
        /// The collection of tray items in the status bar.
        /// </summary>
        public IList<TrayItem> TrayItems { get; private set; }

        /// <summary>
        /// Only code inside this assembly can reach this, and only this class can set it.
        /// </summary>
        internal Divider DummyDivider { get; private set; }

        /// <summary>
        /// Gets or sets whether a notification should be fired when an item is removed from the Panes collection.
        /// </summary>
        public bool NotifyOnRemove { get; set; }


        #endregion

        /// <summary>
        /// Empty body, so disposing the status bar frees no resources and leaves its items alone.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
