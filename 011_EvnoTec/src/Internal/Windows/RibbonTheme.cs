/*
 * Holds the ribbon's theme values as dependency properties on a Freezable, so a theme can be
 * cloned or frozen as one object. Brush properties and the two style objects (MainTab, ItemStyle)
 * start as null until a theme assigns them. Each image property instead takes its default from a
 * named resource, which the Register<T> helper looks up once, while the static fields initialize,
 * and stores in property metadata shared by every instance. The CLR wrappers only forward to
 * GetValue and SetValue, except that MainTab and ItemStyle reject null in their setters.
 */
using System;
using System.Windows;
using System.Windows.Media;
using EvnoTec.Windows;

namespace EvnoTec.Internal.Windows
{
    /// <summary>
    /// Values live in the dependency property system rather than in fields, so once an instance is
    /// frozen any setter here throws instead of changing the theme.
    /// </summary>
    public class RibbonTheme : Freezable
    {
        /// <summary>
        /// Brush properties registered this way have no built-in default: they read null until a
        /// theme or style supplies a value, and SetValue rejects a value that is not a Brush.
        /// </summary>
        public static readonly DependencyProperty FloatPanelTileRectangleBrushProperty = DependencyProperty.Register("FloatPanelTileRectangleBrush", typeof(Brush), typeof(RibbonTheme), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// The wrapper adds nothing beyond the cast; setting the property through SetValue on
        /// FloatPanelTileRectangleBrushProperty gives the same result.
        /// </summary>
        public Brush FloatPanelTileRectangleBrush
        {
            get { return (Brush)GetValue(FloatPanelTileRectangleBrushProperty); }
            set { SetValue(FloatPanelTileRectangleBrushProperty, value); }
        }

        /// <summary>
        /// Fill and border brushes of the drop indicator are separate properties, and neither falls
        /// back to the other when left null.
        /// </summary>
        public static readonly DependencyProperty DropIndicatorFillBrushProperty = DependencyProperty.Register("DropIndicatorFillBrush", typeof(Brush), typeof(RibbonTheme), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public Brush DropIndicatorFillBrush
        {
            get { return (Brush)GetValue(DropIndicatorFillBrushProperty); }
            set { SetValue(DropIndicatorFillBrushProperty, value); }
        }

        public static readonly DependencyProperty DropIndicatorBorderBrushProperty = DependencyProperty.Register("DropIndicatorBorderBrush", typeof(Brush), typeof(RibbonTheme), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public Brush DropIndicatorBorderBrush
        {
            get { return (Brush)GetValue(DropIndicatorBorderBrushProperty); }
            set { SetValue(DropIndicatorBorderBrushProperty, value); }
        }

        public static readonly DependencyProperty ToolTipBackgroundBrushProperty = DependencyProperty.Register("ToolTipBackgroundBrush", typeof(Brush), typeof(RibbonTheme), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public Brush ToolTipBackgroundBrush
        {
            get { return (Brush)GetValue(ToolTipBackgroundBrushProperty); }
            set { SetValue(ToolTipBackgroundBrushProperty, value); }
        }

        public static readonly DependencyProperty ToolTipTextForegroundProperty = DependencyProperty.Register("ToolTipTextForeground", typeof(Brush), typeof(RibbonTheme), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public Brush ToolTipTextForeground
        {
            get { return (Brush)GetValue(ToolTipTextForegroundProperty); }
            set { SetValue(ToolTipTextForegroundProperty, value); }
        }

        /// <summary>
        /// Unlike the brushes, image properties go through Register&lt;T&gt;, so their default is
        /// the image resource resolved by name when the type initializes rather than null; a value
        /// set on an instance overrides it, and ClearValue brings the resource default back.
        /// </summary>
        public static readonly DependencyProperty MinimizeDownImageProperty = Register<ImageSource>("MinimizeDownImage", "RibbonMinimizeDownIcon");
        public ImageSource MinimizeDownImage
        {
            get { return (ImageSource)GetValue(MinimizeDownImageProperty); }
            set { SetValue(MinimizeDownImageProperty, value); }
        }

        public static readonly DependencyProperty MinimizeUpImageProperty = Register<ImageSource>("MinimizeUpImage", "RibbonMinimizeUpIcon");
        public ImageSource MinimizeUpImage
        {
            get { return (ImageSource)GetValue(MinimizeUpImageProperty); }
            set { SetValue(MinimizeUpImageProperty, value); }
        }

        public static readonly DependencyProperty PanelPinImageProperty = Register<ImageSource>("PanelPinImage", "RibbonPinIcon");
        public ImageSource PanelPinImage
        {
            get { return (ImageSource)GetValue(PanelPinImageProperty); }
            set { SetValue(PanelPinImageProperty, value); }
        }

        public static readonly DependencyProperty PanelUnpinImageProperty = Register<ImageSource>("PanelUnpinImage", "RibbonUnpinIcon");
        public ImageSource PanelUnpinImage
        {
            get { return (ImageSource)GetValue(PanelUnpinImageProperty); }
            set { SetValue(PanelUnpinImageProperty, value); }
        }

        /// <summary>
        /// Registered apart from PanelPinImage and PanelUnpinImage with its own resource name, so
        /// slim and regular panels can show different pin icons.
        /// </summary>
        public static readonly DependencyProperty SlimPanelPinImageProperty = Register<ImageSource>("SlimPanelPinImage", "SlimRibbonPinIcon");
        public ImageSource SlimPanelPinImage
        {
            get { return (ImageSource)GetValue(SlimPanelPinImageProperty); }
            set { SetValue(SlimPanelPinImageProperty, value); }
        }

        public static readonly DependencyProperty SlimPanelUnpinImageProperty = Register<ImageSource>("SlimPanelUnpinImage", "SlimRibbonUnpinIcon");
        public ImageSource SlimPanelUnpinImage
        {
            get { return (ImageSource)GetValue(SlimPanelUnpinImageProperty); }
            set { SetValue(SlimPanelUnpinImageProperty, value); }
        }

        public static readonly DependencyProperty PersonalVipImageProperty = Register<ImageSource>("PersonalVipImage", "PersonalVipImageIcon");
        public ImageSource PersonalVipImage
        {
            get { return (ImageSource)GetValue(PersonalVipImageProperty); }
            set { SetValue(PersonalVipImageProperty, value); }
        }

        public static readonly DependencyProperty TabBarBorderProperty = DependencyProperty.Register("TabBarBorder", typeof(Brush), typeof(RibbonTheme), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// The DefaultValue attribute only tells designers and serializers that null is the unset
        /// value; the dependency property's actual default comes from the registration above.
        /// </summary>
        [System.ComponentModel.DefaultValue(null)]
        public Brush TabBarBorder
        {
            get { return (Brush)GetValue(TabBarBorderProperty); }
            set { SetValue(TabBarBorderProperty, value); }
        }

        public static readonly DependencyProperty TabBarBackgroundProperty = DependencyProperty.Register("TabBarBackground", typeof(Brush), typeof(RibbonTheme), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        [System.ComponentModel.DefaultValue(null)]
        public Brush TabBarBackground
        {
            get { return (Brush)GetValue(TabBarBackgroundProperty); }
            set { SetValue(TabBarBackgroundProperty, value); }
        }

        public static readonly DependencyProperty TabBarBackgroundFloatingProperty = DependencyProperty.Register("TabBarBackgroundFloating", typeof(Brush), typeof(RibbonTheme), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        [System.ComponentModel.DefaultValue(null)]
        public Brush TabBarBackgroundFloating
        {
            get { return (Brush)GetValue(TabBarBackgroundFloatingProperty); }
            set { SetValue(TabBarBackgroundFloatingProperty, value); }
        }

        public static readonly DependencyProperty PanelBarBackgroundProperty = DependencyProperty.Register("PanelBarBackground", typeof(Brush), typeof(RibbonTheme), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        [System.ComponentModel.DefaultValue(null)]
        public Brush PanelBarBackground
        {
            get { return (Brush)GetValue(PanelBarBackgroundProperty); }
            set { SetValue(PanelBarBackgroundProperty, value); }
        }

        public static readonly DependencyProperty PanelOuterBorderProperty = DependencyProperty.Register("PanelOuterBorder", typeof(Brush), typeof(RibbonTheme), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        [System.ComponentModel.DefaultValue(null)]
        public Brush PanelOuterBorder
        {
            get { return (Brush)GetValue(PanelOuterBorderProperty); }
            set { SetValue(PanelOuterBorderProperty, value); }
        }

        public static readonly DependencyProperty MinimizeButtonArrowBrushProperty = DependencyProperty.Register("MinimizeButtonArrowBrush", typeof(Brush), typeof(RibbonTheme), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        [System.ComponentModel.DefaultValue(null)]
        public Brush MinimizeButtonArrowBrush
        {
            get { return (Brush)GetValue(MinimizeButtonArrowBrushProperty); }
            set { SetValue(MinimizeButtonArrowBrushProperty, value); }
        }

        /// <summary>
        /// Registered with a null default, so readers can see null before a theme assigns a
        /// TabTheme, even though the setter below refuses null.
        /// </summary>
        public static readonly DependencyProperty MainTabProperty = DependencyProperty.Register("MainTab", typeof(TabTheme), typeof(RibbonTheme), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        [System.ComponentModel.DefaultValue(null)]
        public TabTheme MainTab
        {
            get { return (TabTheme)GetValue(MainTabProperty); }
            set
            {
                // Null is refused only on this CLR path; calling SetValue or ClearValue on
                // MainTabProperty directly skips this check.
                if (value == null)
                    throw new ArgumentNullException("value");

                SetValue(MainTabProperty, value);
            }
        }

        public static readonly DependencyProperty ItemStyleProperty = DependencyProperty.Register("ItemStyle", typeof(RibbonItemStyle), typeof(RibbonTheme), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        [System.ComponentModel.DefaultValue(null)]
        public RibbonItemStyle ItemStyle
        {
            get { return (RibbonItemStyle)GetValue(ItemStyleProperty); }
            set
            {
                // Same rule as MainTab: null is refused here, but ItemStyleProperty itself
                // defaults to null and a direct SetValue is not checked.
                if (value == null)
                    throw new ArgumentNullException("value");

                this.SetValue(ItemStyleProperty, value);
            }
        }

        /// <summary>
        /// Idle and highlight brushes for the overflow arrow are unrelated properties; setting one
        /// leaves the other null unless a theme sets both.
        /// </summary>
        public static readonly DependencyProperty TabOverflowArrowIdleBrushProperty = DependencyProperty.Register("TabOverflowArrowIdleBrush", typeof(Brush), typeof(RibbonTheme), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        [System.ComponentModel.DefaultValue(null)]
        public Brush TabOverflowArrowIdleBrush
        {
            get { return (Brush)GetValue(TabOverflowArrowIdleBrushProperty); }
            set { SetValue(TabOverflowArrowIdleBrushProperty, value); }
        }

        public static readonly DependencyProperty TabOverflowArrowHighlightBrushProperty = DependencyProperty.Register("TabOverflowArrowHighlightBrush", typeof(Brush), typeof(RibbonTheme), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        [System.ComponentModel.DefaultValue(null)]
        public Brush TabOverflowArrowHighlightBrush
        {
            get { return (Brush)GetValue(TabOverflowArrowHighlightBrushProperty); }
            set { SetValue(TabOverflowArrowHighlightBrushProperty, value); }
        }

        /// <summary>
        /// The four floating-panel images below each take their own resource name; these are only
        /// defaults, so a theme can replace any one without touching the others.
        /// </summary>
        public static readonly DependencyProperty FloatPanelReturnToRibbonImageProperty = Register<ImageSource>("FloatPanelReturnToRibbonImage", "FloatPanelReturnToRibbonIcon");
        public ImageSource FloatPanelReturnToRibbonImage
        {
            get { return (ImageSource)GetValue(FloatPanelReturnToRibbonImageProperty); }
            set { SetValue(FloatPanelReturnToRibbonImageProperty, value); }
        }

        public static readonly DependencyProperty FloatPanelSwitchOrientationImageProperty = Register<ImageSource>("FloatPanelSwitchOrientationImage", "FloatPanelSwitchOrientationIcon");
        public ImageSource FloatPanelSwitchOrientationImage
        {
            get { return (ImageSource)GetValue(FloatPanelSwitchOrientationImageProperty); }
            set { SetValue(FloatPanelSwitchOrientationImageProperty, value); }
        }

        public static readonly DependencyProperty FloatPanelCollapsePanelImageProperty = Register<ImageSource>("FloatPanelCollapsePanelImage", "FloatPanelCollapsePanelIcon");
        public ImageSource FloatPanelCollapsePanelImage
        {
            get { return (ImageSource)GetValue(FloatPanelCollapsePanelImageProperty); }
            set { SetValue(FloatPanelCollapsePanelImageProperty, value); }
        }

        public static readonly DependencyProperty FloatPanelUncollapsePanelImageProperty = Register<ImageSource>("FloatPanelUncollapsePanelImage", "FloatPanelUncollapsePanelIcon");
        public ImageSource FloatPanelUncollapsePanelImage
        {
            get { return (ImageSource)GetValue(FloatPanelUncollapsePanelImageProperty); }
            set { SetValue(FloatPanelUncollapsePanelImageProperty, value); }
        }

        /// <summary>
        /// Builds metadata whose default is the result of
        /// ComponentManager.Resource&lt;T&gt;(resource); since every call runs from a static field
        /// initializer, the lookup happens once, when RibbonTheme is first used, and that one
        /// object becomes the default for all instances. If the lookup throws, the error surfaces
        /// as a TypeInitializationException on first use of the type. T becomes the registered
        /// property type, so it must match the wrapper's cast, which is ImageSource for every
        /// current use. The options parameter defaults to AffectsRender, the same flag the brush
        /// registrations pass.
        /// </summary>
        static DependencyProperty Register<T>(string name, string resource, FrameworkPropertyMetadataOptions options = FrameworkPropertyMetadataOptions.AffectsRender)
        {
            var metadata =
                new FrameworkPropertyMetadata(ComponentManager.Resource<T>(resource), options);

            // DependencyProperty.Register throws if the same name is registered twice for
            // RibbonTheme, so each call needs a distinct name.
            return DependencyProperty.Register(name, typeof(T), typeof(RibbonTheme), metadata);
        }

        /// <summary>
        /// Freezable calls this when cloning, so Clone and CloneCurrentValue produce RibbonTheme
        /// copies into which the property values are then copied; a subclass that does not override
        /// it would clone as a plain RibbonTheme.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new RibbonTheme();
        }
    }
}
