/*
 * A borderless, non-resizable window sized to its content that hosts a menu. Each time it is
 * activated it positions itself below a placement rectangle and initializes the menu. Deactivation
 * or Alt+Space dismisses it by closing its menu, or by hiding the window when there is no menu.
 * The static IniActon runs on every Load. IsClosing is set once closing begins and stops Dismiss
 * from acting on a window that is going away.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using EvnoTec.Windows;

namespace EvnoTec.Private.Windows
{
  public class MenuWindow : InteropWindow
  {
    internal bool IsClosing { get; private set; }
    internal Rect PlacementRectangle { get; set; }

    public static Action IniActon { get; set; }

    public MenuWindow()
    {
      SizeToContent = SizeToContent.WidthAndHeight;
      WindowStyle = WindowStyle.None;
      ShowInTaskbar = false;
      ResizeMode = ResizeMode.NoResize;

      AutomationProperties.SetName(this, "ApplicationMenuWindow");
      AutomationProperties.SetAutomationId(this, "Id_ApplicationMenuWindow");

      this.Closing += new CancelEventHandler(this.OnMenuWindowClosing);
      this.Deactivated += new EventHandler(this.OnMenuWindowDeactivated);
      this.Loaded += MenuWindow_Loaded;
    }

    private void MenuWindow_Loaded(object sender, RoutedEventArgs e)
    {
      IniActon?.Invoke();
    }

    protected override void OnActivated(EventArgs e)
    {
      base.OnActivated(e);
      // The ribbon's application menu button rectangle overrides PlacementRectangle when it is
      // non-empty and shown. Example: an anchor of 100,50 sized 40x20 with a 200x300 window in a
      // 1000x600 work area gives 100,70, which fits. If the work area is only 300 high, the room
      // below is 230 and the room above is 50, so the window shifts right by 40 and up by 70,
      // landing at top 0.
      Rect rect1 = this.PlacementRectangle;
      if (ComponentManager.Ribbon != null)
      {
        if (!ComponentManager.Ribbon.ApplicationMenuButtonRect.IsEmpty && ComponentManager.Ribbon.DisplayAppMenuButtonInRibbonVisible)
          rect1 = ComponentManager.Ribbon.ApplicationMenuButtonRect;
      }
      Rect rect2 = new Rect(rect1.Left, rect1.Bottom, this.ActualWidth, this.ActualHeight);
      Rect currentWorkArea = NativeMethods.GetCurrentWorkArea(rect1);
      if (!currentWorkArea.Contains(rect2))
      {
        // Clamps horizontally first, pulling the window back inside the left edge or the right
        // edge of the work area.
        if (rect2.Left < currentWorkArea.Left)
          rect2.Offset(currentWorkArea.Left - rect2.Left, 0.0);
        if (rect2.Right > currentWorkArea.Right)
          rect2.Offset(currentWorkArea.Right - rect2.Right, 0.0);
        double num1 = currentWorkArea.Bottom - rect1.Bottom;
        double num2 = rect1.Top - currentWorkArea.Top;
        // When there is not enough room below, the window flips above the anchor if that fits.
        // Otherwise it moves beside the anchor and is bottom-aligned to the work area.
        if (num1 < this.ActualHeight)
        {
          if (num2 >= this.ActualHeight)
            rect2.Offset(0.0, 0.0 - (this.ActualHeight + rect1.Height));
          else
            rect2.Offset(rect1.Right + this.ActualWidth <= currentWorkArea.Right ? rect1.Width : rect1.Left - rect2.Right, currentWorkArea.Bottom - this.ActualHeight - rect1.Bottom);
        }
      }
      this.Left = rect2.Left;
      this.Top = rect2.Top;
      // The menu is initialized only after the window has its final position.
      if (this.Content is MenuControl content)
        content.InitializeMenu();
    }

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
      base.OnPreviewKeyDown(e);
      // Alt+Space is marked handled so the system menu does not open; the window is dismissed
      // instead.
      if (e.Key != Key.System || e.SystemKey != Key.Space)
        return;
      e.Handled = true;
      this.Dismiss();
    }

    private void OnMenuWindowClosing(object sender, CancelEventArgs e)
    {
      this.IsClosing = true;
    }

    private void OnMenuWindowDeactivated(object sender, EventArgs e)
    {
      this.Dismiss();
    }

    /// <summary>
    /// Closing the content's menu is enough when one exists; otherwise the window is hidden, not
    /// closed, so it can be shown again.
    /// </summary>
    internal void Dismiss()
    {
      if (this.IsClosing)
        return;
      if (this.Content is MenuControl content)
      {
        if (content.Menu != null)
        {
          content.Menu.IsOpen = false;
          return;
        }
      }
      this.Visibility = Visibility.Hidden;
    }
  }
}
