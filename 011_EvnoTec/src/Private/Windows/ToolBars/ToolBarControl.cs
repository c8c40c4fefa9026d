/*
 * Hosts toolbar items as an ItemsControl and keeps them in step with a ToolBarSource, whose item
 * list is the target of every drag-and-drop insert and the origin of every context menu.
 * IsOverflowOpen drives an overflow popup: opening it captures the mouse on the control's subtree,
 * so the class-level mouse-down and button-click handlers can close it again. Right-button-up
 * builds a ContextMenu from the source for the item under the pointer, and its menu items execute
 * through InternalCommands.GenericCommand with this control as target. The template parts
 * PART_ToolBarControlPanel and PART_ToolBarControlOverflowPanel are looked up lazily and must
 * exist once they are used.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using EvnoTec.Private.Windows;
using EvnoTec.Windows;
using EvnoTec.Windows.ToolBars;
using System.Windows.Markup; // For ContentProperty attribute

namespace EvnoTec.Private.Windows.ToolBars
{
    /// <summary>
    /// Control Part of the ToolBarControl
    /// </summary>
    [ContentProperty("Items")] // Allows setting Items in XAML content directly
    public class ToolBarControl : ItemsControl, EvnoTec.Windows.ICommandTarget
    {
        #region Dependency Properties

        /// <summary>
        /// Dependency property for Source
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(EvnoTec.Windows.ToolBars.ToolBarSource), typeof(ToolBarControl),
                new FrameworkPropertyMetadata((ToolBarSource)null, // Explicit type for default value
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                    FrameworkPropertyMetadataOptions.AffectsParentArrange,
                    new PropertyChangedCallback(OnSourcePropertyChanged)));


        /// <summary>
        /// Dependency property key for Customize Button.
        /// </summary>
        internal static readonly DependencyPropertyKey CustomizeButtonPropertyKey =
            DependencyProperty.RegisterReadOnly("CustomizeButton", typeof(ToolBarCustomizeButton), typeof(ToolBarControl),
                new FrameworkPropertyMetadata((ToolBarCustomizeButton)null, // Explicit type for default value
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        /// <summary>
        /// Dependency property of Customize Button of Control
        /// </summary>
        public static readonly DependencyProperty CustomizeButtonProperty = CustomizeButtonPropertyKey.DependencyProperty;


        /// <summary>
        /// Dependency Property for Overflow Items.
        /// </summary>
        internal static readonly DependencyProperty OverflowItemsProperty =
            DependencyProperty.Register("OverflowItems", typeof(RibbonItemCollection), typeof(ToolBarControl),
                new FrameworkPropertyMetadata((PropertyChangedCallback)null));


        /// <summary>
        /// Dependency property key for HasOverflowItems.
        /// </summary>
        internal static readonly DependencyPropertyKey HasOverflowItemsPropertyKey =
            DependencyProperty.RegisterReadOnly("HasOverflowItems", typeof(bool), typeof(ToolBarControl),
                new FrameworkPropertyMetadata(false, // Default false
                    FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Dependency property for HasOverflowItems.
        /// </summary>
        public static readonly DependencyProperty HasOverflowItemsProperty = HasOverflowItemsPropertyKey.DependencyProperty;


        /// <summary>
        /// Dependency property for IsOverflowOpen.
        /// This property controls whether the overflow menu is open or closed.
        /// </summary>
        public static readonly DependencyProperty IsOverflowOpenProperty =
            DependencyProperty.Register("IsOverflowOpen", typeof(bool), typeof(ToolBarControl),
                new FrameworkPropertyMetadata(false, // Default false
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    new PropertyChangedCallback(OnOverflowOpenChanged)));

        /// <summary>
        /// Gets or sets a value indicating whether the overflow popup is open.
        /// </summary>
        public bool IsOverflowOpen
        {
            get { return (bool)GetValue(IsOverflowOpenProperty); }
            set { SetValue(IsOverflowOpenProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ToolBarControl"/> has overflow items.
        /// </summary>
        /// <value><c>true</c> if this instance has overflow items; otherwise, <c>false</c>.</value>
        public bool HasOverflowItems
        {
            get { return (bool)GetValue(HasOverflowItemsProperty); }
        }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>The source.</value>
        public EvnoTec.Windows.ToolBars.ToolBarSource Source
        {
            get { return (EvnoTec.Windows.ToolBars.ToolBarSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the overflow items.
        /// </summary>
        /// <value>The overflow items.</value>
        internal RibbonItemCollection OverflowItems
        {
            get { return (RibbonItemCollection)GetValue(OverflowItemsProperty); }
            private set { SetValue(OverflowItemsProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether use <see cref="ComponentManager.CurrentTheme"/> for resources.
        /// </summary>
        /// <value><c>true</c> if use <see cref="ComponentManager.CurrentTheme"/> for resources; otherwise, <c>false</c>.</value>
        public virtual bool UseComponentManagerTheme
        {
            // Subclasses can override this to return true; the base control always reports false.
            get { return false; }
        }

        internal ToolBarCustomizeButton CustomizeButton
        {
            get { return (ToolBarCustomizeButton)GetValue(CustomizeButtonProperty); }
            private set { SetValue(CustomizeButtonPropertyKey, value); }
        }
        #endregion

        #region Private Instance fields
        /// <summary>
        /// Caches for the two template parts, filled on first use by the properties below and never
        /// reset afterwards.
        /// </summary>
        private ToolBarControlOverflowPanel mToolBarControlOverflowPanel = null;
        private ToolBarControlPanel mToolBarControlPanel = null;
        #endregion

        #region Internal Properties
        internal ToolBarControlPanel ToolBarControlPanel
        {
            get
            {
                // On first access the part is looked up by name in the control's template and
                // stored; a template without a ToolBarControlPanel under that name makes this
                // getter throw NotSupportedException, as does every later call while the field
                // stays null.
                if (mToolBarControlPanel == null)
                {
                    mToolBarControlPanel = this.Template.FindName("PART_ToolBarControlPanel", this) as ToolBarControlPanel;
                    if (mToolBarControlPanel == null)
                    {
                        throw new NotSupportedException("PART_ToolBarControlPanel element is not found.");
                    }
                }
                return mToolBarControlPanel;
            }
        }

        internal ToolBarControlOverflowPanel ToolBarControlOverflowPanel
        {
            get
            {
                if (mToolBarControlOverflowPanel == null)
                {
                    // Same lazy lookup as ToolBarControlPanel; the mouse, click, focus and
                    // right-click handlers all read this property, so a template lacking this part
                    // makes those handlers throw.
                    mToolBarControlOverflowPanel = this.Template.FindName("PART_ToolBarControlOverflowPanel", this) as ToolBarControlOverflowPanel;
                    if (mToolBarControlOverflowPanel == null)
                    {
                        throw new NotSupportedException("PART_ToolBarControlOverflowPanel is not found.");
                    }
                }
                return mToolBarControlOverflowPanel;
            }
        }
        #endregion

        /// <summary>
        /// Gets the command handler for WPF notification.
        /// </summary>
        public System.Windows.Input.ICommand CommandHandlerInternal
        {
            get { return ComponentManager.CommandHandler; }
        }

        static ToolBarControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolBarControl), new FrameworkPropertyMetadata(typeof(ToolBarControl)));
            // The final true registers the handler for mouse-downs already marked handled as well;
            // OnMouseButtonDown itself then returns early for those.
            EventManager.RegisterClassHandler(typeof(ToolBarControl), Mouse.MouseDownEvent, new MouseButtonEventHandler(OnMouseButtonDown), true);
            EventManager.RegisterClassHandler(typeof(ToolBarControl), ButtonBase.ClickEvent, new RoutedEventHandler(OnButtonClick));

            // The context menu items built in GetContextMenu use InternalCommands.GenericCommand
            // with this control as their CommandTarget, which relies on this registration of the
            // type.
            EvnoTec.Windows.InternalCommands.RegisterGenericCommandTarget(typeof(ToolBarControl));
        }

        /// <summary>
        /// Method called when IsOverflowOpen changes.
        /// </summary>
        private static void OnOverflowOpenChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            ToolBarControl toolbar = element as ToolBarControl;
            if ((bool)e.NewValue)
            {
                // SubTree capture routes mouse input from anywhere on screen to this control,
                // which is how a click outside the toolbar reaches OnMouseButtonDown and closes
                // the overflow.
                Mouse.Capture(toolbar, CaptureMode.SubTree);
            }
            else
            {
                // When closing, keyboard focus is dropped only if it sits inside the overflow
                // panel, so focus elsewhere in the toolbar is left alone.
                ToolBarControlOverflowPanel toolBarControlOverflowPanel = toolbar?.ToolBarControlOverflowPanel;
                if (toolBarControlOverflowPanel != null && toolBarControlOverflowPanel.IsKeyboardFocusWithin)
                {
                    Keyboard.Focus(null);
                }

                // Capture is released only if this toolbar still holds it, leaving capture taken
                // by another element untouched.
                if (Mouse.Captured == toolbar)
                {
                    Mouse.Capture(null);
                }
            }
        }

        private static void OnMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            ToolBarControl toolbar = (ToolBarControl)sender;
            if (e.Handled || toolbar == null)
            {
                return;
            }

            // Because && binds tighter than ||, this closes on any press outside the overflow
            // panel and on any press where the right button is not down. For example, a left click
            // inside the panel closes it (right not pressed), a right click outside closes it
            // (different ancestor), and only a right click inside the panel keeps it open.
            UIElement clickedElement = e.OriginalSource as UIElement;
            // Close unless it is a right click inside the overflow panel
            if (clickedElement != null && RibbonUtil.GetAncestor(clickedElement, typeof(ToolBarControlOverflowPanel)) != toolbar.ToolBarControlOverflowPanel
                || e.RightButton != MouseButtonState.Pressed)
            {
                toolbar.CloseOverflowPanel();
            }

            // Every unhandled mouse-down reaching the toolbar, including ones received through
            // capture, is marked handled here whether or not the overflow was closed.
            e.Handled = true;
        }

        private static void OnButtonClick(object e, System.Windows.RoutedEventArgs args)
        {
            ToolBarControl toolbar = (ToolBarControl)e;
            Button button = args.OriginalSource as Button;

            // Only a Button clicked while the overflow is open counts; it closes the overflow when
            // its nearest panel ancestor is either the overflow panel or the main toolbar panel,
            // and buttons outside both are ignored.
            if (toolbar != null && toolbar.IsOverflowOpen && button != null)
            {
                // Check if the click originated from within the overflow panel
                if (RibbonUtil.GetAncestor(button, typeof(ToolBarControlOverflowPanel)) == toolbar.ToolBarControlOverflowPanel
                    || RibbonUtil.GetAncestor(button, typeof(ToolBarControlPanel)) == toolbar.ToolBarControlPanel) // Or from the main toolbar panel
                {
                    toolbar.CloseOverflowPanel();
                }
            }
        }

        private static void OnSourcePropertyChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            ToolBarControl sender1 = sender as ToolBarControl;
            // Forwards to the virtual instance method so subclasses can react to a new source.
            sender1?.OnSourceChanged(args);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolBarControl"/> class.
        /// </summary>
        public ToolBarControl()
        {
            // Uses the theme's quick access toolbar item style when the current theme supplies
            // one, and otherwise falls back to the named generic ToolBarItemStyle.
            if (ComponentManager.CurrentTheme.ToolbarItem == null || ComponentManager.CurrentTheme.ToolbarItem.QuickAccessToolBarItemStyle == null)
            {
                EvnoTec.Internal.Windows.RibbonItemStyle.Apply(this, "ToolBarItemStyle");
            }
            else
            {
                ComponentManager.CurrentTheme.ToolbarItem.QuickAccessToolBarItemStyle.Apply(this);
            }

            // Each instance gets its own overflow collection and customize button; the button is
            // set through the read-only key, which the private setter uses.
            OverflowItems = new RibbonItemCollection();
            CustomizeButton = new ToolBarCustomizeButton();
            // Drag feedback and drops are handled by OnDragEnter, OnDragOver and OnDrop below, all
            // gated by CanDrop.
            this.AllowDrop = true;
            this.DragEnter += OnDragEnter;
            this.DragOver += OnDragOver;
            this.Drop += OnDrop;
        }

        internal ContextMenu GetContextMenu(RibbonItem ribbonItem)
        {
            // Source must be non-null here; its menu target is cleared before a new menu is
            // requested.
            Source.ClearMenuTargetItem();
            // A right click on the overflow button is treated like a click on empty toolbar space,
            // so the source returns its general menu content for a null item.
            if (ribbonItem?.Id != null && ribbonItem.Id.Equals(QuickAccessToolBarSource.OverflowButtonId))
            {
                ribbonItem = null;
            }

            // The share button never gets a context menu.
            if (ribbonItem?.Id != null && ribbonItem.Id.Equals(QuickAccessToolBarSource.ShareButtonId))
            {
                return null;
            }

            EvnoTec.Windows.RibbonCommandItemCollection rccl = Source.GetContextMenuContent(ribbonItem);
            // Returning null lets OnMouseRightButtonUp assign a null ContextMenu, so no menu
            // appears when the source offers no commands.
            if (rccl == null || rccl.Count == 0)
            {
                return null;
            }

            ContextMenu contextMenu = new ContextMenu();
            foreach (EvnoTec.Windows.RibbonCommandItem rci in rccl)
            {
                // Each command item becomes a MenuItem that carries the RibbonCommandItem itself
                // as CommandParameter and targets this control, so execution goes through the
                // generic command path rather than per-item handlers.
                MenuItem menuItem = new MenuItem()
                {
                    Header = rci.Text,
                    Command = InternalCommands.GenericCommand,
                    CommandParameter = rci,
                    CommandTarget = this
                };

                // The generic style is looked up for each item and applied only when found,
                // leaving the default MenuItem style otherwise.
                Style menuItemStyle = (Style)RibbonUtil.GetGenericResourceStrict("MenuItemStyle");
                if (menuItemStyle != null)
                {
                    menuItem.Style = menuItemStyle;
                }
                contextMenu.Items.Add(menuItem);
            }
            Style contextMenuStyle = (Style)RibbonUtil.GetGenericResourceStrict("ContextMenu_S");
            if (contextMenuStyle != null)
            {
                contextMenu.Style = contextMenuStyle;
            }
            return contextMenu;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Display text formatting and layout rounding are set every time a template is
            // applied, overriding any inherited values on this control.
            TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);
            this.UseLayoutRounding = true;
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new RibbonControlAutomationPeer(this);
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);

            RibbonItem ribbonItem = null;
            FrameworkElement originalSource = e.OriginalSource as FrameworkElement;

            // Right clicks inside the overflow panel return here without assigning a ContextMenu.
            if (this.ToolBarControlOverflowPanel == RibbonUtil.GetAncestor(originalSource, typeof(ToolBarControlOverflowPanel)))
            {
                return; // Don't show context menu if right-clicked in the overflow panel itself.
            }

            if (originalSource != null)
            {
                // The item comes from the clicked element's DataContext, so only elements bound to
                // a RibbonItem produce an item-specific menu; anything else passes null and gets
                // the general menu.
                ribbonItem = originalSource.DataContext as RibbonItem;
            }

            this.ContextMenu = GetContextMenu(ribbonItem);

            if (!this.IsKeyboardFocusWithin)
            {
                Keyboard.Focus(this);
            }
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            // CanDrop is repeated on drop, so data without the ribbon item format is ignored even
            // if the drag-over check was bypassed.
            if (!CanDrop(e)) return;

            IDataObject obj = e.Data;
            if (obj == null) return;

            RibbonItemCollection ribbonItems = null;
            try
            {
                // autoConvert false requests the exact ribbon item format only; a COMException
                // from a data object coming from WinForms falls back to the reflection reader
                // below.
                ribbonItems = obj.GetData(ComponentManager.RibbonItemDragFormat, false) as RibbonItemCollection;
            }
            catch (COMException)
            {
                // This can happen if dragging from a WinForms application context
                ribbonItems = GetItemsFromWinFormDataObject(obj);
            }

            if (ribbonItems == null || ribbonItems.Count == 0) return;

            // Placement rule: dropping on an item that Source contains inserts before it; dropping
            // on the overflow button or on the customize button appends; any other drop position
            // inserts nothing.
            RibbonItem targetItem = GetHitTestRibbonItem(e);
            // Find by Id confirms the hit item belongs to Source before IndexOf is used; for
            // example, with Source items [A, B, C], dropping [X, Y] on B gives index 1 and the
            // result [A, X, Y, B, C].
            if (targetItem != null && Source.Items.Find(targetItem.Id) != null)
            {
                int index = Source.Items.IndexOf(targetItem);
                InsertItemsToSource(index, ribbonItems);
            }
            else if (this.Template.FindName("PART_ToolBarOverflowButton", this) is ToolBarOverflowButton overFlowButton
                     && overFlowButton.InputHitTest(e.GetPosition(overFlowButton)) != null)
            {
                InsertItemsToSource(ribbonItems);
            }
            else
            {
                if (e.OriginalSource is FrameworkElement originalSource)
                {
                    if (originalSource.DataContext is ToolBarCustomizeButton) // If dropped on the customize button, add to the end.
                    {
                        InsertItemsToSource(ribbonItems);
                    }
                }
            }
        }

        // Helper to extract RibbonItemCollection from a WinForms-marshaled DataObject
        private EvnoTec.Windows.RibbonItemCollection GetItemsFromWinFormDataObject(System.Windows.IDataObject dObject)
        {
            EvnoTec.Windows.RibbonItemCollection items = null;
            // Reads a private _innerData field at two nested levels to reach a WinForms
            // DataObject; a level where the field is absent, or a null second level, yields null.
            FieldInfo fi = dObject.GetType().GetField("_innerData", BindingFlags.NonPublic | BindingFlags.Instance);
            if (fi == null) return items;

            object innerData1 = fi.GetValue(dObject);

            fi = innerData1.GetType().GetField("_innerData", BindingFlags.NonPublic | BindingFlags.Instance);
            if (fi == null) return items;

            object innerData2 = fi.GetValue(innerData1);
            if (innerData2 == null) return items;

            if (innerData2 is System.Windows.Forms.DataObject winFormsDataObject)
            {
                return winFormsDataObject.GetData(ComponentManager.RibbonItemDragFormat, false) as EvnoTec.Windows.RibbonItemCollection;
            }
            return items;
        }


        private void OnDragOver(object sender, DragEventArgs e)
        {
            CanDrop(e); // Sets e.Effects
        }

        private void OnDragEnter(object sender, DragEventArgs e)
        {
            CanDrop(e); // Sets e.Effects
        }

        private bool CanDrop(DragEventArgs e)
        {
            // Effects start as None so every early return refuses the drop; only the presence of
            // the format is checked, not the payload.
            e.Effects = DragDropEffects.None; // Default to no drop
            IDataObject dataObject = e.Data;
            if (dataObject == null)
            {
                return false;
            }

            if (!dataObject.GetDataPresent(ComponentManager.RibbonItemDragFormat, false))
            {
                return false;
            }

            // Both copy and move are offered; the handlers here only insert into Source and never
            // remove items from the drag origin.
            e.Effects = DragDropEffects.Copy | DragDropEffects.Move; // Allow copy or move
            return true;
        }

        private void InsertItemsToSource(RibbonItemCollection items)
        {
            foreach (EvnoTec.Windows.RibbonItem item in items)
            {
                // Appends in collection order to the end of Source.Items.
                Source.Items.Add(item);
            }
        }

        private void InsertItemsToSource(int index, RibbonItemCollection items)
        {
            foreach (EvnoTec.Windows.RibbonItem item in items)
            {
                // Incrementing the index after each insert keeps the dropped items in their
                // original order instead of reversing them.
                Source.Items.Insert(index, item);
                index++; // Increment index for subsequent items if inserting multiple
            }
        }

        private RibbonItem GetHitTestRibbonItem(DragEventArgs e)
        {
            // Hit-tests at the drag position, climbs from the hit element to its item container,
            // and maps that container back to its data item; each step yields null when nothing
            // matches or the item is not a RibbonItem.
            var position = e.GetPosition(this);
            var hitTestResult = this.InputHitTest(position);
            if (hitTestResult == null)
            {
                return null;
            }

            DependencyObject itemContainer = ContainerFromElement(hitTestResult as DependencyObject);
            if (itemContainer == null)
            {
                return null;
            }

            RibbonItem hitItem = ItemContainerGenerator.ItemFromContainer(itemContainer) as RibbonItem;
            return hitItem;
        }

        protected virtual void OnSourceChanged(DependencyPropertyChangedEventArgs args)
        {
            // Setting the same source again does nothing.
            if (args.NewValue == args.OldValue)
            {
                return;
            }

            if (args.OldValue != null)
            {
                // The customize button is detached from the old source before the new one is
                // attached, so it never keeps a stale reference.
                if (args.OldValue is EvnoTec.Windows.ToolBars.ToolBarSource oldSource)
                {
                    CustomizeButton.CustomizationSource = null;
                    CustomizeButton.Tag = null;
                }
            }

            if (args.NewValue != null)
            {
                if (args.NewValue is EvnoTec.Windows.ToolBars.ToolBarSource newSource)
                {
                    // The button receives the source as CustomizationSource and its item list as
                    // Tag.
                    CustomizeButton.CustomizationSource = newSource;
                    CustomizeButton.Tag = newSource.Items;
                }
            }
        }

        private void CloseOverflowPanel()
        {
            if (!IsOverflowOpen)
            {
                return;
            }
            // Clearing the local value first lets a binding-free style or the default false take
            // effect; if the value that remains is still true, false is then set locally so the
            // overflow always ends up closed.
            this.ClearValue(IsOverflowOpenProperty);
            if (IsOverflowOpen)
            {
                IsOverflowOpen = false;
            }
        }

        #region ICommandTarget
        void EvnoTec.Windows.ICommandTarget.OnPreviewExecute(object param)
        {
            // Preview execution is passed on to ComponentManager unchanged.
            EvnoTec.Windows.ComponentManager.OnPreviewExecute(param);
        }
        #endregion
    }
}
