/*
 * Hosts the ribbon's tab buttons, tracks which tabs have spilled into an overflow popup, and lets
 * the user reorder tabs or move panels between tabs by drag and drop. Opening the overflow
 * captures the mouse for the subtree, so any later unhandled mouse-down or a click on a tab button
 * inside either template panel closes it again. A tab drag begins in the preview mouse handlers,
 * runs a blocking DragDrop.DoDragDrop with a floating drag window, and reorders the shared tab
 * collection live while the pointer is over the list. If the drag ends without a drop, the tab
 * goes back to its starting index. Drag state is mirrored into the static
 * DragDropManager.PanelDragDropState, which CanDrop reads to decide whether a drop is accepted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using EvnoTec.Windows;

using System.Windows.Controls;
using EvnoTec.Internal.Windows;

namespace EvnoTec.Private.Windows
{
    /// <summary>
    /// Items are RibbonTab objects, and tab reordering always acts on the collection that Tabs
    /// resolves, not on Items.
    /// </summary>
    public class RibbonTabList : ItemsControl
    {
        /// <summary>
        /// Read-only attached flag set on item containers through SetIsOverflowItem; the parent
        /// measure and arrange flags make the hosting panel lay out again whenever a tab moves into
        /// or out of overflow.
        /// </summary>
        internal static readonly DependencyPropertyKey IsOverflowItemPropertyKey = DependencyProperty.RegisterAttachedReadOnly("IsOverflowItem", typeof(bool), typeof(RibbonTabList), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange));
        public static readonly DependencyProperty IsOverflowItemProperty = IsOverflowItemPropertyKey.DependencyProperty;
        /// <summary>
        /// Only the key is registered here; nothing in this class writes it, so the public getter
        /// reports false unless the key is used elsewhere.
        /// </summary>
        internal static readonly DependencyPropertyKey HasOverflowItemsPropertyKey = DependencyProperty.RegisterAttachedReadOnly("HasOverflowItems", typeof(bool), typeof(RibbonTabList), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty HasOverflowItemsProperty = HasOverflowItemsPropertyKey.DependencyProperty;
        /// <summary>
        /// Binds two-way by default so a toggle in the template can open the popup and see it
        /// close; every change runs OnOverflowOpenChanged to take or release mouse capture.
        /// </summary>
        public static readonly DependencyProperty IsOverflowOpenProperty = DependencyProperty.Register("IsOverflowOpen", typeof(bool), typeof(RibbonTabList), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnOverflowOpenChanged)));

        #region Public Properties

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsOverflowOpen
        {
            get { return (bool)GetValue(IsOverflowOpenProperty); }
            set { SetValue(IsOverflowOpenProperty, value); }
        }

        /// <summary>
        /// Gets whether the control has an overflow area.
        /// </summary>
        public bool HasOverflowItems
        {
            get { return (bool)GetValue(HasOverflowItemsProperty); }
        }

        /// <summary>
        /// Gets/sets RibbonControl
        /// </summary>
        public RibbonControl RibbonControl
        {
            get;
            set;
        }
        
        #endregion

        /// <summary>
        /// Resolves the real tab collection: ItemsSource directly or the source collection of its
        /// ICollectionView, then the owning RibbonControl's Tabs when the first tab knows its
        /// control. With no tabs this returns a new empty collection, so IndexOf gives -1 and edits
        /// to it are not kept.
        /// </summary>
        internal RibbonTabCollection Tabs
        {
            get
            {
                ICollectionView icv = ItemsSource as ICollectionView;
                RibbonTabCollection tabs = (icv == null) ? ItemsSource as RibbonTabCollection : icv.SourceCollection as RibbonTabCollection;
                if (tabs != null && tabs.Count > 0)
                {
                    RibbonControl rc = tabs[0].RibbonControl;
                    if (rc!=null)
                    {
                        return rc.Tabs;
                    }
                    return tabs;
                }
                return new RibbonTabCollection();
            }
        }

        /// <summary>
        /// Setting this also writes the static PanelDragDropState.IsDragging, which CanDrop checks,
        /// so a tab drop is only accepted while some list is dragging; clearing it also clears
        /// IsDraggingInside.
        /// </summary>
        private bool IsDragging
        {
            get
            {
                return mbDragging;
            }
            set
            {
                mbDragging = value;
                if (!mbDragging)
                {
                    IsDraggingInside = false;
                }
                DragDropManager.PanelDragDropState.IsDragging = value;
            }
        }

        #region RibbonTabListPanel
        /// <summary>
        /// Looked up lazily from the template part "OverflowTabListPanel" and cached; while the
        /// part cannot be found, the result stays null and the lookup is retried on the next
        /// access.
        /// </summary>
        internal RibbonTabListPanel RibbonTabListPanel
        {
            get
            {
                if (this.TabListPanel == null)
                {
                    this.TabListPanel = this.FindRibbonTabListPanel();
                }
                return this.TabListPanel;
            }
        }

        /// <summary>
        /// Cached the same way from the template part "TabListOverflowPanelInPopup"; it stays null
        /// until the template has been applied.
        /// </summary>
        internal RibbonTabListOverflowPanel RibbonTabListOverflowPanel
        {
            get
            {
                if (this.TabListOverflowPanel == null)
                {
                    this.TabListOverflowPanel = this.FindRibbonTabListOverflowPanel();
                }
                return this.TabListOverflowPanel;
            }
        }
        #endregion
        static RibbonTabList()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonTabList), new FrameworkPropertyMetadata(typeof(RibbonTabList)));

            // Registered with handledEventsToo set to true, but the handler itself acts only on
            // unhandled presses. Because of the subtree capture taken when the overflow opens, a
            // click outside the list also reaches it.
            EventManager.RegisterClassHandler(typeof(RibbonTabList), Mouse.MouseDownEvent, new MouseButtonEventHandler(OnMouseButtonDown), true);
            // Registered for every button click that bubbles up through the list, including clicks
            // on tab buttons and on buttons inside the overflow popup.
            EventManager.RegisterClassHandler(typeof(RibbonTabList), ButtonBase.ClickEvent,new RoutedEventHandler(OnButtonClick));
        }

        private static void OnMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            RibbonTabList ribbonTabList = (RibbonTabList)sender;

            // TAO-496
            // Ensure that we always up in a know state
            // regardless of what happened.
            if (!e.Handled)
            {
                // Marking the press handled stops outer elements from reacting to the click that
                // closed the overflow.
                ribbonTabList.CloseOverflowPanel();
                e.Handled = true;
            }
        }

        private static void OnButtonClick(object e, RoutedEventArgs args)
        {
            RibbonTabList ribbonTabList = (RibbonTabList)e;
            ButtonBase button = args.OriginalSource as ButtonBase;

            if (ribbonTabList.IsOverflowOpen && button != null)
            {
                // Finds the overflow panel and main tab panel that contain the clicked button; the
                // popup closes only when one of them is this list's own panel, so buttons from
                // nested or unrelated controls leave it open.
                Visual c = RibbonUtil.GetAncestor(button, typeof(RibbonTabListOverflowPanel));
                Visual d = RibbonUtil.GetAncestor(button, typeof(RibbonTabListPanel));

                if (c == ribbonTabList.RibbonTabListOverflowPanel || d == ribbonTabList.RibbonTabListPanel)
                {
                    ribbonTabList.CloseOverflowPanel();
                }
            }

            // A tab button click in HidePanelBar auto-hide mode pops the panel bar open, but only
            // in horizontal orientation or when vertical auto-hide is enabled.
            if (button is RibbonTabButton)
            {
                RibbonControl ribbonControl = ribbonTabList.RibbonControl;
                if (ribbonControl != null)
                {
                    if (ribbonControl.IsAutoHideEnabledInVerticalOrientation || ribbonControl.RibbonOrientation == Orientation.Horizontal)
                    {
                        if (ribbonControl.AutoHideMode == RibbonAutoHideMode.HidePanelBar)
                        {
                            if (!ribbonControl.IsPopupPanelBarOpenInHidePanelBarMode)
                            {
                                ribbonControl.IsPopupPanelBarOpenInHidePanelBarMode = true;
                            }
                        }
                    }
                }
            }
        }

        private void CloseOverflowPanel()
        {
            if (this.IsOverflowOpen)
            {

                // Clearing first removes a local value or a binding; if a style or trigger still
                // leaves the property true, the explicit false below overrides it.
                this.ClearValue(IsOverflowOpenProperty);

                if (this.IsOverflowOpen)
                {
                    this.IsOverflowOpen = false;
                }
            }
        }

        public static bool GetIsOverflowItem(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (bool)element.GetValue(IsOverflowItemProperty);
        }

        private static void OnOverflowOpenChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            RibbonTabList ribbonTabList = (RibbonTabList)element;

            if ((bool)e.NewValue)
            {
                // Subtree capture keeps mouse input flowing to this list and its popup contents,
                // which is how a press anywhere else reaches OnMouseButtonDown and closes the
                // overflow.
                Mouse.Capture(ribbonTabList, CaptureMode.SubTree);
            }
            else
            {
                RibbonTabListOverflowPanel panel = ribbonTabList.RibbonTabListOverflowPanel;

                // Focus held inside the closing popup is cleared so it does not stay on an element
                // that is no longer shown.
                if (panel != null && panel.IsKeyboardFocusWithin)
                {
                    Keyboard.Focus(null);
                }

                // Capture is released only when this list still owns it, so capture taken since by
                // another element is not disturbed.
                if (Mouse.Captured == ribbonTabList)
                {
                    Mouse.Capture(null);
                }
            }
        }

        /// <summary>
        /// Home and End navigation applies only when the key event comes from one of this list's
        /// item containers whose visual parent is a StackPanel, which includes the overflow panel.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            IInputElement inputEventSourceFromUIElement = e.Source as IInputElement;

            UIElement sourceElement = inputEventSourceFromUIElement as UIElement;
            if (sourceElement != null && ItemsControlFromItemContainer(sourceElement) == this)
            {
                StackPanel stackPanel;
                if ((stackPanel = (VisualTreeHelper.GetParent(sourceElement) as StackPanel)) != null)
                {
                    UIElement itemToFocus = null;

                    switch (e.Key)
                    {
                        case Key.End:
                            // Picks the last visual child of that StackPanel; the event is marked
                            // handled only if focus actually moves there.
                            itemToFocus = VisualTreeHelper.GetChild(stackPanel, VisualTreeHelper.GetChildrenCount(stackPanel) - 1) as UIElement;
                            break;

                        case Key.Home:
                            itemToFocus = VisualTreeHelper.GetChild(stackPanel, 0) as UIElement;
                            break;

                        // Escape from inside the overflow popup sends focus back with a Last
                        // traversal before the popup closes; otherwise keyboard focus is cleared.
                        // Escape never marks the event handled, so the base handler still runs.
                        case Key.Escape:
                            RibbonTabListOverflowPanel overflowPanel = this.RibbonTabListOverflowPanel;
                            if (overflowPanel != null && overflowPanel.IsKeyboardFocusWithin)
                            {
                                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Last));
                            }
                            else
                            {
                                Keyboard.Focus(null);
                            }

                            this.CloseOverflowPanel();
                            break;
                    }

                    if (itemToFocus != null)
                    {
                        if (itemToFocus.Focus())
                        {
                            e.Handled = true;
                        }
                    }
                }
            }

            if (!e.Handled)
            {
                base.OnKeyDown(e);
            }
        }

        /// <summary>
        /// The only writer of the read-only attached flag; it needs the internal key, and unlike
        /// the getter it has no null check.
        /// </summary>
        internal static void SetIsOverflowItem(DependencyObject element, object value)
        {
            element.SetValue(IsOverflowItemPropertyKey, value);
        }

        #region DnD Logic

        /// <summary>
        /// The press position relative to this list. The value (0,0) means "no press recorded", so
        /// the move handler ignores presses at X and Y both zero or below.
        /// </summary>
        internal Point LButtonDownPoint { get; set; } = new Point(0, 0);

        /// <summary>
        /// Index of the dragged tab in Tabs when the drag started, or -1 when no drag is running;
        /// DoDragDrop uses it to put the tab back if the drag ends without a drop.
        /// </summary>
        internal int DraggedTabIndex { get; set; } = -1;

        public RibbonTabList()
        {
            this.AllowDrop = true;
            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(OnRibbonTabListPreviewMouseLeftButtonDown);
            this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(OnRibbonTabListPreviewMouseLeftButtonUp);
            this.PreviewMouseMove += new MouseEventHandler(OnRibbonTabListPreviewMouseMove);
        }

        private void OnRibbonTabListPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A drag window left over from an earlier drag is closed before a new press is
            // recorded.
            if (DragDropWindow != null)
            {
                DestroyDragDropWindow();
            }

            LButtonDownPoint = e.GetPosition(this);
        }

        private void OnRibbonTabListPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clearing the press point on release stops a later move with the button pressed from
            // starting a drag.
            ResetLButtonDownPoint();
        }

        private void OnRibbonTabListPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // A drag starts only while the left button is down, no drag is already running and a
            // press was recorded. When LockTabs is set, the Control key must also be held.
            if (e.LeftButton != MouseButtonState.Pressed || IsDragging || (LButtonDownPoint.X <= 0 && LButtonDownPoint.Y <= 0) || (RibbonControl != null && !RibbonUtil.IsControlKeyPressed && (RibbonControl.LockMode & RibbonLockModes.LockTabs) == RibbonLockModes.LockTabs))
            {
                return;
            }

            Point pt2 = e.GetPosition(this);
            // Both offsets must be within the system drag distances for the move to be ignored;
            // for example, with thresholds of 4, moving 3 across and 6 down starts a drag.
            if (Math.Abs(pt2.X - LButtonDownPoint.X) <= SystemParameters.MinimumHorizontalDragDistance && Math.Abs(pt2.Y - LButtonDownPoint.Y) <= SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            // Hit-tests the original press point rather than the current one, so the tab under the
            // press is dragged even after the pointer has left it.
            object hitResults = this.InputHitTest(LButtonDownPoint);
            if (hitResults == null)
            {
                return;
            }

            DependencyObject itemContainer = this.ContainerFromElement(hitResults as DependencyObject);
            if (itemContainer == null)
            {
                return;
            }

            // TAO-505
            object obj = this.ItemContainerGenerator.ItemFromContainer(itemContainer);

            RibbonTab tab = obj as RibbonTab;
            FrameworkElement containerElem = itemContainer as FrameworkElement;
            if (tab == null || containerElem == null)
            {
                return;
            }

            // The container's first visual child, when it is a FrameworkElement, is used as the
            // drag image and as the reference for the start point.
            if (VisualTreeHelper.GetChildrenCount(containerElem) > 0)
            {
                FrameworkElement firstChild = VisualTreeHelper.GetChild(containerElem, 0) as FrameworkElement;
                if (firstChild != null)
                {
                    containerElem = firstChild;
                }
            }

            try
            {
                // Converts the press point into the dragged element's coordinates by way of screen
                // coordinates; UpdateDragDropWindowLocation uses this offset to keep the grab
                // point under the cursor.
                Point startPoint = this.PointToScreen(LButtonDownPoint);
                startPoint = containerElem.PointFromScreen(startPoint);

                if (tab.RibbonControl.RibbonOrientation == Orientation.Vertical)
                {
                    // In vertical orientation X and Y are swapped, matching the drag window that
                    // CreateDragDropWindow builds with the vertical flag.
                    var tempX = startPoint.X; startPoint.X = startPoint.Y; startPoint.Y = tempX;
                }

                // This call blocks until the drag ends; the press point is then cleared so the
                // same press cannot start a second drag.
                this.DoDragDrop(tab, containerElem, startPoint, e);
                ResetLButtonDownPoint();
            }
            catch (InvalidOperationException)
            {
                // Sometimes with the native control, when a tooltip is already active and then
                // the user clicks the tab button, this code will throw.
            }
        }
        /// <summary>
        /// Runs one tab drag from start to end: it attaches the feedback handlers, shows the drag
        /// window, resets the shared state, records the tab's index and blocks in
        /// DragDrop.DoDragDrop. While the drag runs, OnDragOver moves the tab live. Afterwards the
        /// method detaches the handlers and clears all drag state.
        /// </summary>
        private DragDropEffects DoDragDrop(RibbonTab dragTab, FrameworkElement dragTabElem, Point dragStartPoint, MouseEventArgs e)
        {
            RibbonUtil.UnreferencedParameter(e);
            if (dragTab == null)
            {
                throw new ArgumentNullException("dragTab");
            }

            // Closes and unpins any slide-out before the tab order starts changing under it.
            if (this.RibbonControl != null)
            {
                // close slide out if any.
                this.RibbonControl.UnpinAndCloseSlideOut();
            }

            this.DragStartPoint = dragStartPoint;

            GiveFeedbackEventHandler giveFeedbackEventHandler = new GiveFeedbackEventHandler(this.OnDragSourceGiveFeedback);
            this.GiveFeedback += giveFeedbackEventHandler;

            QueryContinueDragEventHandler queryContinueDragEventHandler = new QueryContinueDragEventHandler(this.OnDragSourceQueryContinueDrag);
            this.QueryContinueDrag += queryContinueDragEventHandler;

            // Set before the drag starts so that CanDrop on this list accepts its own tab data.
            this.IsDragging = true;
            this.CreateDragDropWindow(dragTab, dragTabElem);

            // Clears results left in the shared static state by an earlier drag before this one
            // begins.
            DragDropManager.PanelDragDropState.Reset();

            this.DraggedTab = dragTab;
            this.DraggedTabIndex = this.Tabs.IndexOf(dragTab);
            if (this.DraggedTabIndex < 0)
            {
                return DragDropEffects.None;
            }

            DataObject data = new DataObject(DragDropManager.DragFormatTab, dragTab, false);
            // Only Move is offered; CanDrop also grants Move for tab data, so a drop on this list
            // reports Move.
            DragDropEffects ddEffects = DragDrop.DoDragDrop(this, data, DragDropEffects.Move);

            // If drop target is okay with being moved, then move it now.
            if (ddEffects == DragDropEffects.None)
            {
                // A None result means the drag was cancelled or ended outside an accepting target.
                // The tab, which may have been moved live during DragOver, goes from its current
                // index back to the recorded start index.
                int dragTabIndex = this.Tabs.IndexOf(this.DraggedTab);
                if (dragTabIndex >= 0 && this.DraggedTabIndex >= 0)
                {
                    if (dragTabIndex != this.DraggedTabIndex)
                    {
                        MoveTab(dragTabIndex, this.DraggedTabIndex);
                    }
                }
            }

            // cleanup
            DestroyDragDropWindow();
            this.GiveFeedback -= giveFeedbackEventHandler;
            this.QueryContinueDrag -= queryContinueDragEventHandler;
            this.IsDragging = false;
            this.DraggedTab = null;
            this.DraggedTabIndex = -1;

            // reset
            ResetDragState();

            return ddEffects;
        }

        private void OnDragSourceGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // Over the list the drag window is visible and acts as the feedback, so the system
            // cursors are used only outside it.
            e.UseDefaultCursors = !this.IsDraggingInside;
            e.Handled = true;
        }

        private void OnDragSourceQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (e.EscapePressed)
            {
                // Escape cancels the drag, so DragDrop.DoDragDrop returns None and the tab is
                // moved back to its starting index.
                e.Action = DragAction.Cancel;
                return;
            }

            // Called repeatedly for as long as the drag runs, so the drag window follows the
            // cursor.
            this.UpdateDragDropWindowLocation();
        }

        private void CreateDragDropWindow(RibbonTab dragTab, FrameworkElement dragTabElem)
        {
            this.DragDropWindow = RibbonUtil.CreateDragDropWindow(dragTabElem, dragTab.RibbonControl.RibbonOrientation == Orientation.Vertical);
            this.DragDropWindow.Show();
            this.UpdateDragDropWindowLocation();
        }

        private void DestroyDragDropWindow()
        {
            if (this.DragDropWindow == null)
            {
                return;
            }

            // close window         
            this.DragDropWindow.Visibility = Visibility.Hidden;
            // The window is hidden before it closes and the reference is cleared, so later calls
            // and UpdateDragDropWindowLocation do nothing.
            this.DragDropWindow.Close();
            this.DragDropWindow = null;
        }

        private void UpdateDragDropWindowLocation()
        {
            if (this.DragDropWindow == null)
            {
                return;
            }

            // this is needed because if we are over a non-dragdrop area after we opened the DnDWindow using
            // a WindowInteropHelper, if we set then Left/Top properties directly, the window would move to
            // the 0,0 location, because the coordinate of that position is actually Left/Top + -coordinate of active DnD area.
            Point draggedWindowPosition = RibbonUtil.GetDraggedWindowPosition(this.DragDropWindow, this.DragStartPoint);
            // Position comes from the helper using the saved grab offset, not from the cursor
            // position alone, for the reason given above.
            this.DragDropWindow.Left = draggedWindowPosition.X;
            this.DragDropWindow.Top = draggedWindowPosition.Y;

            // The window is shown only while the drag is over this list; outside it, the default
            // cursors give the feedback.
            this.DragDropWindow.Visibility = (this.IsDraggingInside) ? Visibility.Visible : Visibility.Hidden;
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);

            this.IsDraggingInside = true;
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            base.OnDragLeave(e);

            this.IsDraggingInside = false;

            // Leaving the list removes the highlight from any tab that was marked as a panel drop
            // target.
            if (this.TargetTab == null)
            {
                return;
            }

            this.TargetTab.IsHighlightedForDrop = false;
            this.TargetTab = null;
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);

            if (this.CanDrop(e))
            {
                // Acting on drag-over gives live feedback: a dragged tab is reordered at once, and
                // a dragged panel highlights the tab under the pointer.
                this.DropObject(e, true);
                return;
            }

            if (this.TargetTab != null)
            {
                this.TargetTab.IsHighlightedForDrop = false;
                this.TargetTab = null;
            }
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);

            if (this.CanDrop(e))
            {
                // For a dragged tab this call only confirms the drop, since the reorder was
                // already done during drag-over; for panels it performs the move or copy.
                this.DropObject(e, false);
            }

            if (this.TargetTab != null)
            {
                this.TargetTab.IsHighlightedForDrop = false;
                this.TargetTab = null;
            }
        }

        /// <summary>
        /// Decides whether the data can be dropped here, and sets both e.Effects and the shared
        /// DropEffect to match. It marks the event handled on every path, including refusals.
        /// </summary>
        private bool CanDrop(DragEventArgs e)
        {
            DragDropManager.PanelDragDropState.DropEffect = DragDropEffects.None;

            // consume so that external elements can't steal our event
            e.Handled = true;
            e.Effects = DragDropEffects.None;

            if (e.Data == null)
            {
                return false;
            }

            if (!e.Data.GetDataPresent(DragDropManager.DragFormatTab) && !e.Data.GetDataPresent(DragDropManager.DragFormatPanel))
            {
                return false;
            }

            // When no list is dragging, every drop is refused, including panel data that arrives
            // while the shared flag is false.
            if (!DragDropManager.PanelDragDropState.IsDragging)
            {
                return false;
            }
            else if (e.Data.GetDataPresent(DragDropManager.DragFormatTab))
            {
                // Tab data is accepted only by the list that started the drag, so a tab cannot be
                // dropped into another list.
                if (!this.IsDragging)
                {
                    return false;
                }

                // verify drag object we provided
                RibbonTab dragObject = e.Data.GetData(DragDropManager.DragFormatTab) as RibbonTab;
                if (dragObject == null)
                {
                    return false;
                }

                e.Effects = DragDropEffects.Move;
                DragDropManager.PanelDragDropState.DropEffect = DragDropEffects.Move;
                return true;
            }
            else if (e.Data.GetDataPresent(DragDropManager.DragFormatPanel))
            {
                // A panel drop is refused when the control's options include
                // DisallowPanelDropInTab.
                if (this.RibbonControl != null && ((this.RibbonControl.DragDropOption & RibbonDragDropOptions.DisallowPanelDropInTab) == RibbonDragDropOptions.DisallowPanelDropInTab))
                {
                    return false;
                }

                RibbonPanelCollection dragObject = e.Data.GetData(DragDropManager.DragFormatPanel) as RibbonPanelCollection;
                if (dragObject == null || dragObject.Count < 1)
                {
                    return false;
                }

                // Only the first panel's tab is checked; the collection is treated as coming from
                // one source tab.
                RibbonPanel ribbonPanel = dragObject[0];
                RibbonTab dragObjectTab = ribbonPanel.Tab;

                // disallow panels moves to/from contextual tabs
                if (dragObjectTab != null && dragObjectTab.IsContextualTab)
                {
                    return false;
                }

                // If the pointer is over no tab container, this check is skipped and the drop is
                // still allowed; DropObject later refuses it for lack of a target tab.
                object hitResults = this.InputHitTest(e.GetPosition(this));
                if (hitResults != null)
                {
                    DependencyObject itemContainer = this.ContainerFromElement(hitResults as DependencyObject);
                    if (itemContainer != null)
                    {
                        // TAO-505
                        object obj = this.ItemContainerGenerator.ItemFromContainer(itemContainer);

                        // disallow panels moves to the same tab
                        RibbonTab targetObjectTab = obj as RibbonTab;
                        if (targetObjectTab == dragObjectTab)
                        {
                            return false;
                        }
                    }
                }

                // Copy is chosen only when the key state equals ControlKey alone; any other
                // combination gives Move.
                e.Effects = (e.KeyStates == DragDropKeyStates.ControlKey) ? DragDropEffects.Copy : DragDropEffects.Move;
                DragDropManager.PanelDragDropState.DropEffect = e.Effects;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Applies a drop at the pointer position. With bAsIndicator set, it reorders a dragged tab
        /// or highlights the target tab; without it, a tab drop just succeeds and a panel drop
        /// moves or copies the panels. Returns false when there is no tab under the pointer or no
        /// usable data.
        /// </summary>
        private bool DropObject(DragEventArgs e, bool bAsIndicator)
        {
            if (e.Data == null)
            {
                return false;
            }

            RibbonTab targetTab = null;
            FrameworkElement targetElement = null;
            object hitResults = this.InputHitTest(e.GetPosition(this));
            if (hitResults != null)
            {
                DependencyObject itemContainer = this.ContainerFromElement(hitResults as DependencyObject);
                if (itemContainer != null)
                {
                    targetElement = itemContainer as FrameworkElement;

                    // TAO-505
                    object obj = this.ItemContainerGenerator.ItemFromContainer(itemContainer);

                    targetTab = obj as RibbonTab;
                }
            }

            // Without a tab under the pointer, the existing highlight is removed and nothing
            // changes.
            if (targetTab == null || targetElement == null)
            {
                if (this.TargetTab != null)
                {
                    this.TargetTab.IsHighlightedForDrop = false;
                    this.TargetTab = null;
                }
                return false;
            }

            RibbonTab dragObjectTab = e.Data.GetData(DragDropManager.DragFormatTab) as RibbonTab;

            if (dragObjectTab != null)
            {
                if (bAsIndicator)
                {
                    // Hovering over the dragged tab itself leaves the order as it is.
                    if (targetTab == this.DraggedTab)
                    {
                        return false;
                    }

                    bool bIsLeftSide = false;
                    if (targetElement != null)
                    {
                        // The left or right half of the target container decides whether the tab
                        // goes before or after the target.
                        if (e.GetPosition(targetElement).X < targetElement.ActualWidth / 2.0)
                        {
                            bIsLeftSide = true;
                        }
                    }

                    int targetIndex = this.Tabs.IndexOf(targetTab);
                    if (targetIndex < 0)
                    {
                        return false;
                    }

                    int dragTabIndex = this.Tabs.IndexOf(this.DraggedTab);

                    // Adjusts for the removal done in MoveTab. With tabs A B C D E, dragging B (1)
                    // onto D's left half gives index 2, and MoveTab(1,2) yields A C B D E.
                    // Dragging D (3) onto B's right half also gives 2, yielding A B D C E.
                    if (dragTabIndex < targetIndex && bIsLeftSide)
                    {
                        // new location is in the left side of the target item, adjust index
                        --targetIndex;
                    }
                    else if (dragTabIndex > targetIndex && !bIsLeftSide)
                    {
                        // new location is in the right side of the target item, adjust index
                        ++targetIndex;
                    }

                    if (dragTabIndex != targetIndex)
                    {
                        this.MoveTab(dragTabIndex, targetIndex);
                    }
                }

                return true;
            }

            if (bAsIndicator)
            {
                // Moves the highlight from the previous target to the tab now under the pointer.
                if (this.TargetTab != null && this.TargetTab != targetTab)
                {
                    this.TargetTab.IsHighlightedForDrop = false;
                }

                this.TargetTab = targetTab;
                this.TargetTab.IsHighlightedForDrop = true;
                return true;
            }

            RibbonPanelCollection dragObjectPanel = e.Data.GetData(DragDropManager.DragFormatPanel) as RibbonPanelCollection;

            if (dragObjectPanel == null || dragObjectPanel.Count < 1)
            {
                return false;
            }

            RibbonTab dragObjectTab2 = dragObjectPanel[0].Tab;

            if (dragObjectTab2 == null)
            {
                return false;
            }

            // Dropping panels back onto their own tab does nothing.
            if (dragObjectTab2 == targetTab)
            {
                return false;
            }

            foreach (RibbonPanel panel in dragObjectPanel)
            {
                // Holding Control alone adds clones and leaves the originals in place; the shared
                // DropResult records which kind of drop happened.
                if (e.KeyStates == DragDropKeyStates.ControlKey)
                {
                    // shallow clone
                    RibbonPanel panelClone = panel.Clone();
                    targetTab.Panels.Add(panelClone);

                    DragDropManager.PanelDragDropState.DropResult = DragDropResult.DropCopied;
                }
                else
                {
                    // first remove then add, otherwise Add() will trigger callback to move together directly
                    dragObjectTab2.Panels.Remove(panel);
                    targetTab.Panels.Add(panel);
                    DragDropManager.PanelDragDropState.DropResult = DragDropResult.DropMoved;
                }
            }

            return true;
        }

        /// <summary>
        /// Removes the tab and then inserts it at toIndex in the shortened list, appending when
        /// toIndex is past the end. For example, with 5 tabs, MoveTab(0,4) leaves 4 tabs, and since
        /// 4 is not less than 4 the tab is added at the end.
        /// </summary>
        private void MoveTab(int fromIndex, int toIndex)
        {
            if (fromIndex == toIndex)
            {
                return;
            }

            RibbonTab tab = this.Tabs[fromIndex];

            // remove the tab
            this.Tabs.RemoveAt(fromIndex);

            // insert into new index
            if (toIndex < this.Tabs.Count)
            {
                this.Tabs.Insert(toIndex, tab);
            }
            else
            {
                this.Tabs.Add(tab);
            }
        }

        private void ResetLButtonDownPoint()
        {
            this.LButtonDownPoint = new Point(0, 0);
        }

        /// <summary>
        /// Clears the press point and the shared static drag state once a drag has finished.
        /// </summary>
        private void ResetDragState()
        {
            this.ResetLButtonDownPoint();
            DragDropManager.PanelDragDropState.Reset();
        }

        /// <summary>
        /// Maps a point in this list's coordinates to the tab whose container is under it, using
        /// the same hit test, container and item lookup as the drag handlers; returns null when no
        /// tab is found.
        /// </summary>
        private RibbonTab GetTabAtPoint(Point pt)
        {
            object hitResults = this.InputHitTest(pt);
            if (hitResults == null)
            {
                return null;
            }

            DependencyObject itemContainer = this.ContainerFromElement(hitResults as DependencyObject);
            if (itemContainer == null)
            {
                return null;
            }

            //TAO-505
            object obj = this.ItemContainerGenerator.ItemFromContainer(itemContainer);
            return obj as RibbonTab;
        }

        private RibbonTabListPanel FindRibbonTabListPanel()
        {
            DependencyObject templateChild = this.GetTemplateChild("OverflowTabListPanel");
            RibbonTabListPanel panel = templateChild as RibbonTabListPanel;
            if (templateChild != null && panel == null)
            {
                // A template part with this name but the wrong type throws; a part that is missing
                // just gives null.
                throw new NotSupportedException();
            }
            return panel;
        }

        private RibbonTabListOverflowPanel FindRibbonTabListOverflowPanel()
        {
            DependencyObject templateChild = this.GetTemplateChild("TabListOverflowPanelInPopup");
            RibbonTabListOverflowPanel panel = templateChild as RibbonTabListOverflowPanel;
            if (templateChild != null && panel == null)
            {
                throw new NotSupportedException();
            }
            return panel;
        }

        private bool mbDragging = false;

        /// <summary>
        /// The grab point inside the dragged element, with X and Y swapped in vertical orientation.
        /// </summary>
        internal System.Windows.Point DragStartPoint { get; set; }

        internal Window DragDropWindow { get; set; }

        internal bool IsDraggingInside { get; set; }

        internal RibbonTab DraggedTab { get; set; }

        /// <summary>
        /// The tab currently highlighted as a panel drop target; it is cleared whenever the pointer
        /// leaves the list or is over no tab.
        /// </summary>
        internal RibbonTab TargetTab { get; set; }

        internal RibbonTabListPanel TabListPanel { get; set; }

        internal RibbonTabListOverflowPanel TabListOverflowPanel { get; set; }
        #endregion DnD Logic
    }
}
