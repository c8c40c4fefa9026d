// Stand-in for the host's ribbon core (EvnoTec.*): ComponentManager, key tips, drag and drop, the Win32 wrappers and the
// layout constants that ZalvoVan's files call. The host sets what it owns (ribbon, toolbox, window); the rest is kept here.
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using EvnoTec.Internal.Windows;
using EvnoTec.Private.Windows;
using EvnoTec.Windows;

namespace EvnoTec.Windows
{
  public class DependencyObjectCollection : Collection<DependencyObject> { }

  /// <summary>Process-wide ribbon state: the ribbon, toolbox and application menu the host created, settings and events.</summary>
  public static class ComponentManager
  {
    // The WPF-typed state is held as object, so that the class also loads where only WindowsBase is present.
    private static object mRibbon, mToolBox, mResources;
    /// <summary>The host's ribbon; once it is given, the key tips listen to the keyboard.</summary>
    public static RibbonControl Ribbon { get => (RibbonControl)mRibbon; set { mRibbon = value; _ = Settings.KeyTipManager; } }
    public static ToolboxControl ToolBox { get => (ToolboxControl)mToolBox; set => mToolBox = value; }
    private static ApplicationMenu mApplicationMenu;
    /// <summary>The application menu; the core creates it on first use, as its constructor is internal.</summary>
    public static ApplicationMenu ApplicationMenu { get => mApplicationMenu ??= new ApplicationMenu(); set => mApplicationMenu = value; }
    public static ComponentSettings Settings { get; } = new ComponentSettings();
    public static ComponentTheme CurrentTheme { get; } = new ComponentTheme();
    public static IntPtr ApplicationWindow { get; set; }
    public static bool AreKeyTipsActive { get => Settings.KeyTipManager.AreKeyTipsActive; set => Settings.KeyTipManager.AreKeyTipsActive = value; }
    public static bool IsApplicationButtonEnabled { get; set; } = true;
    public static bool IsApplicationButtonVisible { get; set; } = true;
    public static bool IsApplicationFrameEnabled { get; set; } = true;
    public static bool AreItemsTopJustifiedInVerticalRibbon { get; set; }
    public static bool CanLargeButtonLoseTextInVerticalRibbon { get; set; }
    public static bool UseOriginalImageSize { get; set; }
    public static bool ForceAutomationIdAsAutomationName { get; set; }
    public static string RibbonItemDragFormat { get; } = "EvnoTec.Windows.RibbonItem";
    public static ICommand CommandHandler { get; set; }
    public static CommandHandlerOption CommandHandlerOption { get; set; }
    public static IRibbonHostService HostService { get; set; } = new RibbonHostService();

    /// <summary>The ribbon's shared resources: generic.xaml's dictionary, then the application's.</summary>
    public static ResourceDictionary Resources => (ResourceDictionary)(mResources ??=
      Application.LoadComponent(new Uri("/ZalvoVan;component/Themes/generic.xaml", UriKind.Relative)));
    public static T Resource<T>(string key) => Resources[key] is T t ? t : default;

    public static event EventHandler<RibbonItemExecutedEventArgs> ItemExecuted;
    public static event EventHandler<UIElementActivatedEventArgs> UIElementActivated;
    public static event EventHandler<PreviewExecuteEventArgs> PreviewExecute;
    public static event EventHandler<HelpEventArgs> HelpInvoked;

    public static void OnPreviewExecute(object parameter) => PreviewExecute?.Invoke(null, new PreviewExecuteEventArgs(parameter));
    public static void FireItemExecutedEvent(RibbonItemHost host, RibbonItem item, RibbonItem parent, RibbonPanel panel, RibbonTab tab) =>
      ItemExecuted?.Invoke(null, new RibbonItemExecutedEventArgs(host, item, parent, panel, tab));
    public static void FireUIElementActivatedEvent(UIElement element, RibbonItem item) =>
      UIElementActivated?.Invoke(null, new UIElementActivatedEventArgs(element, item));
    public static void InvokeHelp(object parameter) => HelpInvoked?.Invoke(null, new HelpEventArgs(parameter));

