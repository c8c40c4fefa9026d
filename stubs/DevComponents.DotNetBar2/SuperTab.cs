// Stand-in for DevComponents DotNetBar's SuperTabControl, SuperTabItem and SuperTabControlPanel:
// a WinForms TabControl whose pages are the panels added to it, each captioned by its tab item.
using System.Collections.Generic;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public enum eTabStripAlignment { Top, Bottom, Left, Right }

    public class SuperTabControl : System.Windows.Forms.TabControl
    {
        /// <summary>The tab items in the order they were added.</summary>
        public List<SuperTabItem> Tabs { get; } = new List<SuperTabItem>();

        public new SuperTabItem SelectedTab
        {
            get { return SelectedPanel == null ? null : SelectedPanel.TabItem; }
        }

        public SuperTabControlPanel SelectedPanel
        {
            get { return base.SelectedTab as SuperTabControlPanel; }
        }

        public eTabStripAlignment TabAlignment
        {
            get { return (eTabStripAlignment)Alignment; }
            set { Alignment = (TabAlignment)value; }
        }
    }

    public class SuperTabItem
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

        /// <summary>Whether changes apply to all items of the same name; items here stand alone.</summary>
        public bool GlobalItem { get; set; }

        /// <summary>The panel that shows this tab's content.</summary>
        public Control AttachedControl { get; set; }
    }

    public class SuperTabControlPanel : TabPage
    {
        SuperTabItem tabItem;

        /// <summary>The tab item whose text captions this panel's page.</summary>
        public SuperTabItem TabItem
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
