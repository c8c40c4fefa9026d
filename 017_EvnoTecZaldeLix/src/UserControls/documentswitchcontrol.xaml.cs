/*
 * Code-behind for the document tab strip. It binds to a FileTabsData, and its named elements
 * include the tab strip, an overflow "More" toggle with its list, and a new-tab button. On the
 * first load, the control measures its real element widths into static fields, and the static
 * width helpers use those widths to size tabs and the space they may fill. Left-button press and
 * release on the same tab switches the current window. Right-click records the target in
 * ContextMenu.Tag for the menu handlers. Drag-and-drop opens dropped files, and the mouse wheel is
 * forwarded to the data context.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using EvnoTec.ZaldeLix.ApplicationServices;
using EvnoTec.ZaldeLix.ApplicationServices.Core;
using EvnoTec.ZaldeLix.Internal;
using EvnoTec.ZaldeLix.ViewModel.DocumentSwitch;
using EvnoTec.ZaldeLix.Windows.Data;

namespace EvnoTec.ZaldeLix.UserControls
{
	public partial class DocumentSwitchControl : UserControl, IComponentConnector, IStyleConnector
	{
		/// <summary>
		/// The tab that got the left press. A release only switches tabs when it arrives on this
		/// same control, and each release clears it.
		/// </summary>
		private SwitchContentControl mMouseLeftButtonDown = null;

		private bool bIsMouseWheelBusy;

		/// <summary>
		/// The width fields are static, so they are measured once for all instances. This flag
		/// records that the measurement has happened.
		/// </summary>
		private static bool bControlWidthsSaved = false;

		/// <summary>
		/// Default widths used before measurement. Every one except CloseButtonWidth is replaced on
		/// the first visible load.
		/// </summary>
		private static double CloseButtonWidth { get; } = 12;

		private static double StrokeWidth { get; set; } = 24;

		private static double OverflowComboBoxWidth { get; set; } = 36;

		private static double NewTabButtonWidth { get; set; } = 45;

		private static double ControlMargin { get; set; } = 8;

		public bool IsAlreadyPreViewDrop
		{
			get;
			set;
		}

		public IntPtr ParentFrameHWnd
		{
			get
			{
				// Requires a FileTabsData data context. Any other type makes the cast throw, and
				// null makes the property access throw.
				var documentTabsContext = (FileTabsData)DataContext;
				return documentTabsContext.ParentFrameHWnd;
			}
		}

		public bool IsMorePopupOpen
		{
			get
			{
				// Reports false when the button is missing or its checked state is indeterminate
				// (null).
				if (null == MoreButton)
					return false;

				if (!MoreButton.IsChecked.HasValue)
					return false;

				return MoreButton.IsChecked.Value;
			}
		}

		public int ToDockIndex { get; set; } = -1;

		public bool IsMouseEnterFiletabs { get; set; } = true;

		public DocumentSwitchControl(FileTabsData filetabsData, bool bHideNewBtn)
		{
			DataContext = filetabsData;

			// The named elements used below are only assigned once InitializeComponent has run.
			InitializeComponent();

			if (bHideNewBtn)
				NewButton.Visibility = Visibility.Collapsed;

			// Chained assignment gives the tab strip and the overflow list the same background
			// binding, and likewise the same font weight binding.
			tabDrawings.BackgroundBinding = MoreControl.BackgroundBinding = SwitchResource.Type<FileTabsData>.BackgroundBinding;
			tabDrawings.BorderBinding = SwitchResource.Type<FileTabsData>.BorderBinding;
			tabDrawings.FontWeightBinding = MoreControl.FontWeightBinding = SwitchResource.Type<FileTabsData>.FontWeightBinding;
			KeyDown += DocumentSwitchControlKeyDownHandler;
		}

		private void DocumentSwitchControlKeyDownHandler(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				//Close popup.
				MoreButton.IsChecked = false;
			}
		}

		/// <summary>
		/// Assumes the tab can be closed, so the close button width is always included.
		/// </summary>
		public static double GetTabItemWidth(string title, bool hasSuffix, bool hasIcon, bool isModified)
		{
			return GetTabItemWidth(title, hasSuffix, hasIcon, isModified, true);
		}

		public static double GetTabItemWidth(string title, bool hasSuffix, bool hasIcon, bool isModified, bool canClose)
		{
			// An empty title takes no space: even the stroke width is not added.
			if (string.IsNullOrEmpty(title))
            {
                return 0;
            }
            // Always truncates to the no-lock limit and then measures the rendered text. For
            // example, text 80 wide, with an icon and a close button, gives 80 +
            // LockIconWidthPlusMargin + 12 + 24 at the default stroke.
            var truncatedTitle = DocumentSwitchUtility.Truncate(title, isModified, DocumentSwitchUtility.TabitemMaxWidthWithoutLock, hasSuffix);
            double width = DocumentSwitchUtility.CalculateFormattedTextWidth(truncatedTitle);

			if (hasIcon)
				width += DocumentSwitchUtility.LockIconWidthPlusMargin;

			if (canClose)
				width += CloseButtonWidth;

			return width + StrokeWidth;
		}

		public static double GetTotalAvailableTabSpace(IntPtr hWnd)
		{
			var totalSpace = 0.0;

			// Let's see if the hWnd passed in is a paletteset. If it is, let's use the paletteset's actual size.
			var paletteSize = DocumentSwitchServices.GetPaletteSetSize(hWnd);
			// A palette set with a nonzero width wins; otherwise the window rectangle is used.
			if (0 != paletteSize.Width)
			{
				totalSpace = paletteSize.Width;
			}
			else
			{
				Win32.RECT rect;
				if (!Win32.GetWindowRect(hWnd, out rect))
				{
					// If the window rectangle cannot be read, the main window's device-independent
					// width is used instead.
					totalSpace = ApplicationServices.Application.NonInPlaceMainWindow.DeviceIndependentSize.Width;
				}
				else
				{
					totalSpace = Math.Abs(rect.Right - rect.Left);
					// Calculate the total available space to deal with scaled environment
					var dpiScale = RibbonUpdataEngine.Instance().GetSystemDPIScale();					
					// The rectangle is in device pixels. Dividing by the DPI scale converts it, so
					// 1500 at 1.5 gives 1000. The zero check avoids a division by zero.
					if (dpiScale != 0)
						totalSpace /= dpiScale;
				}
			}

			var mainWindow = ApplicationServices.Core.Application.MainWindow.Handle;
			if (mainWindow == hWnd)
			{
				// Only the main window shows the new-tab button, so only there is its width
				// reserved. With defaults, 1000 becomes 1000 - (24 + 45 + 36) = 895; elsewhere it
				// becomes 1000 - 60 = 940.
				totalSpace -= ControlMargin * 3 + NewTabButtonWidth + OverflowComboBoxWidth;
			}
			else
			{
				totalSpace -= ControlMargin * 3 + OverflowComboBoxWidth;
			}

			// Clamped so callers never get a negative space.
			return totalSpace > 0 ? totalSpace : 0;
		}

		private void DocumentSwitchControlLoadedHandler(object sender, RoutedEventArgs e)
		{
			if (bControlWidthsSaved)
				return;

			// An invisible first load leaves the defaults in place, but the flag is still set
			// below, so no later load measures again.
			if (IsVisible)
			{
				ControlMargin = tabDrawings.Margin.Width();
				OverflowComboBoxWidth = MoreButton.ActualWidth + MoreButton.Margin.Width();
				NewTabButtonWidth = NewButton.ActualWidth + NewButton.Margin.Width();
				// The stroke is the new-tab button's chrome outside its content. It is only
				// measured once the button is shown and laid out.
				if (NewButton.IsVisible && (NewButton.ActualWidth > 0))
				{
					var contentPresenter = Util.FindVisualChild<ContentPresenter>(NewButton);
					StrokeWidth = NewButton.ActualWidth - contentPresenter.ActualWidth;
				}
			}

			bControlWidthsSaved = true;
		}

		private void DocumentSwitchControlUnloadedHandler(object sender, RoutedEventArgs e)
		{
		}

		private void DocumentSwitchControlMouseRightButtonUpHandler(object sender, MouseButtonEventArgs e)
		{
			// Forward right mouse click on the blank space to switch item
			if (ApplicationServices.Core.Application.DocumentManager.DocumentActivationEnabled)
			{
				ContextMenu.Tag = null;

				// Walks up from the clicked element. Over the new-tab button the Tag stays null.
				// Blank space on this control stores the FileTabsData. A tab in a horizontal items
				// control stores that tab's data. Each of these paths returns before the event is
				// marked handled.
				for (var ancestor = e.OriginalSource as DependencyObject; ancestor != null; ancestor = VisualTreeHelper.GetParent(ancestor))
				{
					if (ancestor == NewButton)
					{
						return;
					}
					if (ancestor == this)
					{
						ContextMenu.Tag = DataContext;
						return;
					}
					if (ancestor is SwitchContentControl result)
					{
						var itemsControl = ItemsControl.ItemsControlFromItemContainer(result) as SwitchItemsControl;
						if (itemsControl?.IsHorizontal == true)
						{
							ContextMenu.Tag = result.DataContext;
							return;
						}
						// A tab in a non-horizontal list stops the walk, and the event is then
						// marked handled.
						break;
					}
				}
			}
			e.Handled = true;
		}

		/// <summary>
		/// Update current available tab size based on control size changed.
		/// </summary>
		private void TabDrawingsSizeChangedHandler(object sender, SizeChangedEventArgs e)
		{
			if (e.WidthChanged)
			{
				// Zero widths are ignored, so collapsing the strip does not overwrite the last
				// usable width.
				if (e.NewSize.Width > 0)
				{
					if (DataContext is FileTabsData openedFileInfo)
					{
						openedFileInfo.CurrentTabItemsWidth = e.NewSize.Width;
					}
				}
			}
		}

		/// <summary>
		/// Use mouserEnter/MouseLeave event instead of IsMouseOver because IsMouseOver is too sensitive.
		/// </summary>
		public void SwitchContentControlMouseEnterHandler(object sender, MouseEventArgs e)
		{
			if (!(DataContext is FileTabsData doc))
			{
				return;
			}
		}

		private void SwitchContentControlMouseLeaveHandler(object sender, MouseEventArgs e)
		{
			if (!(DataContext is FileTabsData doc))
			{
				return;
			}
		}

		private void ThumbnailItemMouseEnterHandler(object sender, MouseEventArgs e)
		{
			if (!(sender is ListBoxItem item))
			{
				return;
			}

			if (!(item.DataContext is ThumbnailPreview preview))
			{
				return;
			}

			// The first and last previews are flagged. This handler never clears the flag.
			var itemControl = ItemsControl.ItemsControlFromItemContainer(item);
			if (itemControl != null)
			{
				var index = itemControl.Items.IndexOf(preview);
				if (index == 0 || index == (itemControl.Items.Count - 1))
				{
					preview.IsFirstOrLast = true;
				}
			}

			preview.IsMouseOverOnPreview = true;
		}

		private void ThumbnailItemMouseLeaveHandler(object sender, MouseEventArgs e)
		{
			if ((sender as ListBoxItem)?.DataContext is ThumbnailPreview preview)
				preview.IsMouseOverOnPreview = false;
		}

		private void SwitchContentControlPreviewMouseLeftButtonDownHandler(object sender, MouseButtonEventArgs e)
		{
			if (sender is SwitchContentControl mouseClickedControl)
			{
				if (mouseClickedControl.DataContext is WindowData win)
				{
					var activateDoc = ApplicationServices.Application.DocumentWindowCollection.ActiveDocumentWindow;
					var fileTabsData = (FileTabsData)DataContext;

					// Clicking the already-current tab while a different document window is active
					// marks the tab as pending.
					if (activateDoc != null && activateDoc != win.DocWindow && win == fileTabsData.CurrentWindow)
						fileTabsData.SetPendingTab(win);

					// The press is recorded only when activation is enabled. The event is left
					// unhandled so the click keeps routing.
					if (ApplicationServices.Core.Application.DocumentManager.DocumentActivationEnabled)
						mMouseLeftButtonDown = mouseClickedControl;
					return;
				}
			}
			// A press on anything other than a window tab clears the record and stops the event.
			mMouseLeftButtonDown = null;
			e.Handled = true;
		}

		private void SwitchContentControlMouseLeftButtonUpHandler(object sender, MouseButtonEventArgs e)
		{
			// Switching happens only for a press and release on the same tab. Every release closes
			// the overflow popup and clears the record.
			if (mMouseLeftButtonDown == sender)
			{
				if (sender is SwitchContentControl control)
				{
					if (control.DataContext is WindowData win)
					{
						if (DataContext is FileTabsData fileTabsData)
						{
							fileTabsData.CurrentWindow = win;
						}
					}
				}
			}
			MoreButton.IsChecked = false;
			mMouseLeftButtonDown = null;
		}

		private void SwitchContentControlMouseRightButtonUpHandler(object sender, MouseButtonEventArgs e)
		{
			if (sender is SwitchContentControl control)
			{
				if (control.DataContext is WindowData win)
				{
					// Right-click activates the tab's window directly.
					win.Activate();
				}
			}
		}

		private void MoreButtonCheckedHandler(object sender, RoutedEventArgs e)
		{

		}

		private void TabButtonMouseLeftButtonDownHandler(object sender, MouseButtonEventArgs e)
		{
			if (!ApplicationServices.Core.Application.DocumentManager.DocumentActivationEnabled)
			{
				// Handling the press here blocks the click while document activation is disabled.
				e.Handled = true;
			}
		}

		private void MorePopupOpenedHandler(object sender, EventArgs e)
		{
			// Scroll to current file in the open file list.
			MoreControl.ScrollIntoView((DataContext as FileTabsData)?.CurrentWindow);
		}

		private void FileTabPreviewDragEnterHandler(object sender, DragEventArgs e)
		{
			var effects = DragDropEffects.Copy;
			// A nonzero SDI system variable refuses the drag. 0 is passed as the fallback value.
			if (Util.GetSysVarSafely("SDI", (short)0) != 0)
				effects = DragDropEffects.None;

			e.Effects = effects;
			if (DragDropEffects.None == effects)
				e.Handled = true;
		}

		/// <summary>
		/// Applies the same rule as drag enter, so the effect is kept up to date as the drag moves.
		/// </summary>
		private void FileTabPreviewDragOverHandler(object sender, DragEventArgs e)
		{
			var effects = DragDropEffects.Copy;
			if (Util.GetSysVarSafely("SDI", (short)0) != 0)
				effects = DragDropEffects.None;

			e.Effects = effects;
			if (DragDropEffects.None == effects)
				e.Handled = true;
		}

		private void FileTabPreviewDropHandler(object sender, DragEventArgs e)
		{
			// Only file-drop payloads are acted on; other data is ignored.
			var dataobj = e.Data.GetData(DataFormats.FileDrop) as string[];
			if (null != dataobj)
			{
				var droppedFiles = new List<string>();
				foreach (var droppedFile in dataobj)
				{
					droppedFiles.Add(droppedFile);
				}
				Internal.Utils.DropFiles(droppedFiles);
			}
		}

		private void TabDrawingsMouseWheelHandler(object sender, MouseWheelEventArgs e)
		{
			// Skips the wheel event when there is no FileTabsData, or while a previous delta is
			// still being processed.
			if (!(DataContext is FileTabsData fileTabsData) || bIsMouseWheelBusy)
			{
				return;
			}

			// Use task in order to avoid the UI freeze.
			System.Threading.Tasks.Task.Run(() =>
			{
				Dispatcher.BeginInvoke(new Action(() =>
				{
					bIsMouseWheelBusy = true;
					fileTabsData.MouseWheelHandler(e.Delta);
					bIsMouseWheelBusy = false;
				}));
			});
		}

		private void DocumentSwitchControlContextMenuOpenedHandler(object sender, RoutedEventArgs e)
		{
			if (!(sender is ContextMenu contextMenu))
			{
				return;
			}

			AddFileAdditionalInfoMenuItem(contextMenu);
		}

		/// <summary>
		/// Adds the "open additional file" item at most once. An existing item whose header equals
		/// the current header is reused, so reopening the menu does not duplicate it. An empty
		/// header adds nothing.
		/// </summary>
		private void AddFileAdditionalInfoMenuItem(ContextMenu contextMenu)
		{
			if (contextMenu == null)
			{
				return;
			}

			var header = GetOpenAdditionalFileLocationMenuHeader();
			if (string.IsNullOrEmpty(header))
			{
				return;
			}

			// First check whether the add-on MenuItem exists or not
			MenuItem menuItem = null;
			foreach (var o in contextMenu.Items)
			{
				if (o is MenuItem item)
				{
					if (item.Header != null && item.Header.Equals(header))
					{
						menuItem = item;
						break;
					}
				}
			}
			if (menuItem == null)
			{
				menuItem = new MenuItem();
				menuItem.Header = header;
				menuItem.Name = "OpenAdditionalFile";
				// The command is bound by path against the menu item's inherited data context.
				var binding = new Binding("OpenAdditionalFileLocationCommand");
				menuItem.SetBinding(MenuItem.CommandProperty, binding);
				contextMenu.Items.Add(menuItem);
			}
		}

		/// <summary>Closes the drawing of every tab.</summary>
		private void CloseAllMenuItemClickHandler(object sender, RoutedEventArgs e)
		{
			if (DataContext is FileTabsData fileTabsData)
			{
				// Iterates over a copy, so the loop stays valid even if closing a window changes
				// the Windows collection.
				foreach (var win in new List<WindowData>(fileTabsData.Windows))
					win.Close();
			}
		}

		/// <summary>Copies the full path of the tab the menu was opened on, else of the current tab.</summary>
		private void CopyPathMenuItemClickHandler(object sender, RoutedEventArgs e)
		{
			(ContextMenu.Tag as WindowData ?? (DataContext as FileTabsData)?.CurrentWindow)?.CopyFullPath();
		}

		private string GetOpenAdditionalFileLocationMenuHeader()
		{
			var fileMenuHeader = RibbonUpdataEngine.Instance().GetAdditionalFileMenuHeader();
			// Null and empty headers are both returned as string.Empty.
			if (string.IsNullOrEmpty(fileMenuHeader))
			{
				return string.Empty;
			}

			return fileMenuHeader;
		}
	}
}