    /// <summary>A cookie naming a panel by its tab and its source (id, else title, else name).</summary>
    public static string GenerateCookie(RibbonPanel panel)
    {
      string tab = panel.Tab?.Id ?? "";
      RibbonPanelSource source = panel.Source;
      string name = source == null ? "" : !string.IsNullOrEmpty(source.Id) ? source.Id : !string.IsNullOrEmpty(source.Title) ? source.Title : source.Name ?? "";
      return "%Panel:" + tab + "%" + name;
    }
  }

  public class ComponentSettings
  {
    public KeyTipManager KeyTipManager => (KeyTipManager)(mKeyTipManager ??= CreateKeyTipManager());
    private object mKeyTipManager;
    public ApplicationButtonKeyTipPopup ApplicationButtonKeyTipPopup => (ApplicationButtonKeyTipPopup)(mPopup ??= new ApplicationButtonKeyTipPopup());
    private object mPopup;
    public Themes CurrentTheme { get; set; }
    public bool CanPixelShaderWork { get; set; }

    /// <summary>The key tips see each message of the thread's loop (WPF's, or the host's through ComponentDispatcher) first.</summary>
    private static KeyTipManager CreateKeyTipManager()
    {
      var manager = new KeyTipManager();
      ComponentDispatcher.ThreadPreprocessMessage += (ref MSG msg, ref bool handled) =>
      {
        if (!handled)
          handled = manager.ProcessKey(new NativeMethods.CWPSTRUCT { hwnd = msg.hwnd, message = (uint)msg.message, wParam = msg.wParam, lParam = msg.lParam });
      };
      return manager;
    }
  }

  public class ComponentTheme
  {
    public ToolbarItemTheme ToolbarItem { get; set; }
  }
  public class ToolbarItemTheme
  {
    public RibbonItemStyle QuickAccessToolBarItemStyle { get; set; }
  }

  public interface IRibbonHostService
  {
    void SetRibbonSelectMode(bool selectMode);
  }
  internal class RibbonHostService : IRibbonHostService
  {
    public bool IsInSelectMode { get; private set; }
    public void SetRibbonSelectMode(bool selectMode) => IsInSelectMode = selectMode;
  }

  public class RibbonItemExecutedEventArgs : EventArgs
  {
    public RibbonItemExecutedEventArgs(RibbonItemHost host, RibbonItem item, RibbonItem parent, RibbonPanel panel, RibbonTab tab)
    { Host = host; Item = item; Parent = parent; Panel = panel; Tab = tab; }
    public RibbonItemHost Host { get; }
    public RibbonItem Item { get; }
    public RibbonItem Parent { get; }
    public RibbonPanel Panel { get; }
    public RibbonTab Tab { get; }
  }
  public class UIElementActivatedEventArgs : EventArgs
  {
    public UIElementActivatedEventArgs(UIElement element, RibbonItem item) { UIElement = element; Item = item; }
    public UIElement UIElement { get; }
    public RibbonItem Item { get; }
  }
  public class PreviewExecuteEventArgs : EventArgs
  {
    public PreviewExecuteEventArgs(object parameter) { Parameter = parameter; }
    public object Parameter { get; }
  }
  public class HelpEventArgs : EventArgs
  {
    public HelpEventArgs(object parameter) { Parameter = parameter; }
    public object Parameter { get; }
  }

  /// <summary>Key tips of elements: attached KeyTip and IsSuppressed, and activation of the element a tip names.</summary>
  public static class KeyTipService
  {
    public static readonly DependencyProperty KeyTipProperty =
      DependencyProperty.RegisterAttached("KeyTip", typeof(string), typeof(KeyTipService), new PropertyMetadata(null));
    public static readonly DependencyProperty IsSuppressedProperty =
      DependencyProperty.RegisterAttached("IsSuppressed", typeof(bool), typeof(KeyTipService), new PropertyMetadata(false));
    public static string GetKeyTip(DependencyObject element) =>
      (string)element.GetValue(KeyTipProperty) ?? ((element as FrameworkElement)?.DataContext as RibbonItem)?.KeyTip;
    public static void SetKeyTip(DependencyObject element, string value) => element.SetValue(KeyTipProperty, value);
    public static bool GetIsSuppressed(DependencyObject element) => (bool)element.GetValue(IsSuppressedProperty);
    public static void SetIsSuppressed(DependencyObject element, bool value) => element.SetValue(IsSuppressedProperty, value);

