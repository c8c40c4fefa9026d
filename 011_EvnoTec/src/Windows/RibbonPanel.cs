/*
 * Models one ribbon panel as named values kept in the PanelDataMgd base, exposed as
 * change-notifying properties that WPF views can bind to. Most setters follow one pattern: compare
 * with the stored value, return early if equal, store, then raise PropertyChanged, so listeners
 * hear only real changes. Some setters also reach the owning RibbonTab and RibbonControl, or
 * signal the slide-out through short true-then-false flag pulses. Per-panel layout is saved to and
 * restored from an XmlFiler, and a static table keyed by cookie holds the same floating state for
 * contextual panels. Cookies name the panel and its items so they can be found again and so host
 * events can be routed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using EvnoTec.Internal.Windows;
using EvnoTec.Private.Windows;

namespace EvnoTec.Windows;

/// <summary>
/// XAML content placed directly inside a RibbonPanel element is assigned to Source.
/// </summary>
[ContentProperty("Source")]
[PublicApi]
public class RibbonPanel : PanelDataMgd, ICloneable, IRibbonContentUid, IRibbonAutomation, INotifyPropertyChanged
{
  /// <summary>
  /// These strings are the names passed to NotifyPropertyChanged, so listeners can compare against
  /// them. IsDropIndicator, IsFloating, Tab and the two slide-out flags raise literal names
  /// instead.
  /// </summary>
  public static readonly string SourceIdPropertyName = "SourceId";
  [PublicApi] public static readonly string SourcePropertyName = "Source";

  [PublicApi] public static readonly string IsVisiblePropertyName = "IsVisible";
  [PublicApi] public static readonly string IsEnabledPropertyName = "IsEnabled";
  public static readonly string IsCollapsedPropertyName = "IsCollapsed";
  public static readonly string CollapsedPanelImagePropertyName = "CollapsedPanelImage";
  public static readonly string ResizeStylePropertyName = "ResizeStyle";
  public static readonly string AnimationModePropertyName = "AnimationMode";
  public static readonly string IsAnonymousPropertyName = "IsAnonymous";
  public static readonly string IsPinnedPropertyName = "IsPinned";
  public static readonly string InitialFloatingLocationPropertyName = "InitialFloatingLocation";
  [PublicApi] public static readonly string FloatingOrientationPropertyName = "FloatingOrientation";
  public static readonly string CanToggleOrientationPropertyName = "CanToggleOrientation";
  public static readonly string FloatingGroupPropertyName = "FloatingGroup";
  public static readonly string FloatingOrderPropertyName = "FloatingOrder";
  public static readonly string CustomPanelBackgroundPropertyName = "CustomPanelBackground";
  public static readonly string CustomSlideOutPanelBackgroundPropertyName = "CustomSlideOutPanelBackground";
  public static readonly string CustomPanelTitleBarBackgroundPropertyName = "CustomPanelTitleBarBackground";
  [PublicApi] public static readonly string HighlightPanelTitleBarPropertyName = "HighlightPanelTitleBar";
  [PublicApi] public static readonly string HighlightWhenCollapsedPropertyName = "HighlightWhenCollapsed";
  [PublicApi] public static readonly string IsContextualTabThemeIgnoredPropertyName = "IsContextualTabThemeIgnored";
  public static readonly string FloatingPanelCollapsedModePropertyName = "FloatingPanelCollapsedMode";
  /// <summary>
  /// One table shared by every RibbonPanel, keyed by panel cookie. It holds saved floating layout
  /// for contextual panels. ApplyFloatingContextualPanelConfigs and SetContextualPanelConfig fill
  /// it, and CaptureFloatingContextualPanelConfigs writes it out.
  /// </summary>
  private static Dictionary<string, RibbonPanelConfig> mContextualPanelConfigs = new();

  /// <summary>
  /// Reads and writes storage directly and raises no PropertyChanged, unlike most properties here.
  /// </summary>
  public string UID
  {
    get => Str["Panel_msUid"];
    set => Str["Panel_msUid"] = value;
  }
  [DefaultValue(null)]
  public string SourceId
  {
    get => Str["Panel_msSourceId"];
    set
    {
      if (Str["Panel_msSourceId"] == value)
        return;

      Str["Panel_msSourceId"] = value;
      NotifyPropertyChanged(SourceIdPropertyName);
    }
  }
  [DefaultValue(null)]
  [PublicApi]
  public RibbonPanelSource Source
  {
    get => ValueForRibbonPanelSource["Panel_mSource"];
    set
    {
      if (ValueForRibbonPanelSource["Panel_mSource"] == value)
        return;

      ValueForRibbonPanelSource["Panel_mSource"] = value;
      // The check runs on the newly stored source. If a pinned panel gets a source with no
      // slide-out rows, it is unpinned and its slide-out closed before listeners hear about the
      // new Source.
      if (IsPinned && !ValueForRibbonPanelSource["Panel_mSource"].HasSlideOutPanelRows)
        UnpinAndCloseSlideOut();

      NotifyPropertyChanged(SourcePropertyName);
    }
  }
  [DefaultValue(null)]
  public Brush CustomPanelBackground
  {
    get => ValueForBrush["Panel_mCustomPanelBackground"];
    set
    {
      if (ValueForBrush["Panel_mCustomPanelBackground"] == value)
        return;

      ValueForBrush["Panel_mCustomPanelBackground"] = value;
      NotifyPropertyChanged(CustomPanelBackgroundPropertyName);
    }
  }
  [DefaultValue(null)]
  public Brush CustomSlideOutPanelBackground
  {
    get => ValueForBrush["Panel_mCustomSlideOutPanelBackground"];
    set
    {
      if (ValueForBrush["Panel_mCustomSlideOutPanelBackground"] == value)
        return;

      ValueForBrush["Panel_mCustomSlideOutPanelBackground"] = value;
      NotifyPropertyChanged(CustomSlideOutPanelBackgroundPropertyName);
    }
  }
  [DefaultValue(null)]
  public Brush CustomPanelTitleBarBackground
  {
    get => ValueForBrush["Panel_mCustomPanelTitleBarBackground"];
    set
    {
      if (ValueForBrush["Panel_mCustomPanelTitleBarBackground"] == value)
        return;

      ValueForBrush["Panel_mCustomPanelTitleBarBackground"] = value;
      NotifyPropertyChanged(CustomPanelTitleBarBackgroundPropertyName);
    }
  }
  [DefaultValue(false)]
  [PublicApi]
  public bool HighlightPanelTitleBar
  {
    get => ValueForBoolean["Panel_mHighlightPanelTitleBar"];
    set
    {
      if (ValueForBoolean["Panel_mHighlightPanelTitleBar"] == value)
        return;

      ValueForBoolean["Panel_mHighlightPanelTitleBar"] = value;
      NotifyPropertyChanged(HighlightPanelTitleBarPropertyName);
    }
  }
  [DefaultValue(false)]
  [PublicApi]
  public bool HighlightWhenCollapsed
  {
    get => ValueForBoolean["Panel_mHighlightWhenCollapsed"];
    set
    {
      if (ValueForBoolean["Panel_mHighlightWhenCollapsed"] == value)
        return;

      ValueForBoolean["Panel_mHighlightWhenCollapsed"] = value;
      NotifyPropertyChanged(HighlightWhenCollapsedPropertyName);
    }
  }
  [DefaultValue(true)]
  [PublicApi]
  public bool IsVisible
  {
    get => ValueForBoolean["Panel_mbIsVisible"];
    set
    {
      if (ValueForBoolean["Panel_mbIsVisible"] == value)
        return;

      ValueForBoolean["Panel_mbIsVisible"] = value;
      // Hiding a pinned panel also unpins it, which pulses SlideOutMustCloseNow first.
      // IsVisibleChanged then fires before the PropertyChanged for IsVisible.
      if (!ValueForBoolean["Panel_mbIsVisible"] && IsPinned)
        UnpinAndCloseSlideOut();

      IsVisibleChanged?.Invoke(this, EventArgs.Empty);
      NotifyPropertyChanged(IsVisiblePropertyName);
    }
  }
  [DefaultValue(true)]
  [PublicApi]
  public bool IsEnabled
  {
    get => ValueForBoolean["Panel_mbIsEnabled"];
    set
    {
      if (ValueForBoolean["Panel_mbIsEnabled"] == value)
        return;

      ValueForBoolean["Panel_mbIsEnabled"] = value;
      NotifyPropertyChanged(IsEnabledPropertyName);
    }
  }
  [DefaultValue(false)]
  public bool IsCollapsed
  {
    get => ValueForBoolean["Panel_mbIsCollapsed"];
    set
    {
      if (ValueForBoolean["Panel_mbIsCollapsed"] == value)
        return;

      ValueForBoolean["Panel_mbIsCollapsed"] = value;
      NotifyPropertyChanged(IsCollapsedPropertyName);
    }
  }
  [TypeConverter(typeof(RibbonImageSourceConverter))]
  [DefaultValue(null)]
  public ImageSource CollapsedPanelImage
  {
    // Returns the loaded large image of the stored RibbonImageSource, or null when none is stored.
    get => ValueForRibbonImageSource["Panel_mCollapsedPanelImage"]?.LoadedLargeImage;
    set
    {
      // The stored RibbonImageSource itself is compared, not its large image, so only passing that
      // same instance back returns early.
      if (ValueForRibbonImageSource["Panel_mCollapsedPanelImage"] == value)
        return;

      // Only one RibbonImageSource is kept. A RibbonImageSource value is merged into the existing
      // one, or stored if there is none. A plain ImageSource replaces only LargeImage, and null
      // resets the large image but keeps the object. Every case that gets past the equality check
      // raises the notification.
      if (value != null)
      {
        if (value is RibbonImageSource imageSource)
        {
          if (ValueForRibbonImageSource["Panel_mCollapsedPanelImage"] != null)
            ValueForRibbonImageSource["Panel_mCollapsedPanelImage"].MergeLargeImage(imageSource);
          else
            ValueForRibbonImageSource["Panel_mCollapsedPanelImage"] = imageSource;
        }
        else if (ValueForRibbonImageSource["Panel_mCollapsedPanelImage"] != null)
          ValueForRibbonImageSource["Panel_mCollapsedPanelImage"].LargeImage = value;
        else
          ValueForRibbonImageSource["Panel_mCollapsedPanelImage"] = new RibbonImageSource { LargeImage = value };
      }
      else
        ValueForRibbonImageSource["Panel_mCollapsedPanelImage"]?.ResetLargeImage();

      NotifyPropertyChanged(CollapsedPanelImagePropertyName);
    }
  }
  [DefaultValue(RibbonResizeStyles.None)]
  public RibbonResizeStyles ResizeStyle
  {
    get => ValueForRibbonResizeStyles["Panel_mnResizeStyle"];
    set
    {
      if (ValueForRibbonResizeStyles["Panel_mnResizeStyle"] == value)
        return;

      ValueForRibbonResizeStyles["Panel_mnResizeStyle"] = value;
      NotifyPropertyChanged(ResizeStylePropertyName);
    }
  }
  /// <summary>
  /// The five priority properties store plain ints and raise no change notification. The
  /// constructor seeds each with 100, matching its DefaultValue.
  /// </summary>
  [DefaultValue(100)]
  public int ResizeItemWidthPriority
  {
    get => ValueForInt32["Panel_mnResizeItemWidthPriority"];
    set => ValueForInt32["Panel_mnResizeItemWidthPriority"] = value;
  }
  [DefaultValue(100)]
  public int HideTextPriority
  {
    get => ValueForInt32["Panel_mnHideTextPriority"];
    set => ValueForInt32["Panel_mnHideTextPriority"] = value;
  }
  [DefaultValue(100)]
  public int ChangeImageSizePriority
  {
    get => ValueForInt32["Panel_mnChangeImageSizePriority"];
    set => ValueForInt32["Panel_mnChangeImageSizePriority"] = value;
  }
  [DefaultValue(100)]
  public int CollapseItemPriority
  {
    get => ValueForInt32["Panel_mnCollapseItemPriority"];
    set => ValueForInt32["Panel_mnCollapseItemPriority"] = value;
  }
  [DefaultValue(100)]
  public int CollapsePanelPriority
  {
    get => ValueForInt32["Panel_mnCollapsePanelPriority"];
    set => ValueForInt32["Panel_mnCollapsePanelPriority"] = value;
  }
  public bool IsDropIndicator
  {
    get => ValueForBoolean["Panel_mbShowAsDropIndicator"];
    set
    {
      if (ValueForBoolean["Panel_mbShowAsDropIndicator"] == value)
        return;

      ValueForBoolean["Panel_mbShowAsDropIndicator"] = value;
      NotifyPropertyChanged("IsDropIndicator");
    }
  }
  [DefaultValue(RibbonPanelAnimationMode.None)]
  public RibbonPanelAnimationMode AnimationMode
  {
    get => ValueForRibbonPanelAnimationMode["Panel_mnAnimationMode"];
    set
    {
      if (ValueForRibbonPanelAnimationMode["Panel_mnAnimationMode"] == value)
        return;

      ValueForRibbonPanelAnimationMode["Panel_mnAnimationMode"] = value;
      NotifyPropertyChanged(AnimationModePropertyName);
    }
  }
  [DefaultValue(false)]
  public bool IsAnonymous
  {
    // A spacer source makes the panel anonymous whatever the stored flag says. The setter changes
    // only the flag, so setting false on a spacer panel still reads true.
    get => Source is RibbonPanelSpacer || ValueForBoolean["Panel_mbIsAnonymous"];
    set
    {
      if (ValueForBoolean["Panel_mbIsAnonymous"] == value)
        return;

      ValueForBoolean["Panel_mbIsAnonymous"] = value;
      NotifyPropertyChanged(IsAnonymousPropertyName);
    }
  }
  [DefaultValue(false)]
  public bool IsPinned
  {
    get => ValueForBoolean["Panel_mbIsPinned"];
    set
    {
      if (ValueForBoolean["Panel_mbIsPinned"] == value)
        return;

      // Pinning pulses SlideOutMustOpenNow true then false, raising two PropertyChanged events
      // before IsPinned is stored and announced. A listener must act on the true notification,
      // because the flag is already false afterwards. Unpinning through this setter does not pulse
      // the close flag; UnpinAndCloseSlideOut does.
      if (value)
      {
        SlideOutMustOpenNow = true;
        SlideOutMustOpenNow = false;
      }

      ValueForBoolean["Panel_mbIsPinned"] = value;
      NotifyPropertyChanged(IsPinnedPropertyName);
    }
  }
  [DefaultValue(false)]
  public bool IsFloating
  {
    get => ValueForBoolean["Panel_mbIsFloating"];
    set
    {
      if (ValueForBoolean["Panel_mbIsFloating"] == value)
        return;

      // Leaving floating resets FloatingPanelCollapsedMode to None first, so that notification
      // fires while IsFloating still reads true.
      if (!value)
        FloatingPanelCollapsedMode = RibbonAutoHideMode.None;

      ValueForBoolean["Panel_mbIsFloating"] = value;
      // After the flag is stored, refreshes run in this order: the ribbon control rebuilds merged
      // contextual panels, then floating panels, then the tab updates its docked panels. A panel
      // with no Tab refreshes nothing, and the ribbon-level updates are skipped when RibbonControl
      // is unset.
      var tab = Tab;
      if (tab != null)
      {
        if (RibbonControl != null)
        {
          RibbonControl.UpdateMergedContextualPanels();
          RibbonControl.UpdateFloatingPanels();
        }

        tab.UpdateDockedPanels();
      }

      NotifyPropertyChanged("IsFloating");
    }
  }
  [DefaultValue("0,0")]
  public Point InitialFloatingLocation
  {
    get => ValueForPoint["Panel_mInitialFloatingLocation"];
    set
    {
      if (ValueForPoint["Panel_mInitialFloatingLocation"] == value)
        return;

      ValueForPoint["Panel_mInitialFloatingLocation"] = value;
      NotifyPropertyChanged(InitialFloatingLocationPropertyName);
    }
  }
  [PublicApi]
  [DefaultValue(Orientation.Vertical)]
  public Orientation FloatingOrientation
  {
    get => ValueForOrientation["Panel_mnFloatingOrientation"];
    set
    {
      if (ValueForOrientation["Panel_mnFloatingOrientation"] == value)
        return;

      ValueForOrientation["Panel_mnFloatingOrientation"] = value;
      NotifyPropertyChanged(FloatingOrientationPropertyName);
    }
  }
  [DefaultValue(true)]
  public bool CanToggleOrientation
  {
    get => ValueForBoolean["Panel_mbCanToggleOrientation"];
    set
    {
      if (ValueForBoolean["Panel_mbCanToggleOrientation"] == value)
        return;

      ValueForBoolean["Panel_mbCanToggleOrientation"] = value;
      NotifyPropertyChanged(CanToggleOrientationPropertyName);
    }
  }

  /// <summary>
  /// Settable only inside the assembly. Together with RibbonControl it decides whether changes to
  /// IsFloating, FloatingGroup and FloatingOrder refresh layout.
  /// </summary>
  public RibbonTab Tab
  {
    get => ValueForRibbonTab["Panel_mTab"];
    internal set
    {
      if (ValueForRibbonTab["Panel_mTab"] == value)
        return;

      ValueForRibbonTab["Panel_mTab"] = value;
      NotifyPropertyChanged("Tab");
    }
  }
  /// <summary>
  /// Unlike Tab, assigning RibbonControl raises no PropertyChanged.
  /// </summary>
  public RibbonControl RibbonControl
  {
    get => ValueForRibbonControl["Panel_mRibbonControl"];
    set => ValueForRibbonControl["Panel_mRibbonControl"] = value;
  }

  public event PropertyChangedEventHandler PropertyChanged;
  public event EventHandler<HostEventArgs> HostEvent;
  public event EventHandler IsVisibleChanged;

  [DefaultValue("")]
  [PublicApi]
  public string Id { get => ""; set { } }

  [DefaultValue("")]
  public string AutomationName { get => ""; }

  internal bool IsContextualPanel
  {
    // True only when the panel belongs to a tab and that tab is contextual.
    get => Tab != null && Tab.IsContextualTab;
  }

  [DefaultValue(false)]
  public bool IsContextualTabThemeIgnored
  {
    get => ValueForBoolean["Panel_mIsContextualTabThemeIgnored"];
    set
    {
      if (ValueForBoolean["Panel_mIsContextualTabThemeIgnored"] == value)
        return;

      ValueForBoolean["Panel_mIsContextualTabThemeIgnored"] = value;
      NotifyPropertyChanged(IsContextualTabThemeIgnoredPropertyName);
    }
  }

  [DefaultValue(RibbonAutoHideMode.None)]
  public RibbonAutoHideMode FloatingPanelCollapsedMode
  {
    get => ValueForRibbonAutoHideMode["Panel_mFloatingPanelCollapsedMode"];
    set
    {
      if (ValueForRibbonAutoHideMode["Panel_mFloatingPanelCollapsedMode"] == value)
        return;

      ValueForRibbonAutoHideMode["Panel_mFloatingPanelCollapsedMode"] = value;
      NotifyPropertyChanged(FloatingPanelCollapsedModePropertyName);
    }
  }

  public int FloatingGroup
  {
    get => ValueForInt32["Panel_mnFloatingGroup"];
    set
    {
      if (ValueForInt32["Panel_mnFloatingGroup"] == value)
        return;

      // Floating panels are rebuilt before listeners are notified. With no RibbonControl, only the
      // notification happens. FloatingOrder below works the same way.
      ValueForInt32["Panel_mnFloatingGroup"] = value;
      RibbonControl?.UpdateFloatingPanels();
      NotifyPropertyChanged(FloatingGroupPropertyName);
    }
  }

  public int FloatingOrder
  {
    get => ValueForInt32["Panel_mnFloatingOrder"];
    set
    {
      if (ValueForInt32["Panel_mnFloatingOrder"] == value)
        return;

      ValueForInt32["Panel_mnFloatingOrder"] = value;
      RibbonControl?.UpdateFloatingPanels();
      NotifyPropertyChanged(FloatingOrderPropertyName);
    }
  }

  internal RibbonPanelFrame FloatingFrame
  {
    // The panel's own frame wins, otherwise the parent collection's frame is used, and the result
    // is null when neither is set. Assigning null brings the fallback back.
    get => ValueForRibbonPanelFrame["Panel_mFloatingFrame"] ?? ValueForRibbonPanelDraggableCollection["Panel_mParentCollection"]?.FloatingFrame;
    set
    {
      ValueForRibbonPanelFrame["Panel_mFloatingFrame"] = value;
    }
  }

  internal RibbonPanelDraggableCollection ParentCollection
  {
    get => ValueForRibbonPanelDraggableCollection["Panel_mParentCollection"];
    set => ValueForRibbonPanelDraggableCollection["Panel_mParentCollection"] = value;
  }

  internal bool IsMergedContextualPanel
  {
    get
    {
      var tab = Tab;
      // Both flags on the tab must hold; a panel with no tab is never merged.
      return (tab == null) ? false : (tab.IsContextualTab && tab.IsMergedContextualTab);
    }
  }

  /// <summary>
  /// This flag and SlideOutMustCloseNow are set only in true-then-false pulses, by IsPinned and
  /// UnpinAndCloseSlideOut. Their value means something only inside the PropertyChanged handler for
  /// the true step.
  /// </summary>
  internal bool SlideOutMustOpenNow
  {
    get => ValueForBoolean["Panel_mbSlideOutMustOpenNow"];
    private set
    {
      if (ValueForBoolean["Panel_mbSlideOutMustOpenNow"] == value)
        return;

      ValueForBoolean["Panel_mbSlideOutMustOpenNow"] = value;
      NotifyPropertyChanged("SlideOutMustOpenNow");
    }
  }

  internal bool SlideOutMustCloseNow
  {
    get => ValueForBoolean["Panel_mbSlideOutMustCloseNow"];
    private set
    {
      if (ValueForBoolean["Panel_mbSlideOutMustCloseNow"] == value)
        return;

      ValueForBoolean["Panel_mbSlideOutMustCloseNow"] = value;
      NotifyPropertyChanged("SlideOutMustCloseNow");
    }
  }

  [DefaultValue(false)]
  public bool IsPersonalVipVisible => Source is { IsPersonalVipVisible: true };

  public bool IsPanelsHaveVip
  {
    get
    {
      // Scans every panel of this panel's tab, this one included, over a copied list. The result
      // is false when there is no tab or the tab has no panels.
      if (Tab is { Panels.Count: > 0 } && Tab.Panels.ToList().Any(x => x.IsPersonalVipVisible))
        return true;
      return false;
    }
  }

  public string Cookie
  {
    get
    {
      // The ComponentManager cookie takes precedence. Only when it is null and a Source exists is
      // a cookie built from the source's Id, Title and Name under a "Panel" prefix; otherwise null
      // is returned.
      string cookie = ComponentManager.GenerateCookie(this);
      if (cookie == null && Source != null)
        return RibbonUtil.FormatCookie("Panel", Source.Id, Source.Title, Source.Name);

      return cookie;
    }
  }

  /// <summary>
  /// Seeds the stored values whose DefaultValue is true or 100, so the stored state matches the
  /// declared defaults.
  /// </summary>
  public RibbonPanel()
  {
    ValueForBoolean["Panel_mbCanToggleOrientation"] = true;
    ValueForBoolean["Panel_mbIsEnabled"] = true;
    ValueForBoolean["Panel_mbIsVisible"] = true;

    ValueForInt32["Panel_mnResizeItemWidthPriority"] = 100;
    ValueForInt32["Panel_mnHideTextPriority"] = 100;
    ValueForInt32["Panel_mnChangeImageSizePriority"] = 100;
    ValueForInt32["Panel_mnCollapseItemPriority"] = 100;
    ValueForInt32["Panel_mnCollapsePanelPriority"] = 100;
  }

  public RibbonPanel Clone()
  {
    // Typed wrapper over the explicit ICloneable.Clone below.
    return (RibbonPanel)((ICloneable)this).Clone();
  }

  public void CopyFrom(RibbonPanel source)
  {
    // Values are copied through the public setters, so each one raises PropertyChanged and runs
    // the same side effects; copying IsFloating, for example, refreshes the tab. IsPinned is
    // copied before Source, so if the copied source has no slide-out rows, the Source setter
    // unpins again. Tab, RibbonControl, ParentCollection, IsEnabled, AnimationMode, the priorities
    // and the custom brushes are not copied.
    IsPinned = source.IsPinned;
    IsFloating = source.IsFloating;
    FloatingGroup = source.FloatingGroup;
    FloatingOrder = source.FloatingOrder;
    InitialFloatingLocation = source.InitialFloatingLocation;
    FloatingOrientation = source.FloatingOrientation;
    CanToggleOrientation = source.CanToggleOrientation;

    Source = source.Source;
    SourceId = source.SourceId;
    IsVisible = source.IsVisible;
    IsCollapsed = source.IsCollapsed;
    CollapsedPanelImage = source.CollapsedPanelImage;
    ResizeStyle = source.ResizeStyle;

    IsContextualTabThemeIgnored = source.IsContextualTabThemeIgnored;
    HighlightPanelTitleBar = source.HighlightPanelTitleBar;
    HighlightWhenCollapsed = source.HighlightWhenCollapsed;
    FloatingPanelCollapsedMode = source.FloatingPanelCollapsedMode;
  }

  /// <summary>
  /// Hook for subclasses. It runs first in RaiseHostEvent, before HostEvent subscribers and the
  /// Source, and can end the chain by marking the event handled when StopIfHandled is set.
  /// </summary>
  protected virtual void OnHostEvent(HostEventArgs e)
  {
  }

  protected internal void NotifyPropertyChanged(string propertyName)
  {
    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
  }

  [PublicApi]
  public RibbonItem FindItem(string id)
  {
    return FindItem(id, false);
  }

  [PublicApi]
  public RibbonItem FindItem(string id, bool searchSubItems)
  {
    // A null id throws even when there is no Source. Otherwise the result is null when Source is
    // null.
    if (id == null)
      throw new ArgumentNullException("id");

    return Source?.FindItem(id, searchSubItems);
  }

  internal void ApplyState(XmlFiler filer)
  {
    // Each variable is reused across reads. A property changes only when its key was read, so keys
    // missing from the XML leave current values untouched.
    bool value = false;
    if (filer.ReadBoolean("IsVisible", ref value))
      IsVisible = value;
    int value2 = 0;
    if (filer.ReadInt("FloatingGroup", ref value2))
      FloatingGroup = value2;
    if (filer.ReadInt("FloatingOrder", ref value2))
      FloatingOrder = value2;
    string value3 = null;
    // Enum.Parse throws ArgumentException when the stored text names no Orientation member.
    if (filer.ReadString("FloatingOrientation", ref value3))
      FloatingOrientation = (Orientation)Enum.Parse(typeof(Orientation), value3);
    // IsFloating is restored before the location block, because the monitor check below runs only
    // for floating panels.
    if (filer.ReadBoolean("IsFloating", ref value))
      IsFloating = value;

    double value4 = 0;
    double value5 = 0;
    // Both coordinates are required; if either is missing, InitialFloatingLocation is left as it
    // was.
    if (!filer.ReadDouble("FloatingLocationX", ref value4) || !filer.ReadDouble("FloatingLocationY", ref value5))
      return;

    if (IsFloating)
    {
      // The saved coordinates are scaled by the DPI factor into a screen pixel point, with X first
      // moved 20 right, to test whether the spot lies on a monitor. Example: scale 1.5 and saved
      // (100, 2000) give the pixel point (180, 3000).
      double scale = NativeMethods.GetDpiScale();
      var point = new NativeMethods.POINT { X = (int)((value4 + 20) * scale), Y = (int)(value5 * scale) };
      var hMonitor1 = NativeMethods.MonitorFromPoint(point, 0u);
      if (hMonitor1 == IntPtr.Zero)
      {
        // With no monitor at the point, a second lookup with flag 1 (primary monitor in Win32)
        // supplies a work area. X becomes half its width in scaled units, and Y is clamped to 20
        // above its bottom. Example: work area 1920x1080 at scale 1.5 gives X = 1920/1.5/2 = 640;
        // bottom 720 minus 20 is 700, and 2000 > 700, so Y = 700. X uses only the width, not Left.
        var hMonitor2 = NativeMethods.MonitorFromPoint(point, 1u);
        var monitorInfo = new NativeMethods.MONITORINFO { Size = (uint)Marshal.SizeOf(typeof(NativeMethods.MONITORINFO)) };
        if (NativeMethods.GetMonitorInfo(hMonitor2, ref monitorInfo))
        {
          value4 = (monitorInfo.WorkArea.Right - monitorInfo.WorkArea.Left) / scale / 2;
          if (value5 > (monitorInfo.WorkArea.Bottom / scale) - 20)
            value5 = (monitorInfo.WorkArea.Bottom / scale) - 20;
        }
      }
    }
    // Points found on a monitor, docked panels and a failed GetMonitorInfo call all keep the saved
    // coordinates.
    InitialFloatingLocation = new Point(value4, value5);
  }

  internal void CaptureState(XmlFiler filer)
  {
    // Writes the same keys ApplyState reads, with InitialFloatingLocation saved as the location.
    filer.WriteBoolean("IsVisible", IsVisible);
    filer.WriteInt("FloatingGroup", FloatingGroup);
    filer.WriteInt("FloatingOrder", FloatingOrder);
    filer.WriteEnum("FloatingOrientation", typeof(Orientation), FloatingOrientation);
    filer.WriteDouble("FloatingLocationX", InitialFloatingLocation.X);
    filer.WriteDouble("FloatingLocationY", InitialFloatingLocation.Y);
    filer.WriteBoolean("IsFloating", IsFloating);
  }

  internal string GetCookieForObject(object obj)
  {
    // Passing the panel itself counts as no object, so just the panel cookie is returned.
    if (obj == this)
      obj = null;

    string objId = Cookie;
    string objCookie = null;

    // With a Source, the object must be one of its items by reference, otherwise null is returned.
    // Without a Source, a non-null object falls through and gets the bare panel cookie.
    if (obj != null && Source != null)
    {
      foreach (RibbonItem item in Source.GetItemEnumerator())
      {
        if (item == obj)
        {
          objCookie = item.Cookie;
          break;
        }
      }

      if (objCookie == null)
        return null;
    }

    if (!string.IsNullOrEmpty(objCookie))
      objId += RibbonUtil.CookieSeparator + objCookie;

    return objId;
  }

  internal object GetObjectFromCookie(string cookie)
  {
    if (string.IsNullOrEmpty(cookie))
      return null;

    // Splits at the first separator: the part before it names the panel, the rest names an item.
    int index = cookie.IndexOf(RibbonUtil.CookieSeparator);
    string objId = null;
    string objCookie = null;
    if (index >= 0)
    {
      objId = cookie.Substring(0, index);
      objCookie = cookie.Substring(index + 1);
    }
    else
      objId = cookie;

    if (objId == null)
      return null;

    // Compared case-insensitively under the invariant culture with this panel's own Cookie; a
    // cookie for another panel yields null.
    if (string.Compare(Cookie, objId, true, CultureInfo.InvariantCulture) != 0)
      return null;

    // With no item part, the cookie names the panel itself.
    if (objCookie == null)
      return this;

    object obj = null;
    // Returns the first item whose cookie matches case-insensitively, or null if none matches.
    foreach (RibbonItem item in Source.GetItemEnumerator())
    {
      if (string.Compare(item.Cookie, objCookie, true, CultureInfo.InvariantCulture) == 0)
        return item;
    }

    return obj;
  }

  internal bool Exists(RibbonItem item)
  {
    if (item == null) throw new ArgumentNullException("item");
    // False when there is no Source.
    return Source != null && Source.Exists(item);
  }

  internal void RaiseHostEvent(HostEventArgs e)
  {
    // Events aimed at visible panels skip a hidden panel entirely, the Source included.
    if (e.Target == RibbonHostEventTargets.Visible && !IsVisible)
      return;

    OnHostEvent(e);
    if (e.StopIfHandled && e.Handled)
      return;

    if (HostEvent != null)
    {
      HostEvent(this, e);
      if (e.StopIfHandled && e.Handled)
        return;
    }

    // The Source runs last and receives this panel as the sender.
    Source?.RaiseHostEvent(e, this);
  }

  internal void UnpinAndCloseSlideOut()
  {
    // The close flag goes true before IsPinned goes false, so the close signal comes before the
    // IsPinned notification; the flag is reset afterwards.
    SlideOutMustCloseNow = true;
    IsPinned = false;
    SlideOutMustCloseNow = false;
  }

  internal void RepositionSlideOut()
  {
    // Raises PropertyChanged with a name that matches no property, as a plain signal to listeners.
    NotifyPropertyChanged("RepositionSlideout");
  }

  internal static RibbonPanelConfig GetContextualPanelConfig(string key)
  {
    // Returns null for a key that is not in the table.
    if (mContextualPanelConfigs == null || mContextualPanelConfigs.Count == 0 || !mContextualPanelConfigs.ContainsKey(key))
      return null;

    return mContextualPanelConfigs[key];
  }

  internal static void SetContextualPanelConfig(string key, RibbonPanelConfig value)
  {
    // Null or empty keys are ignored. A null value removes the entry; otherwise it is added or
    // overwritten, so the last write wins.
    if (string.IsNullOrEmpty(key))
      return;

    if (value == null)
    {
      if (mContextualPanelConfigs.ContainsKey(key))
        mContextualPanelConfigs.Remove(key);
    }
    else
    {
      if (!mContextualPanelConfigs.ContainsKey(key))
        mContextualPanelConfigs.Add(key, value);
      else
        mContextualPanelConfigs[key] = value;
    }
  }

  //
  // Static Methods
  //
  internal static void ApplyFloatingContextualPanelConfigs(XmlFiler filer)
  {
    // The current node is saved, then each child is read in turn with its cookie as the key.
    // Loaded entries replace existing ones with the same key; keys not in the XML remain.
    filer.PushCurrentNode();
    if (!filer.MoveToFirstChild())
      return;

    do
    {
      string key = filer.CurrentNodeCookie;
      if (!string.IsNullOrEmpty(key))
      {
        // Each child gets a fresh config, so fields missing from the XML keep RibbonPanelConfig's
        // own defaults.
        var config = new RibbonPanelConfig();
        bool boolValue = false;
        if (filer.ReadBoolean("IsVisible", ref boolValue))
          config.IsVisible = boolValue;

        int intValue = 0;
        if (filer.ReadInt("FloatingGroup", ref intValue))
          config.FloatingGroup = intValue;
        if (filer.ReadInt("FloatingOrder", ref intValue))
          config.FloatingOrder = intValue;

        string orientationValue = null;
        if (filer.ReadString("FloatingOrientation", ref orientationValue))
          config.FloatingOrientation = (Orientation)Enum.Parse(typeof(Orientation), orientationValue);

        double x = 0f;
        double y = 0f;
        // The location is set only when both coordinates were read.
        if (filer.ReadDouble("FloatingLocationX", ref x) && filer.ReadDouble("FloatingLocationY", ref y))
        {
          config.FloatingLocationX = x;
          config.FloatingLocationY = y;
        }

        if (filer.ReadBoolean("IsFloating", ref boolValue))
          config.IsFloating = boolValue;

        SetContextualPanelConfig(key, config);
      }
    }
    while(filer.MoveToNextSibling());

    // Returns the filer to the node saved at the start.
    filer.PopCurrentNode();
  }

  internal static void CaptureFloatingContextualPanelConfigs(XmlFiler filer)
  {
    // Each key gets its own "Panel" node named by its cookie. The push and pop around each one
    // keep the filer on the same parent, so the nodes are siblings, matching the child walk in
    // ApplyFloatingContextualPanelConfigs.
    foreach (string cookie in mContextualPanelConfigs.Keys)
    {
      filer.PushCurrentNode();
      filer.CreateNode("Panel", cookie);
      RibbonPanelConfig config = GetContextualPanelConfig(cookie);
      if (config == null)
      {
        filer.PopCurrentNode();
        continue;
      }

      filer.WriteBoolean("IsVisible", config.IsVisible);
      filer.WriteInt("FloatingGroup", config.FloatingGroup);
      filer.WriteInt("FloatingOrder", config.FloatingOrder);
      filer.WriteEnum("FloatingOrientation", typeof(Orientation), config.FloatingOrientation);
      filer.WriteDouble("FloatingLocationX", config.FloatingLocationX);
      filer.WriteDouble("FloatingLocationY", config.FloatingLocationY);
      filer.WriteBoolean("IsFloating", config.IsFloating);
      filer.PopCurrentNode();
    }
  }

  object ICloneable.Clone()
  {
    // GetType() makes a derived panel clone as its own type, which needs a public parameterless
    // constructor. CopyFrom then fills in the state, so the clone starts with no Tab or
    // RibbonControl.
    var obj = (RibbonPanel)Activator.CreateInstance(GetType());
    obj.CopyFrom(this);
    return obj;
  }
}
