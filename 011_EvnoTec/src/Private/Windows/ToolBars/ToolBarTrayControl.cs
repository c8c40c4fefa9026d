/*
 * Shows the toolbars of a ToolBarTraySource side by side by rebuilding the children of one of two
 * template panels from the source's items. ResizeStyle picks the panel: ResizeEqually fills a Grid
 * of equal star columns, and ResizeByPriority fills a PriorityResizePanel using each toolbar's
 * priority. Rebuilds happen when the template is applied and when Source changes. While the
 * control is loaded, they also happen on item collection changes and ResizeStyle changes, because
 * Loaded and Unloaded add and remove those subscriptions. Separately, a hatch bitmap chosen by
 * theme is re-cropped from screen offsets, so the tiled pattern follows the control's position.
 */
namespace EvnoTec.Private.Windows.ToolBars
{
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using EvnoTec.Internal.Windows;
    using EvnoTec.Windows;
    using EvnoTec.Windows.ToolBars;

    /// <summary>
    /// A control to display a <see cref="ToolBarControl"/> container.
    /// </summary>
    [ContentProperty("Source")]
    public class ToolBarTrayControl : Control
    {
        /// <summary>
        /// Identifies the Source dependency property.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "Source",
            typeof(ToolBarTraySource),
            typeof(ToolBarTrayControl),
            new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsArrange |
                FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                FrameworkPropertyMetadataOptions.AffectsParentArrange,
                OnTraySourcePropertyChanged));

        /// <summary>
        /// Identifies the DiagonalBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty DiagonalBrushProperty = DependencyProperty.Register(
            "DiagonalBrush", typeof(ImageBrush), typeof(ToolBarTrayControl), null);

        static ToolBarTrayControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ToolBarTrayControl),
                new FrameworkPropertyMetadata(typeof(ToolBarTrayControl)));
        }

        /// <summary>
        /// Template part filled for ResizeEqually. It is null until OnApplyTemplate runs, or if the
        /// template has no part of that name and type.
        /// </summary>
        internal Grid EquallyResizePanel { get; private set; }

        /// <summary>
        /// Template part filled for ResizeByPriority, with the same null cases as
        /// EquallyResizePanel.
        /// </summary>
        internal PriorityResizePanel PriorityResizePanel { get; private set; }

        /// <summary>
        /// Hatch bitmap chosen once in the constructor. UpdateDiagonalBrush reads its pixel size,
        /// so it must be non-null before that call.
        /// </summary>
        internal BitmapImage DiagonalResource { get; private set; }

        /// <summary>
        /// Last applied crop offset, kept so UpdateDiagonalBrush builds a new brush only when the
        /// offset actually changes.
        /// </summary>
        internal int ShiftXDiagonalBrush { get; private set; }

        internal int ShiftYDiagonalBrush { get; private set; }

        /// <summary>
        /// Gets or sets a source of UI which backs up ToolBarTrayControl user interface.
        /// </summary>
        public ToolBarTraySource Source
        {
            get
            {
                return (ToolBarTraySource)GetValue(SourceProperty);
            }

            set
            {
                SetValue(SourceProperty, value);
            }
        }

        /// <summary>
        /// The CLR wrapper is private, but DiagonalBrushProperty is public, so the brush is still
        /// reachable through the dependency property.
        /// </summary>
        [DefaultValue(null)]
        private ImageBrush DiagonalBrush
        {
            get
            {
                return (ImageBrush)GetValue(DiagonalBrushProperty);
            }

            set
            {
                SetValue(DiagonalBrushProperty, value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the ToolBarTrayControl class.
        /// </summary>
        public ToolBarTrayControl()
        {
            // The theme is read only here. Both resources are cast with as, so a missing or
            // non-BitmapImage resource leaves DiagonalResource null.
            DiagonalResource = ComponentManager.Settings.CurrentTheme == Themes.Dark
                ? ComponentManager.Resources["ToolBarDiagonalBrush3Percent"] as BitmapImage
                : ComponentManager.Resources["ToolBarDiagonalBrush5Percent"] as BitmapImage;

            // Source subscriptions follow the loaded lifetime rather than the Source value alone,
            // so an unloaded tray stops receiving its source's notifications.
            Loaded += OnToolBarTrayControlLoaded;
            Unloaded += OnToolBarTrayControlUnloaded;
        }

        private static void OnTraySourcePropertyChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as ToolBarTrayControl)?.OnTraySourceChanged(sender, args);
        }

        /// <summary>
        /// For DiagonalBrush changed with the position of ToolBarTrayControl moved.
        /// </summary>
        /// <param name="x">Offset X to Screen.</param>
        /// <param name="y">Offset Y to Screen.</param>
        public void UpdateDiagonalBrush(int x, int y)
        {
            // The tile is half the bitmap in each direction, so a full tile can be cropped at any
            // offset smaller than the tile. For example, a 16x16 bitmap gives 8x8 tiles, and x =
            // 21 gives shiftX = 21 % 8 = 5, so the crop starts 5 pixels in.
            int width = DiagonalResource.PixelWidth / 2;
            int height = DiagonalResource.PixelHeight / 2;
            int shiftX = x % width;
            int shiftY = y % height;

            // Moves that keep the same remainder reuse the current brush instead of allocating a
            // new bitmap and brush.
            if (shiftX != ShiftXDiagonalBrush || shiftY != ShiftYDiagonalBrush)
            {
                ShiftXDiagonalBrush = shiftX;
                ShiftYDiagonalBrush = shiftY;

                CroppedBitmap bitmap =
                    new CroppedBitmap(DiagonalResource, new Int32Rect(shiftX, shiftY, width, height));
                // The cropped image is tiled in absolute pixel units from the top-left corner, so
                // the pattern phase comes entirely from the crop offset.
                ImageBrush brush = new ImageBrush
                {
                    ImageSource = bitmap,
                    Viewport = new Rect(0, 0, width, width),
                    AlignmentX = AlignmentX.Left,
                    AlignmentY = AlignmentY.Top,
                    ViewportUnits = BrushMappingMode.Absolute,
                    TileMode = TileMode.Tile,
                };

                DiagonalBrush = brush;
            }
        }

        /// <inheritdoc/>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Both parts are looked up with as. If either is missing, UpdateToolBars returns
            // without building anything.
            EquallyResizePanel = Template.FindName("PART_EquallyResizePanel", this) as Grid;
            PriorityResizePanel = Template.FindName("PART_PriorityResizePanel", this) as PriorityResizePanel;

            // Source may have been set before the template existed, when earlier UpdateToolBars
            // calls returned early, so the panels are built here.
            UpdateToolBars();
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateToolBars();
        }

        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only ResizeStyle triggers a rebuild; other source property changes are ignored by
            // this control.
            if (e.PropertyName.Equals("ResizeStyle"))
            {
                UpdateToolBars();
            }
        }

        /// <summary>
        /// This method is called when the Source is changed.
        /// </summary>
        /// <param name="sender">An object that raised the Source changed event.</param>
        /// <param name="args">The arguments with the information about old and new Source object.</param>
        public void OnTraySourceChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            RibbonUtil.UnreferencedParameter(sender);
            var oldSource = args.OldValue as ToolBarTraySource;
            var newSource = args.NewValue as ToolBarTraySource;

            // Handlers move between sources only while loaded. When not loaded, Unloaded has
            // already removed them from the old source, and Loaded will attach them to whatever
            // Source is current.
            if (oldSource != null)
            {
                if (IsLoaded)
                {
                    oldSource.PropertyChanged -= OnSourcePropertyChanged;
                    oldSource.Items.CollectionChanged -= OnItemsCollectionChanged;
                }
            }

            if (newSource != null)
            {
                if (IsLoaded)
                {
                    newSource.PropertyChanged += OnSourcePropertyChanged;
                    newSource.Items.CollectionChanged += OnItemsCollectionChanged;
                }
            }

            // Runs whether or not the control is loaded, so the panels reflect the new source as
            // soon as the template parts exist.
            UpdateToolBars();
        }

        /// <summary>
        /// Unhooks from the current Source. Source changes made while loaded move the handlers
        /// along, so this is the source that holds them.
        /// </summary>
        private void OnToolBarTrayControlUnloaded(object sender, RoutedEventArgs e)
        {
            if (Source == null)
            {
                return;
            }

            Source.PropertyChanged -= OnSourcePropertyChanged;
            Source.Items.CollectionChanged -= OnItemsCollectionChanged;
        }

        private void OnToolBarTrayControlLoaded(object sender, RoutedEventArgs e)
        {
            if (Source == null)
            {
                return;
            }

            Source.PropertyChanged += OnSourcePropertyChanged;
            Source.Items.CollectionChanged += OnItemsCollectionChanged;
        }

        /// <summary>
        /// Gets the measure size of toolbar using the infinity available size.
        /// </summary>
        /// <param name="index">The index of Source.Item.</param>
        /// <returns>The desired size of toolbar control in toolbartray</returns>
        public Size GetToolBarControlSize(int index)
        {
            // Infinite space yields the toolbar's unconstrained desired size.
            Size availableSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
            return GetToolBarControlSize(availableSize, index);
        }

        /// <summary>
        /// Gets the measure size of toolbar.
        /// </summary>
        /// <param name="availableSize">the maximum possible size of the toolbar control.</param>
        /// <param name="index">the index of Source.Item.</param>
        /// <returns>The desired size of toolbar control in toolbartray</returns>
        public Size GetToolBarControlSize(Size availableSize, int index)
        {
            // index selects a panel child. In the Grid, separators are only column definitions, so
            // the children are the presenters in item order. In the priority panel, presenters
            // alternate with separator Borders, and a Border fails the as-cast and yields a zero
            // size.
            ToolBarTraySource source = Source;
            FrameworkElement fe = null;

            if (source != null)
            {
                if (index < source.Items.Count)
                {
                    if (source.ResizeStyle == ResizeStyle.ResizeEqually)
                    {
                        fe = EquallyResizePanel.Children[index] as ContentPresenter;
                    }
                    else if (source.ResizeStyle == ResizeStyle.ResizeByPriority)
                    {
                        fe = PriorityResizePanel.Children[index] as ContentPresenter;
                    }
                }
            }

            // A null Source, an index at or beyond the item count, or a child that is not a
            // ContentPresenter returns 0,0 without measuring anything.
            if (fe == null)
            {
                return new Size(0, 0);
            }

            // Measures the live child in the panel, so its DesiredSize is updated as a side
            // effect.
            fe.Measure(availableSize);
            return fe.DesiredSize;
        }

        private void UpdateToolBars()
        {
            // Both template parts are required. Before OnApplyTemplate this returns at once, and
            // OnApplyTemplate calls it again.
            if (EquallyResizePanel == null || PriorityResizePanel == null)
            {
                return;
            }

            // Both panels are cleared on every rebuild, so switching ResizeStyle leaves no stale
            // toolbars in the panel that is no longer used.
            EquallyResizePanel.Children.Clear();
            EquallyResizePanel.ColumnDefinitions.Clear();

            PriorityResizePanel.Children.Clear();

            var source = Source;
            if (source == null)
            {
                return;
            }

            // The panels are already cleared when these checks run, so a failed check leaves the
            // tray empty and throws to whichever caller triggered the rebuild. A
            // MaximumToolBarCount of -1 or below means no upper limit. For example, Max 3 with 4
            // items throws, while Max -1 with 10 items passes.
            if (source.MinimumToolBarCount > source.Items.Count)
            {
                throw new System.ArgumentException(
                    string.Format("The current toolbar count {0} must be greater than or equal to the MinimumToolBarCount {1}", source.Items.Count, source.MinimumToolBarCount));
            }

            if (source.MaximumToolBarCount < source.Items.Count && source.MaximumToolBarCount > -1)
            {
                throw new System.ArgumentException(
                    string.Format("The current toolbar count {0} must be less than or equal to the MaximumToolBarCount {1}", source.Items.Count, source.MaximumToolBarCount));
            }

            switch (source.ResizeStyle)
            {
                case ResizeStyle.ResizeEqually:
                    {
                        int index = 0;
                        // Each item is cast to ToolBarSource by the foreach, so an item of another
                        // type throws InvalidCastException.
                        foreach (ToolBarSource toolbar in source.Items)
                        {
                            // index counts grid columns, not items. Every toolbar after the first
                            // is preceded by a fixed-width separator column, so three toolbars
                            // land in columns 0, 2 and 4, with separators in 1 and 3.
                            if (index != 0)
                            {
                                ColumnDefinition separatorCell = new ColumnDefinition();
                                // The resource must hold a boxed int; any other type makes this
                                // cast throw.
                                separatorCell.Width = new GridLength(
                                   (int)ComponentManager.Resources["SeparatorSpaceBetweenToolBars"], GridUnitType.Pixel);
                                EquallyResizePanel.ColumnDefinitions.Add(separatorCell);
                                index++;
                            }

                            // A default ColumnDefinition is one star, so the toolbar columns share
                            // the width left after the separators equally.
                            EquallyResizePanel.ColumnDefinitions.Add(new ColumnDefinition());

                            ContentPresenter element = new ContentPresenter();
                            // The name suffix is the column index, so the names run _0, _2, _4
                            // rather than _0, _1, _2.
                            element.Name = "ID_Toolbartraycontrol_" + index;
                            element.Content = toolbar;

                            Grid.SetColumn(element, index);
                            EquallyResizePanel.Children.Add(element);

                            index++;
                        }
                    }

                    break;

                case ResizeStyle.ResizeByPriority:
                    {
                        int index = 0;
                        foreach (ToolBarSource toolbar in source.Items)
                        {
                            if (index != 0)
                            {
                                // The separator Border gets priority 0, and its MinWidth keeps the
                                // gap at least the separator spacing.
                                Border border = new Border();
                                border.MinWidth = (int)ComponentManager.Resources["SeparatorSpaceBetweenToolBars"];
                                PriorityResizePanel.SetPriority(border, 0);

                                PriorityResizePanel.Children.Add(border);
                                index++;
                            }

                            ContentPresenter element = new ContentPresenter();
                            element.Name = "ID_Toolbartraycontrol_" + index;
                            element.Content = toolbar;
                            // Each toolbar keeps at least 20 pixels and takes its resize priority
                            // from its own source.
                            element.MinWidth = 20;
                            PriorityResizePanel.SetPriority(element, toolbar.ResizePriority);

                            PriorityResizePanel.Children.Add(element);
                            // Here index counts panel children, so the presenters sit at even
                            // positions and the separator Borders at odd ones.
                            index++;
                        }
                    }

                    break;
            }
        }
    }
}