    /// <summary>Activates the element: IKeyboardActivatable, a button (click), a toggle, else focus. True when something was done.</summary>
    public static bool ActivateTargetElement(DependencyObject element)
    {
      switch (element)
      {
        case IKeyboardActivatable activatable: activatable.Activate(); return true;
        case ButtonBase button:
          button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent, button));
          if (button.Command != null && button.Command.CanExecute(button.CommandParameter)) button.Command.Execute(button.CommandParameter);
          return true;
        case UIElement ui when ui.Focusable: return ui.Focus();
        default: return false;
      }
    }
  }

  public static class DragDropManager
  {
    public static readonly string DragFormatPanel = "EvnoTec.Windows.RibbonPanel";
    public static readonly string DragFormatTab = "EvnoTec.Windows.RibbonTab";
    internal static PanelDragDropState PanelDragDropState { get; } = new PanelDragDropState();

    /// <summary>Starts a WPF drag of the data under the panel format; the state tracks it while it runs.</summary>
    public static DragDropEffects DoDragDrop(object data, DependencyObject source, Point startPoint)
    {
      PanelDragDropState.Reset();
      PanelDragDropState.IsDragging = true;
      try
      {
        var dataObject = new DataObject(data is RibbonTab ? DragFormatTab : DragFormatPanel, data);
        return System.Windows.DragDrop.DoDragDrop(source ?? Application.Current?.MainWindow ?? new Window(), dataObject, DragDropEffects.Move | DragDropEffects.Copy);
      }
      finally { PanelDragDropState.IsDragging = false; }
    }
  }

  /// <summary>Layout sizes of ribbon items in device-independent pixels.</summary>
  public static class RibbonWidgetUIResource
  {
    public static Style ButtonTextblockStyle => ComponentManager.Resources["ButtonTextblockStyle"] as Style;
    public static double HorizontalButtonTextMargin = 4;
    public static double MinResizableItemWidth = 16;
    public static double MinWidthOfVerticalLargeButton = 32;
    public static double RibbonButtonMinHeight = 22;
    public static double RibbonButtonMinWidth = 22;
    public static double RibbonLabelWidth = 16;
    public static double RibbonListButtonFlyoutTextMargin = 2;
    public static double RibbonListButtonTextMarginHorizontal = 4;
    public static double RibbonListButtonTextMarginHorizontal2 = 4;
    public static double RibbonListButtonWithNotSplitSize = 10;
    public static double RibbonListButtonWithSplitSize = 12;
    public static double RibbonMainPanelBorderRightLeftWidth = 1;
    public static double RibbonMainPanelBorderTopBottomHeight = 1;
  }

  /// <summary>Wrappers of the user32/kernel32/shcore calls the ribbon uses, with their structures.</summary>
  public static class NativeMethods
  {
    public const int GWL_EXSTYLE = -20;
    public const int WS_EX_TRANSPARENT = 0x20;
    public const int WS_EX_LAYERED = 0x80000;
    public const uint MONITOR_DEFAULTTONEAREST = 2;

    public enum HookType { WH_CALLWNDPROC = 4, WH_MOUSE = 7 }

    [StructLayout(LayoutKind.Sequential)]
    public struct POINT { public int X; public int Y; public POINT(int x, int y) { X = x; Y = y; } }
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT { public int Left; public int Top; public int Right; public int Bottom; }
    [StructLayout(LayoutKind.Sequential)]
    public struct MONITORINFO
    {
      public uint Size; public RECT Monitor; public RECT WorkArea; public uint Flags;
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct CWPSTRUCT { public IntPtr lParam; public IntPtr wParam; public uint message; public IntPtr hwnd; }
    [StructLayout(LayoutKind.Sequential)]
    public struct MOUSEHOOKSTRUCT { public POINT pt; public IntPtr hwnd; public uint wHitTestCode; public IntPtr dwExtraInfo; }

    [DllImport("user32.dll")] public static extern short GetKeyState(int virtualKey);
    [DllImport("user32.dll")] public static extern bool GetCursorPos(out POINT point);
    [DllImport("user32.dll", EntryPoint = "GetWindowLong")] private static extern int GetWindowLong32(IntPtr hwnd, int index);
    [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr")] private static extern IntPtr GetWindowLongPtr64(IntPtr hwnd, int index);
    [DllImport("user32.dll", EntryPoint = "SetWindowLong")] private static extern int SetWindowLong32(IntPtr hwnd, int index, int value);
    [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")] private static extern IntPtr SetWindowLongPtr64(IntPtr hwnd, int index, IntPtr value);
    public static IntPtr GetWindowLongPtr(IntPtr hwnd, int index) =>
      IntPtr.Size == 8 ? GetWindowLongPtr64(hwnd, index) : new IntPtr(GetWindowLong32(hwnd, index));
    public static IntPtr SetWindowLongPtr(IntPtr hwnd, int index, IntPtr value) =>
      IntPtr.Size == 8 ? SetWindowLongPtr64(hwnd, index, value) : new IntPtr(SetWindowLong32(hwnd, index, value.ToInt32()));
    [DllImport("user32.dll")] public static extern IntPtr MonitorFromPoint(POINT point, uint flags);
    [DllImport("user32.dll")] public static extern IntPtr MonitorFromRect(ref RECT rect, uint flags);
    [DllImport("user32.dll")] public static extern bool GetMonitorInfo(IntPtr monitor, ref MONITORINFO info);
    [DllImport("user32.dll")] public static extern bool UnhookWindowsHookEx(IntPtr hook);
    [DllImport("kernel32.dll")] public static extern int GetCurrentThreadId();
    public static int HiWord(IntPtr value) => unchecked((short)((long)value >> 16));

    /// <summary>Pixels per device-independent pixel of the primary screen.</summary>
    public static double GetDpiScale()
    {
      using (var g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero)) return g.DpiX / 96.0;
    }

    /// <summary>Work area (device-independent) of the monitor holding the given rectangle.</summary>
    public static Rect GetCurrentWorkArea(Rect rect)
    {
      double scale = GetDpiScale();
      var r = new RECT { Left = (int)(rect.Left * scale), Top = (int)(rect.Top * scale), Right = (int)(rect.Right * scale), Bottom = (int)(rect.Bottom * scale) };
      var info = new MONITORINFO { Size = (uint)Marshal.SizeOf(typeof(MONITORINFO)) };
      if (!GetMonitorInfo(MonitorFromRect(ref r, MONITOR_DEFAULTTONEAREST), ref info)) return SystemParameters.WorkArea;
      return new Rect(info.WorkArea.Left / scale, info.WorkArea.Top / scale,
        (info.WorkArea.Right - info.WorkArea.Left) / scale, (info.WorkArea.Bottom - info.WorkArea.Top) / scale);
    }
  }

  /// <summary>Popups that key tips and the app menu open: the slide-out panel currently open.</summary>
  public static class RibbonSlideOutPanelPopup
  {
    public static Popup OpenPopup { get; set; }
  }
}

namespace EvnoTec.Private.Windows
{
  /// <summary>A thread WH_CALLWNDPROC hook that reports each message sent to a window of this thread.</summary>
  internal class CallWindowProcHook : WindowProcHook
  {
    internal delegate int CallWndProc(int code, IntPtr wParam, ref NativeMethods.CWPSTRUCT cwpStruct);
    internal delegate void CallWndProcEventHandler(object sender, int code, IntPtr wParam, ref NativeMethods.CWPSTRUCT cwpStruct);
    [DllImport("user32.dll", EntryPoint = "SetWindowsHookEx")]
    private static extern IntPtr SetWindowsHookEx(NativeMethods.HookType code, CallWndProc func, IntPtr instance, int threadID);
    [DllImport("user32.dll", EntryPoint = "CallNextHookEx")]
    private static extern int CallNextHookEx(IntPtr hook, int code, IntPtr wParam, ref NativeMethods.CWPSTRUCT cwpStruct);

    private readonly CallWndProc mFilter;
    public event CallWndProcEventHandler HookInvoked;

    public CallWindowProcHook() : base(NativeMethods.HookType.WH_CALLWNDPROC) { mFilter = CoreHookProc; }

    public override void Install()
    {
      if (Hhook != IntPtr.Zero) return;
      Hhook = SetWindowsHookEx(HookType, mFilter, IntPtr.Zero, NativeMethods.GetCurrentThreadId());
    }

    private int CoreHookProc(int code, IntPtr wParam, ref NativeMethods.CWPSTRUCT cwpStruct)
    {
      if (code >= 0) HookInvoked?.Invoke(this, code, wParam, ref cwpStruct);
      return CallNextHookEx(Hhook, code, wParam, ref cwpStruct);
    }
  }
}
