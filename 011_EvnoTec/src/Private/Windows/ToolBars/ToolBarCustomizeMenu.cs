/*
 * Builds a ribbon list whose entries are regenerated from a toolbar customization source each time
 * it opens. Construction and each assignment of CustomizationSource recompute the list Id from the
 * source caption. Opening calls RebuildContent, which clears Items and then adds entries in this
 * order: a wrapped entry per visibility item, a line separator, the customize command, the
 * source's command items, and a toolbar command taken from the internal interface. Each menu item
 * it creates carries this list in its Tag, and the first entry becomes Current.
 */
using System;
using EvnoTec.Internal.Windows.ToolBars;
using EvnoTec.Windows;

namespace EvnoTec.Private.Windows.ToolBars
{
	internal class ToolBarCustomizeMenu : RibbonList
	{
        /// <summary>
        /// Backs CustomizationSource; assigning it directly skips UpdateId, so the Id would not
        /// follow the new caption.
        /// </summary>
        internal IToolBarCustomization CurSource { get; private set; }

		/// <summary>
        /// Gets or sets the customization source for the customize menu.
        /// </summary>
        /// <value>The customization source for the customize menu.</value>
		public IToolBarCustomization CustomizationSource
		{
		    get { return CurSource;}
			set
			{
			    // Stored before UpdateId because UpdateId reads CurSource.
			    CurSource = value;
				UpdateId();
			}
		}

        /// <summary>
        /// Gets the customize command id.
        /// </summary>
        /// <value>The customize command id.</value>
        public static string CustomizeCommandId
        {
            get 
            { 
                return "ID_CustomizeToolbar"; 
            }
        }

        public static string CustomizeToolBarCommandText
        {
            get
            {
                // Looked up in the component resources on every read; the cast yields null when
                // the entry is missing or is not a string.
                return ComponentManager.Resources["Tb_CustomizeCommand"] as string;
            }
        }

        /// <summary>
        /// Gets the toolbar command id.
        /// </summary>
        /// <value>The toolbar command id.</value>
        public static string ToolBarCommandId
        {
            get 
            { 
                return "ID_ToolBarCommand"; 
            }
        }

        public static string ToolBarToolBarCommandText
        {
            get
            {
                return "TOOLBAR";
            }
        }

		public ToolBarCustomizeMenu()
		{
			// Gives the list the plain default Id before any source is assigned.
			UpdateId();
		}

		/// <summary>
		/// Called when the customize menu is opened it performs dynamic
		/// customize menu construction.
		/// </summary>
		public void OnOpened(System.EventArgs e)
		{
			// Rebuilding on every open means changes made to the source between openings show up
			// without further wiring.
			RebuildContent();
		}

		/// <summary>
		/// Called when the customize menu is closed.
		/// </summary>
		public void OnClosed(System.EventArgs e)
		{
		}

		private void RebuildContent()
		{
			// Clear the existing items so that they can be built dynamically.
			Items.Clear();
            // With no source the list is left empty after clearing.
            if (CurSource == null) return;

			// Get the standard visibility items.
			RibbonItemCollection items = CurSource.CustomizeVisibilityItems;
            if (items != null && items.Count > 0)
            {
                foreach (RibbonItem item in items)
                {
                    ToolbarCustomizeItem customizeItem = new ToolbarCustomizeItem(item);
                    Items.Add(customizeItem);
                }
            }

            if (Items.Count > 0)
            {
                // A separator is added only when entries exist above it and a command entry may
                // follow. For example, two visibility items and no commands give no separator.
                if (CurSource.HasCustomizeCommand || CurSource.CustomizeCommands.Count > 0)
                {
                    RibbonSeparator separator = new RibbonSeparator();
                    separator.SeparatorStyle = RibbonSeparatorStyle.Line;
                    Items.Add(separator);
                }
            }

			// If the customize command is present add it to the menu.
            if (CurSource.HasCustomizeCommand)
            {
                RibbonMenuItem customizeMenuItem = new RibbonMenuItem();
                // Without a source command only the Id is set, so the Text fallback below always
                // applies in that case.
                if (CurSource.CustomizeCommand != null)
                {
                    customizeMenuItem.CopyFrom(CurSource.CustomizeCommand);
                }
                else
                {
                    customizeMenuItem.Id = CustomizeCommandId;
                }

                // Text copied from the source is kept; an empty or null Text falls back to the
                // resource text.
                if (string.IsNullOrEmpty(customizeMenuItem.Text))
                {
                    customizeMenuItem.Text = CustomizeToolBarCommandText;
                }

                customizeMenuItem.Tag = this;
                Items.Add(customizeMenuItem);
            }

			// Add the customize commands to the menu.
			RibbonItemCollection commands = CurSource.CustomizeCommands;
            if (commands.Count > 0)
            {
                foreach (RibbonItem command in commands)
                {
                    // Entries that are not RibbonCommandItem are skipped silently.
                    RibbonCommandItem commandItem = command as RibbonCommandItem;
                    if (commandItem != null)
                    {
                        RibbonMenuItem menuItem = new RibbonMenuItem();
                        menuItem.CopyFrom(commandItem);
                        menuItem.Tag = this;
                        Items.Add(menuItem);
                    }
                }
            }

            IInternalToolBarCustomization iiCustomization = CurSource as IInternalToolBarCustomization;
            // The null-conditional gives null when the source does not implement the internal
            // interface, and comparing with true treats that null as false.
            if (true == iiCustomization?.HasToolBarCommand)
            {
                RibbonMenuItem toolbarRibbonMenuItem = new RibbonMenuItem();
                if (iiCustomization.ToolBarCommand != null)
                {
                    toolbarRibbonMenuItem.CopyFrom(iiCustomization.ToolBarCommand);
                }
                else
                {
                    toolbarRibbonMenuItem.Id = ToolBarCommandId;
                }
                if (string.IsNullOrEmpty(toolbarRibbonMenuItem.Text))
                {
                    toolbarRibbonMenuItem.Text = ToolBarToolBarCommandText;
                }

                toolbarRibbonMenuItem.Tag = this;
                Items.Add(toolbarRibbonMenuItem);
            }

            // Selects the first entry, which is the first visibility item whenever there is one.
            if (Items.Count > 0)
                Current = Items[0];
		}

		private void UpdateId()
		{
			// For example, the caption "Standard" gives "ID_ToolBarCustomizeMenu_Standard".
			if (CurSource != null && !string.IsNullOrEmpty(CurSource.CustomizeCaption))
				Id = string.Format("{0}_{1}", "ID_ToolBarCustomizeMenu", CurSource.CustomizeCaption);
            else
                Id = "ID_ToolBarCustomizeMenu";
        }
	}
}
