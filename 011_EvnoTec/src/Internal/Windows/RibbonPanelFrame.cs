/*
 * Hosts ribbon panels in a floating window. A RibbonPanelTray forms the content, and changes to
 * its Panels collection drive window transparency, per-panel floating settings, subscriptions to
 * panel visibility, and showing or hiding the frame. Frame buttons cloned from a shared resource
 * dispatch through OnFrameButtonCommand to return panels to the ribbon, flip the tray orientation
 * or toggle collapsing; the last two write the frame's location, group and orientation back into
 * every panel. Whenever the window moves outside a drag, the monitor work area decides whether
 * slide-outs open above and which side vertical title bars dock on. Dragging hands the panel
 * collection to DragDropManager, then restores, keeps or closes the frame according to the
 * returned effect.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using EvnoTec.Private.Windows;
using EvnoTec.Windows;

namespace EvnoTec.Internal.Windows
{
    /// <summary>
    /// Internal use only.
    /// </summary>
    public class RibbonPanelFrame : FloatingFrame, ICommandTarget
    {
        /// <summary>
        /// Raised through RaiseCreatedForPanelNotInRibbonEvent, with the new frame as sender and
        /// empty event args.
        /// </summary>
        public static event EventHandler OrphanPanelFrameCreated;

        /// <summary>
        /// Set by UpdateFlyoutBarPosition; false by default and reset to false at the start of
        /// every position update.
        /// </summary>
        internal static readonly DependencyProperty ShowSlideOutPanelAboveProperty = DependencyProperty.Register("ShowSlideOutPanelAbove", typeof(bool), typeof(RibbonPanelFrame),
                    new PropertyMetadata(false));

        /// <summary>
        /// Decides the collapse mode given to panels as they are added, and is flipped by
        /// ToggleCollapse.
        /// </summary>
        internal static readonly DependencyProperty CollapsePanelsToButtonProperty = DependencyProperty.Register("CollapsePanelsToButton", typeof(bool), typeof(RibbonPanelFrame),
                    new PropertyMetadata(false));
        
        /// <summary>
        /// Ids matched against FrameButtons items to find or dispatch frame buttons; all of them
        /// are compared by string equality.
        /// </summary>
        internal static string kToggleOrientationId { get; private set; } = "ID_ToggleOrientation";
        internal static string kReturnToRibbonId { get; private set; } = "ID_ReturnToRibbon";
        internal static string kToggleCollapseId { get; private set; } = "ID_ToggleCollapse";
        internal static string kToggleUncollapseId { get; private set; } = "ID_ToggleUncollapse";
        /// <summary>
        /// Fraction of the work area treated as an edge zone: 0.25 means the outer quarter on each
        /// side, so a frame whose top lies below 75% of the work area height opens slide-outs
        /// above.
        /// </summary>
        internal static double kScreenPart { get; private set; } = 0.25;

        /// <summary>
        /// Created once per frame and never replaced; it is the window content and owns the Panels
        /// collection the frame exposes.
        /// </summary>
        internal RibbonPanelTray CurPanelTray { get; private set; } = new RibbonPanelTray();

        internal RibbonTab CurTab { get; private set; } = null;
        /// <summary>
        /// Null until CommandHandler is set; while null, command lookups fall back to the parent
        /// ribbon.
        /// </summary>
        internal ICommand CurCommandHandler { get; private set; } = null;

        internal RibbonPanelFrame()
        {
            
            // Each resource item that supports cloning is copied, so this frame can toggle its own
            // button visibility without changing the shared resource; items that can't be cloned
            // are skipped.
            RibbonCommandItemCollection frameButtons =
                RibbonUtil.GetGenericResourceStrict("RibbonPanelFrameButtons") as RibbonCommandItemCollection;

            foreach (RibbonCommandItem item in frameButtons)
            {
                if (item is ICloneable cloneableItem)
                {
                    this.FrameButtons.Add((RibbonCommandItem)cloneableItem.Clone());
                }
            }

            // Initialize the panel tray
            CurPanelTray.Panels.FloatingFrame = this;
            // CurTab is still null at this point because no setter has run, so the tray starts
            // without a tab.
            CurPanelTray.Panels.Tab = this.Tab;
            // Hooked before any panel is added, so every later add or remove runs
            // OnPanelsCollectionChanged.
            CurPanelTray.Panels.CollectionChanged += OnPanelsCollectionChanged;
            Content = CurPanelTray;

            // The frame's ContextMenu follows the tray's ContextMenu through a binding, so a menu
            // set on the tray also appears on the window.
            var myBinding = new Binding("ContextMenu");
            myBinding.Source = CurPanelTray;
            SetBinding(ContextMenuProperty, myBinding);

            // Transparency is also evaluated once the window loads, in addition to each panel
            // collection change.
            this.Loaded += OnRibbonPanelFrameLoaded;
        }

        public static RibbonPanelFrame CreateInstance()
        {
            var panelFrame = new RibbonPanelFrame();
            // Frames built through this factory hide the Return to Ribbon button; the other
            // buttons keep the state cloned from the resource.
            panelFrame.IsReturnToRibbonButtonVisible = false;
            return panelFrame;
        }

        static RibbonPanelFrame()
        {
            // Runs once for the type, before the first instance is created, registering the class
            // as a generic command target.
            InternalCommands.RegisterGenericCommandTarget(typeof(RibbonPanelFrame));
        }

        internal static void RaiseCreatedForPanelNotInRibbonEvent(RibbonPanelFrame panelFrame)
        {
            OrphanPanelFrameCreated?.Invoke(panelFrame, EventArgs.Empty);
        }

        #region ICommandTarget Members

        ICommand ICommandTarget.CommandHandlerInternal
        {
            // Prefers the handler set on this frame; otherwise asks the parent RibbonControl, and
            // yields null when the frame has no parent ribbon.
            get {
                if (this.CurCommandHandler == null)
                {
                    if (RibbonControl == null)
                        return null;
                    return ((ICommandTarget)RibbonControl).CommandHandlerInternal;
                }

                return this.CurCommandHandler;
            }
        }
        
        public ICommand CommandHandler
        {
            get { return this.CurCommandHandler; }
            set
            {
                // Change notification fires only when a different handler is assigned, so
                // assigning the same value twice raises it once.
                if (this.CurCommandHandler != value)
                {
                    this.CurCommandHandler = value;
                    NotifyPropertyChanged("CommandHandler");
                }
            }
        }

        void ICommandTarget.OnPreviewExecute(object param)
        {
            // Preview execution is forwarded to ComponentManager without any local handling.
            ComponentManager.OnPreviewExecute(param);
            return;
        }

        #endregion // ICommandTarget Members

        #region Properties
        public bool ShowSlideOutPanelAbove
        {
            get { return (bool)GetValue(ShowSlideOutPanelAboveProperty); }
            set { SetValue(ShowSlideOutPanelAboveProperty, value); }
        }

        public bool CollapsePanelsToButton
        {
            get { return (bool)GetValue(CollapsePanelsToButtonProperty); }
            set { SetValue(CollapsePanelsToButtonProperty, value); }
        }
        
        public RibbonTab Tab
        {
            get { return this.CurTab; }
            internal set
            {
                // The draggable panel collection gets the same tab; the cast result is used
                // without a null check, so Panels must be a RibbonPanelDraggableCollection when
                // this setter runs.
                this.CurTab = value;
                RibbonPanelDraggableCollection dragDrag = this.Panels as RibbonPanelDraggableCollection;
                dragDrag.Tab = this.CurTab;
            }
        }
        
        public RibbonControl RibbonControl
        {
            get
            {
                return RibbonControl.GetParentRibbonControl(this);
            }
        }
        
        public RibbonPanelCollection Panels => CurPanelTray.Panels;

        internal RibbonPanelTray PanelTray => CurPanelTray;

        /// <summary>
        /// Stored on the tray rather than the window, so ToggleOrientation and this property change
        /// the same value.
        /// </summary>
        public System.Windows.Controls.Orientation Orientation
        {
            get { return CurPanelTray.Orientation; }
            set { CurPanelTray.Orientation = value; }
        }

        /// <summary>
        /// Gets or sets the floating group of this frame.
        /// </summary>
        public int FloatingGroup
        {
            // Copied into each panel by SaveFramePropertiesInPanels.
            get;
            set;
        }

        /// <summary>
        /// True only while DoDragDrop runs; OnLocationChanged reads it to skip position updates
        /// while the frame follows the pointer.
        /// </summary>
        internal bool IsDragging
        {
            get;
            set;
        }

        /// <summary>
        /// Set by ReturnToRibbon before the panels leave the frame; nothing in this class clears
        /// it.
        /// </summary>
        internal bool IsClosing
        {
            get;
            set;
        }

        protected override bool IsShowable
        {
        // A frame that isn't one of the current ribbon's floating frames is always showable; one
        // that is shows only while it holds a visible panel.
        get { return !CheckFloatingFrameOfCurrentRibbon() || this.HasVisiblePanel(); }
        }

        internal bool CanToggleOrientation
        {
            get
            {
                // An empty frame can toggle; a single panel that can't toggle is enough to return
                // false.
                bool toggle = true;
                foreach (RibbonPanel panel in Panels)
                {
                    if (!panel.CanToggleOrientation)
                        return false;
                }

                return toggle;
            }
        }

        internal bool IsReturnToRibbonButtonVisible
        {
            // Reads and writes the visibility of the cloned frame button with this id; reading
            // gives false when no such button exists.
            get { return CheckButtonVisible(kReturnToRibbonId); }
            set { ShowButton(kReturnToRibbonId, value); }
        }

        private bool IsToggleOrientationButtonVisible
        {
            get { return CheckButtonVisible(kToggleOrientationId); }
            set { ShowButton(kToggleOrientationId, value); }
        }

        #endregion

        #region Private method
        private void EnableOrDisableTransparency()
        {
            // Fix for 88697 & 88711: illegal cross-thread call when Hwnd Hosts are not
            // owned by on the ribbon thread. Reading/writing to the AllowsTransparency property
            // is a WPF internal operation so it should not cause illegal cross-thread calls.
            try
            {
                // transparency is disabled if any panel has an hwnd.
                // Write to the property only if the required value is different
                bool allowTransparency = true;
                // Scans until the first panel whose source holds an HWND or WinForms item; one
                // such panel disables transparency for the whole frame.
                foreach (RibbonPanel panel in Panels)
                {
                    if (panel.Source != null && panel.Source.HasHwndOrWinFormItem())
                    {
                        allowTransparency = false;
                        break;
                    }
                }

                // WPF rejects changes to AllowsTransparency once a window has been shown, so the
                // write is limited to a hidden window with a differing value, and any
                // InvalidOperationException is swallowed below.
                if (!IsVisible && allowTransparency != AllowsTransparency)
                {
                    AllowsTransparency = allowTransparency;
                }
            }
            catch (InvalidOperationException)
            {

            }
        }

        private void OnRibbonPanelFrameLoaded(object sender, RoutedEventArgs e)
        {
            this.EnableOrDisableTransparency();
        }

        private void OnPanelsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.EnableOrDisableTransparency();
            // Recomputed on every change, so adding one panel that can't toggle hides the
            // orientation button.
            this.IsToggleOrientationButtonVisible = this.CanToggleOrientation;
            // Evaluated once for the whole change: only frames registered with the current ribbon
            // track panel visibility.
            bool validatePanel = CheckFloatingFrameOfCurrentRibbon();
            // subscribe to changes to required properties
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                foreach (RibbonPanel panel in e.NewItems)
                {
                    // Each added panel is marked floating, and its collapse mode is aligned with
                    // CollapsePanelsToButton: CollapsePanels when it is set, None otherwise.
                    if (!panel.IsFloating)
                    {
                        panel.IsFloating = true;
                    }

                    if (CollapsePanelsToButton && panel.FloatingPanelCollapsedMode != RibbonAutoHideMode.CollapsePanels)
                    {
                        panel.FloatingPanelCollapsedMode = RibbonAutoHideMode.CollapsePanels;
                    }
                    else if (!CollapsePanelsToButton && panel.FloatingPanelCollapsedMode != RibbonAutoHideMode.None)
                    {
                        panel.FloatingPanelCollapsedMode = RibbonAutoHideMode.None;
                    }

                    if (validatePanel)
                    {
                        // The subscription lets a change to a panel's IsVisible show or hide this
                        // frame.
                        panel.PropertyChanged += OnPanelPropertyChanged;
                    }
                }
            }
            // Frames outside the current ribbon stop here, skipping both unsubscription and the
            // visibility update.
            if (!validatePanel)
            {
                return;
            }

            // unsubscribe from oldItems
            if (e.OldItems != null && e.OldItems.Count > 0)
            {
                foreach (RibbonPanel panel in e.OldItems)
                {
                    // Removed panels are detached so they no longer drive this frame's visibility.
                    panel.PropertyChanged -= OnPanelPropertyChanged;
                }
            }

            this.UpdateFloatingFrameVisibility();
        }

        private void OnPanelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to any other property are ignored.
            if (e.PropertyName == RibbonItem.IsVisiblePropertyName)
            {
                this.UpdateFloatingFrameVisibility();
            }
        }

        private void UpdateFloatingFrameVisibility()
        {
            // Does nothing for frames not owned by the current ribbon; otherwise shows the window
            // while any panel is visible and hides it when none is.
            if (CheckFloatingFrameOfCurrentRibbon())
            {
                if (this.HasVisiblePanel())
                {
                    this.ShowWindow();
                }
                else
                {
                    Hide();
                }
            }
        }

        internal virtual bool CheckFloatingFrameOfCurrentRibbon()
        {
            // False when no ribbon is current; virtual so a subclass can change which frames count
            // as owned.
            return ComponentManager.Ribbon != null && ComponentManager.Ribbon.FloatingPanelFrames.Contains(this);
        }

        private bool HasVisiblePanel()
        {
            // Null entries and hidden panels are skipped; an empty or null collection gives false.
            if (Panels != null && Panels.Count > 0)
            {
                foreach (RibbonPanel panel in Panels)
                {
                    if (panel != null && panel.IsVisible)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private bool CheckButtonVisible(string id)
        {
            // Finds the button by id in this frame's cloned FrameButtons; a missing or non-command
            // item reads as hidden.
            RibbonCommandItem button = RibbonUtil.FindItem(id, FrameButtons) as RibbonCommandItem;
            return (button != null) ? button.IsVisible : false;
        }

        private void ShowButton(string id, bool show)
        {
            // Does nothing when no button has this id.
            RibbonCommandItem button = RibbonUtil.FindItem(id, FrameButtons) as RibbonCommandItem;
            if (button != null)
            {
                button.IsVisible = show;
            }
        }

        protected override bool BeginDrag(Point startPt)
        {
            // if ctrl key is pressed, we allow floating panel frames to be dragged
            if (!RibbonUtil.IsControlKeyPressed && RibbonControl != null &&
               ((RibbonControl.LockMode & RibbonLockModes.LockFloatingPanels) == RibbonLockModes.LockFloatingPanels))
            {
                return true;
            }

            RibbonPanelDraggableCollection panelCollection = this.Panels as RibbonPanelDraggableCollection;
            // Without the draggable collection there is nothing to hand to the drag manager.
            if (panelCollection == null)
            {
                return true;
            }

            foreach (RibbonPanel p in this.Panels)
            {
                // Every slide-out is unpinned and closed before the drag starts.
                p.UnpinAndCloseSlideOut();
            }

            // start drag and drop
            DoDragDrop(startPt);
            return true;
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            // During a drag, DoDragDrop updates the position once the drop finishes instead.
            if (IsDragging)
            {
                return;
            }
            UpdateFlyoutBarPosition();
        }

        private void UpdateFlyoutBarPosition()
        {
            // Window coordinates are in device-independent units, and multiplying by the DPI scale
            // gives the pixel rectangle the monitor APIs take. With a scale of 1.5, a Left of
            // 100.4 floors to 100 and becomes 150 pixels.
            double scaleFactor = EvnoTec.Windows.NativeMethods.GetDpiScale();

            EvnoTec.Windows.NativeMethods.RECT frameBound = new EvnoTec.Windows.NativeMethods.RECT();
            frameBound.Left = (int)(Math.Floor(Left) * scaleFactor);
            frameBound.Top = (int)(Math.Floor(Top) * scaleFactor);
            frameBound.Right = (int)(Math.Ceiling(Left + ActualWidth) * scaleFactor);
            frameBound.Bottom = (int)(Math.Ceiling(Top + ActualHeight) * scaleFactor);

            // nearest monitor
            IntPtr hMon = EvnoTec.Windows.NativeMethods.MonitorFromRect(ref frameBound, 2u);
            EvnoTec.Windows.NativeMethods.MONITORINFO monitorInfo = new EvnoTec.Windows.NativeMethods.MONITORINFO();
            // The Win32 call needs the structure size filled in before the structure is passed.
            monitorInfo.Size = (uint)Marshal.SizeOf(monitorInfo);

            // Reset before the lookup, so a failed GetMonitorInfo leaves slide-outs opening below
            // and title bar docks unchanged.
            ShowSlideOutPanelAbove = false;
            if (!EvnoTec.Windows.NativeMethods.GetMonitorInfo(hMon, ref monitorInfo))
            {
                return;
            }

            Rect workArea = new Rect();
            // The work area comes back in pixels and is divided by the same scale so it matches
            // Left and Top.
            workArea.Location = new Point(monitorInfo.WorkArea.Left / scaleFactor, monitorInfo.WorkArea.Top / scaleFactor);
            workArea.Size = new Size((monitorInfo.WorkArea.Right - monitorInfo.WorkArea.Left) / scaleFactor,
                (monitorInfo.WorkArea.Bottom - monitorInfo.WorkArea.Top) / scaleFactor);

            if (Orientation == Orientation.Horizontal)
            {
                // Horizontal frames only decide slide-out direction. With a work area top of 0 and
                // a height of 1000, a Top of 800 gives 0.8 > 0.75, so slide-outs open above; a Top
                // of 700 gives 0.7, so they stay below.
                if ((Top - workArea.Top) / workArea.Height > (1.0 - kScreenPart))
                {
                    ShowSlideOutPanelAbove = true;
                }
                return;
            }

            // Vertical orientation

            double relativeLeft = Left - workArea.Left;
            double relativeRight = relativeLeft + ActualWidth;

            bool allPanelSpanScreen = false;
            // True when the frame lies horizontally inside the work area.
            if (workArea.Left <= Left && workArea.Right >= (Left + ActualWidth))
            {
                allPanelSpanScreen = true;
            }
            if (allPanelSpanScreen)
            {
                bool updateAll = false;
                PanelTitleBarDock dock = RibbonPanelControl.GetPanelTitleBarDock(this);

                double width = workArea.Width;
                // Near the left edge the title bar docks Right, and near the right edge it docks
                // Left. With a width of 1600, a Left of 100 and an ActualWidth of 200,
                // relativeRight is 300, giving 0.1875 < 0.25, so Right; with a Left of 1300,
                // relativeLeft gives 0.8125 > 0.75, so Left.
                if (relativeRight / width < kScreenPart)
                {
                    updateAll = (dock != PanelTitleBarDock.Right);
                    dock = PanelTitleBarDock.Right;
                }
                else if (relativeLeft / width > (1.0 - kScreenPart))
                {
                    updateAll = (dock != PanelTitleBarDock.Left);
                    dock = PanelTitleBarDock.Left;
                }

                // Written only when the dock changes. In the middle zone an existing Left or Right
                // dock is kept, and any other value becomes Right.
                if (updateAll)
                {
                    foreach (RibbonPanel panel in Panels)
                    {
                        // The attached property is set on the frame itself, once per panel.
                        RibbonPanelControl.SetPanelTitleBarDock(this, dock);
                    }
                }
                else if (dock != PanelTitleBarDock.Left && dock != PanelTitleBarDock.Right)
                {
                    foreach (RibbonPanel panel in Panels)
                    {
                        RibbonPanelControl.SetPanelTitleBarDock(this, PanelTitleBarDock.Right);
                    }
                }
            }
            else
            {
                foreach (RibbonPanel panel in Panels)
                {
                    // A frame that extends past the work area docks Right when its left edge is
                    // inside the work area, and Left when it starts to the left of it.
                    RibbonPanelControl.SetPanelTitleBarDock(this, (workArea.Left <= Left) ? PanelTitleBarDock.Right : PanelTitleBarDock.Left);
                }
            }
        }

        internal void DoDragDrop(Point startPt)
        {
            RibbonPanelDraggableCollection panelCollection = this.Panels as RibbonPanelDraggableCollection;
            if (panelCollection == null)
            {
                return;
            }

            // Remembered so a Copy result can put the frame back where the drag began.
            Point oldLocation = new Point(Left, Top);
            IsDragging = true;
            if (panelCollection.FloatingFrame != null)
            {
                // The frame is dimmed to 70% opacity while dragged and restored to full opacity
                // afterwards.
                panelCollection.FloatingFrame.Opacity = 0.7;
            }
            // Blocks until the drop completes; the frame's position is refreshed before IsDragging
            // is cleared.
            DragDropEffects effect = DragDropManager.DoDragDrop(panelCollection, null, startPt);
            UpdateFlyoutBarPosition();
            if (panelCollection.FloatingFrame != null)
            {
                panelCollection.FloatingFrame.Opacity = 1;
            }
            IsDragging = false;

            // Copy returns the frame to its starting point, Move closes it, and any other effect
            // leaves it where it was dropped.
            switch (effect)
            {
                case DragDropEffects.Copy:
                    Left = oldLocation.X;
                    Top = oldLocation.Y;
                    break;
                case DragDropEffects.Move:
                    this.Close();
                    break;
            }
        }

        private void ReturnToRibbon()
        {
            IsClosing = true;
            // A snapshot is used, so the loop doesn't enumerate Panels itself while each panel's
            // IsFloating is cleared.
            RibbonPanelCollection cachedCollection = new RibbonPanelCollection();
            
            RibbonUtil.CopyCollection(Panels, cachedCollection);
            foreach (RibbonPanel panel in cachedCollection)
            {
                panel.IsFloating = false;
            }
        }

        private void ToggleOrientation()
        {
            // Flips between horizontal and vertical, then saves the new orientation into the
            // panels and recomputes docking and slide-out direction.
            CurPanelTray.Orientation = (CurPanelTray.Orientation == Orientation.Horizontal) ? Orientation.Vertical : Orientation.Horizontal;
            SaveFramePropertiesInPanels();
            UpdateFlyoutBarPosition();
        }

        private void SaveFramePropertiesInPanels()
        {
            foreach (RibbonPanel panel in Panels)
            {
                // Every panel receives the same group, top-left location and orientation from the
                // frame.
                panel.FloatingGroup = FloatingGroup;
                panel.InitialFloatingLocation = new Point(Left, Top);
                panel.FloatingOrientation = Orientation;
            }
        }

        private void ToggleCollapse(RibbonCommandItem param)
        {
            // Each current panel gets CollapseFrame when collapsing is turned on and None when it
            // is turned off.
            CollapsePanelsToButton = !CollapsePanelsToButton;
            foreach (RibbonPanel panel in Panels)
            {
                panel.FloatingPanelCollapsedMode = CollapsePanelsToButton ? 
                    RibbonAutoHideMode.CollapseFrame : RibbonAutoHideMode.None;
            }

            // Toggle visibility of toggle frame collapse buttons 
            foreach (RibbonCommandItem ci in FrameButtons)
            {
                // The collapse and uncollapse buttons are kept opposite, so only the one that
                // matches the next action is shown.
                if (ci.Id == kToggleCollapseId) 
                {
                    ci.IsVisible = !CollapsePanelsToButton;
                }
                else if (ci.Id == kToggleUncollapseId)
                {
                    ci.IsVisible = CollapsePanelsToButton;
                }
            }

            SaveFramePropertiesInPanels();
            UpdateFlyoutBarPosition();
        }

        protected override void OnFrameButtonCommand(object parameter)
        {
            RibbonCommandItem rci;
            rci = parameter as RibbonCommandItem;
            if (rci == null)
            {
                // Only RibbonCommandItem parameters are accepted; ids that match none of the known
                // buttons are ignored.
                throw new InvalidOperationException("Command parameter must be RibbonCommandItem");
            }

            if (rci.Id == kReturnToRibbonId)
            {
                this.ReturnToRibbon();
            }
            else if (rci.Id == kToggleOrientationId)
            {
                this.ToggleOrientation();
            }
            else if (rci.Id == kToggleCollapseId || rci.Id == kToggleUncollapseId)
            {
                this.ToggleCollapse(rci);
            }
        }
        #endregion

        #region Overriden methods
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            // Disable Alt+F4 keyboard shortcut so main application window doesn't
            // close if floating panel is focused.
            KeyGesture gestureAltF4 = new KeyGesture(Key.F4, ModifierKeys.Alt);
            // Matches with a null target compares only the key and modifiers of the event.
            if (gestureAltF4.Matches(null, e))
            {
                e.Handled = true;
            }
        }
        #endregion
    }

}
