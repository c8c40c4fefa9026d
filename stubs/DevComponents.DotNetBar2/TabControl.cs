// Stand-in for DevComponents DotNetBar's TabControl, TabItem, TabControlPanel and the tab-changed
// event: a WinForms TabControl whose pages are the panels added to it, each captioned by its item.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public class TabControl : System.Windows.Forms.TabControl
    {
        public TabControl()
        {
            SelectedIndexChanged += (sender, e) => SelectedTabChanged?.Invoke(this, new TabStripTabChangedEventArgs());
        }

        /// <summary>The tab items in the order they were added.</summary>
        public List<TabItem> Tabs { get; } = new List<TabItem>();

        public event TabStrip.SelectedTabChangedEventHandler SelectedTabChanged;
    }

    public static class TabStrip
    {
        public delegate void SelectedTabChangedEventHandler(object sender, TabStripTabChangedEventArgs e);
    }

    public class TabStripTabChangedEventArgs : EventArgs
    {
    }

    public class TabItem
    {
        string text;

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                if (AttachedControl != null) AttachedControl.Text = value;
            }
        }

        /// <summary>The panel that shows this tab's content.</summary>
        public Control AttachedControl { get; set; }
    }

    public class TabControlPanel : TabPage
    {
        TabItem tabItem;

        /// <summary>The tab item whose text captions this panel's page.</summary>
        public TabItem TabItem
        {
            get { return tabItem; }
            set
            {
                tabItem = value;
                Text = value == null ? "" : value.Text;
            }
        }
    }
}
