/*
 * Static helpers for a WPF ribbon UI. Most members walk the visual or logical tree in one
 * direction to find an element by type, name, data context or tag. Others convert between screen
 * pixels and device-independent units for hit testing and drag feedback windows, or flatten the
 * ribbon model into one collection. The rest handle access-key text, word and byte packing,
 * localized date and file-type group labels, and in-place reordering and stable sorting of lists.
 * The theme dictionary, the file-description cache and the DPI value are static, so every caller
 * shares them; the first load or computation of each is cached and reused.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using EvnoTec.Internal.Windows;
using EvnoTec.Windows;
using EvnoTec.Windows.Common;

namespace EvnoTec.Private.Windows
{
	static internal class RibbonUtil
	{
		/// <summary>
		/// Null until the first resource lookup loads the theme dictionary; after that, every
		/// lookup reuses the same instance.
		/// </summary>
		internal static ResourceDictionary GenericResourceDictionary { get; private set; }
		/// <summary>
		/// GetKeyState sets the high-order bit (32768) of its result while the key is down, so only
		/// that bit is tested and the toggle bit is ignored.
		/// </summary>
		public static bool IsControlKeyPressed => (NativeMethods.GetKeyState(17) & 32768) == 32768;

		/// <summary>
		/// Tolerance for IsFuzzyZero: a magnitude strictly below one millionth counts as zero.
		/// </summary>
		internal static double FuzzValue { get; } = 1e-06;
		/// <summary>
		/// Cache from file extension to display text, filled by GetFileTypeGroup and shared for the
		/// whole process. Its keys use the default case-sensitive comparer, so ".TXT" and ".txt"
		/// are stored separately.
		/// </summary>
		internal static Dictionary<string, string> FileDescriptionDir { get; private set; } = new Dictionary<string, string>();

		/// <summary>
		/// Appends every source item to the end of the destination without clearing it first. A
		/// null destination throws here, whereas the Collection overload below silently does
		/// nothing.
		/// </summary>
		internal static void CopyCollection<T> (ObservableCollection<T> srcCol, ObservableCollection<T> destCol)
		{
			if (destCol == null)
			{
				throw new ArgumentNullException("destCol");
			}

			foreach (T o in srcCol)
			{
				destCol.Add(o);
			}
		}

		internal static void CopyCollection<T> (Collection<T> srcCol, Collection<T> destCol)
		{
			if (destCol == null)
			{
				return;
			}
			foreach (T o in srcCol)
			{
				destCol.Add(o);
			}
		}

		/// <summary>
		/// Returns the cursor in physical screen pixels, not device-independent units, which is the
		/// form Contains expects for its point.
		/// </summary>
		internal static Point GetCursorPosition ()
		{
			NativeMethods.POINT curPos;
			NativeMethods.GetCursorPos(out curPos);
			return new Point((double)curPos.X, (double)curPos.Y);
		}

		internal static bool Contains (FrameworkElement elem, Point pt)
		{
			return RibbonUtil.Contains(elem, pt, 0, 0);
		}

		/// <summary>
		/// The point must be in physical screen pixels. PointToScreen already yields pixels, but
		/// ActualWidth/ActualHeight are in DIPs, so they are scaled by M11. Example: 100×40 DIPs at
		/// 150% scaling (M11 = 1.5) gives a 150×60 pixel rect; with xMargin 5 Inflate widens it by
		/// 5 on each side, to 160 pixels.
		/// </summary>
		internal static bool Contains (FrameworkElement element, Point pt, int xMargin, int yMargin)
		{
			if (element == null)
			{
				return false;
			}

			// An element that is not connected to a presentation source has no screen position,
			// and PointToScreen would throw, so it is treated as not containing the point.
			if (PresentationSource.FromVisual(element) == null)
			{
				return false;
			}

			Point elementAbsPosition = element.PointToScreen(new Point(0, 0));
			Matrix transform = PresentationSource.FromVisual(element).CompositionTarget.TransformToDevice;

			double dpiFactor = transform.M11;
			Rect rect = new Rect(elementAbsPosition.X, elementAbsPosition.Y, element.ActualWidth * dpiFactor, element.ActualHeight * dpiFactor);
			rect.Inflate(xMargin, yMargin);
			return rect.Contains(pt);
		}

		/// <summary>
		/// Builds a borderless, topmost, 70% opaque window showing a snapshot of dragElem. The
		/// caller still has to position and show it. With rotate set, the snapshot is turned 90
		/// degrees and the window's width and height are swapped to match.
		/// </summary>
		internal static Window CreateDragDropWindow (FrameworkElement dragElem, bool rotate)
		{
			Window dragDropWindow = new Window();
			dragDropWindow.WindowStyle = WindowStyle.None;
			dragDropWindow.Topmost = true;
			dragDropWindow.ShowInTaskbar = false;
			dragDropWindow.Opacity = 0.7;
			dragDropWindow.AllowsTransparency = true;
			dragDropWindow.AllowDrop = false;
			dragDropWindow.Background = null;
			dragDropWindow.IsHitTestVisible = false;
			dragDropWindow.SizeToContent = SizeToContent.Manual;
			// Extended styles can only be changed once the HWND exists, so they are applied in
			// SourceInitialized. WS_EX_TRANSPARENT makes the window ignore mouse input, so drops
			// and hit tests reach whatever lies underneath it.
			dragDropWindow.SourceInitialized += delegate (object a, EventArgs b)
			{
				PresentationSource p = PresentationSource.FromVisual(dragDropWindow);
				IntPtr handle = IntPtr.Zero;
				if (p != null)
				{
					HwndSource source = p as HwndSource;
					if (source != null)
					{
						handle = source.Handle;
					}
					if (handle != IntPtr.Zero)
					{
						var value = NativeMethods.SetWindowLongPtr(handle, NativeMethods.GWL_EXSTYLE,
							(IntPtr)(NativeMethods.GetWindowLongPtr(handle, NativeMethods.GWL_EXSTYLE).ToInt32() |
							NativeMethods.WS_EX_LAYERED | NativeMethods.WS_EX_TRANSPARENT));
						RibbonUtil.UnreferencedParameter(value);
					}
				}
			};
			// The snapshot is rendered at 96 DPI from RenderSize truncated to whole pixels, so a
			// 120.7-wide element yields a 120-pixel-wide bitmap.
			RenderTargetBitmap bmp = new RenderTargetBitmap((int)dragElem.RenderSize.Width, (int)dragElem.RenderSize.Height, 96, 96,
										   PixelFormats.Pbgra32);
			bmp.Render(dragElem);
			Image image = new Image();
			image.Source = bmp;
			image.Stretch = Stretch.None;
			dragDropWindow.Width = rotate ? bmp.Height : bmp.Width;
			dragDropWindow.Height = rotate ? bmp.Width : bmp.Height;
			if (rotate)
			{
				image.LayoutTransform = new RotateTransform(90);
			}

			dragDropWindow.Content = image;
			return dragDropWindow;
		}

		/// <summary>
		/// Finds the element whose DataContext is the same reference as obj. Under each parent, the
		/// direct children are checked before any child's subtree is searched, so a shallow match
		/// under one parent wins over a deeper one beneath it. The parent itself is never tested.
		/// </summary>
		public static FrameworkElement GetTemplateElement (DependencyObject obj, DependencyObject parent)
		{
			if (obj == null || parent == null)
			{
				return null;
			}
			int childCount = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < childCount; i++)
			{
				FrameworkElement ele = VisualTreeHelper.GetChild(parent, i) as FrameworkElement;
				if (ele != null && ele.DataContext == obj)
				{
					return ele;
				}
			}
			for (int i = 0; i < childCount; i++)
			{
				FrameworkElement ele = GetTemplateElement(obj, VisualTreeHelper.GetChild(parent, i));
				if (ele != null)
				{
					return ele;
				}
			}
			return null;
		}


		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		internal static object GetGenericResourceStrict (string sName)
		{
			// A missing key makes the dictionary indexer return null, which becomes an exception
			// here. Callers that can handle absence should use TryGetGenericResourceStrict
			// instead.
			object value = RibbonUtil.TryGetGenericResourceStrict(sName);
			if (value == null)
			{
				throw new MissingManifestResourceException(String.Format(null, "Resource {0} could not be located", sName));
			}

			return value;
		}

		internal static object TryGetGenericResourceStrict (string sName)
		{
			// be defensive in case user explicitly modifies the merged ResourceDictionary that matches "/ZalvoVan;component/Themes/generic.xaml".
			//
			if (GenericResourceDictionary == null)
			{
				// Loaded through Application.LoadComponent only on the first call. Later calls
				// read the cached dictionary, so keys added to the application's own merged
				// dictionaries are not seen here.
				GenericResourceDictionary = (ResourceDictionary)Application.LoadComponent(new Uri("/ZalvoVan;component/Themes/generic.xaml", UriKind.Relative));
			}

			return GenericResourceDictionary[sName];
		}

		/// <summary>
		/// Appends to the caller's collection, so results accumulate across calls. Matching direct
		/// children are added before recursion, and matches are still descended into, so nested
		/// elements of the same type are collected too. The parent itself is never tested.
		/// </summary>
		public static void GetElementsOfType (DependencyObject parent, Type type, Collection<FrameworkElement> elements)
		{
			if (parent == null || type == null || elements == null)
			{
				return;
			}

			int childCount = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < childCount; i++)
			{
				FrameworkElement ele = VisualTreeHelper.GetChild(parent, i) as FrameworkElement;
				if (ele != null && type.IsInstanceOfType(ele))
				{
					elements.Add(ele);
				}
			}

			for (int i = 0; i < childCount; i++)
			{
				GetElementsOfType(VisualTreeHelper.GetChild(parent, i), type, elements);
			}


		}

		/// <summary>
		/// Depth-first pre-order search that also tests elem itself and stops at the first match in
		/// child order.
		/// </summary>
		public static Visual GetDescendantByType (Visual elem, Type typeToFind)
		{
			if (elem == null)
			{
				return null;
			}

			if (typeToFind.IsInstanceOfType(elem))
			{
				return elem;
			}

			Visual target = null;
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(elem); i++)
			{
				Visual child = VisualTreeHelper.GetChild(elem, i) as Visual;
				target = GetDescendantByType(child, typeToFind);
				if (target != null)
				{
					break;
				}
			}
			return target;
		}

		/// <summary>
		/// Name comparison is ordinal and case-sensitive.
		/// </summary>
		public static Visual GetDescendantByName (Visual elem, string name)
		{
			if (elem == null)
			{
				return null;
			}

			FrameworkElement fe = elem as FrameworkElement;

			if (fe != null && fe.Name == name)
			{
				return elem;
			}

			Visual target = null;
			// Forces each FrameworkElement's template to be built before its children are counted.
			// Without this, controls that have not been laid out yet report no template children
			// and the search would miss them.
			fe?.ApplyTemplate();
			for (int i = 0, count = VisualTreeHelper.GetChildrenCount(elem); i < count; i++)
			{
				Visual child = VisualTreeHelper.GetChild(elem, i) as Visual;
				target = GetDescendantByName(child, name);
				if (target != null)
				{
					break;
				}
			}

			return target;
		}

		public static FrameworkElement GetTemplatedChildByName (Control elem, string name)
		{
			if (elem == null || String.IsNullOrEmpty(name))
			{
				return null;
			}

			ControlTemplate template = elem.Template;
			if (template == null)
			{
				return null;
			}

			// FindName searches the template's name scope for this particular control instance.
			// Before the template has been applied, that scope is empty, so the lookup is retried
			// once after ApplyTemplate.
			FrameworkElement target = template.FindName(name, elem) as FrameworkElement;
			if (target == null)
			{
				elem.ApplyTemplate();
				target = template.FindName(name, elem) as FrameworkElement;
			}

			return target;
		}

		public static Visual GetAncestor (Visual element, Type type)
		{
			return RibbonUtil.GetAncestor(element, type, false);
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		public static Visual GetAncestor (Visual elem, Type type, bool searchTreeAbovePopup)
		{
			{
				FrameworkElement feElement = elem as FrameworkElement;
				while (feElement != null)
				{
					if (type.IsInstanceOfType(feElement))
					{
						return feElement;
					}

					FrameworkElement parent = VisualTreeHelper.GetParent(feElement) as FrameworkElement;
					if (parent == null && searchTreeAbovePopup && feElement != null)
					{
						parent = feElement.Parent as FrameworkElement;
					}
					feElement = parent;
				}
			}

			return null;
		}

		/// <summary>
		/// At each level, the types are tested in list order, so the nearest ancestor wins even if
		/// it matches a later type in the list. There is no logical-parent fallback, so the walk
		/// stops at a popup root.
		/// </summary>
		public static Visual GetAncestor (Visual elem, List<Type> typeList)
		{
			{
				FrameworkElement feElement = elem as FrameworkElement;
				while (feElement != null)
				{
					foreach (Type type in typeList)
					{
						if (type.IsInstanceOfType(feElement))
						{
							return feElement;
						}
					}

					feElement = VisualTreeHelper.GetParent(feElement) as FrameworkElement;
				}
			}

			return null;
		}

		// enumerates all child elements and returns them in a collection.
		//
		public static Collection<object> EnumerateChildren (Collection<object> objects)
		{
			Collection<object> ret = new Collection<object>();
			foreach (var o in objects)
			{
				RibbonUtil.EnumerateChildren(o, ret);
			}
			return ret;
		}

		// this will find child elements and return the children in a collection
		//
		public static void EnumerateChildren (object obj, Collection<object> enumeratedObjects)
		{
			// Both arguments are required because the collection doubles as the result and as the
			// record of visited objects.
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			if (enumeratedObjects == null)
			{
				throw new ArgumentNullException("enumeratedObjects");
			}

			// if this item was already enumerated, get out
			//
			if (enumeratedObjects.IndexOf(obj) >= 0)
			{
				return;
			}

			enumeratedObjects.Add(obj);

			// find children based on what type of object it is
			//
			RibbonPanelSource panelSource = obj as RibbonPanelSource;
			RibbonPanelSourceCollection panelSourceCollection = obj as RibbonPanelSourceCollection;
			RibbonPanel panel = obj as RibbonPanel;
			RibbonPanelCollection panelCollection = obj as RibbonPanelCollection;
			RibbonTab tab = obj as RibbonTab;
			RibbonTabCollection tabCollection = obj as RibbonTabCollection;
			RibbonControl ribbonControl = obj as RibbonControl;
			RibbonRowPanel rowPanel = obj as RibbonRowPanel;

			// Intermediate collections, such as tab.Panels or ribbonControl.Tabs, are passed in as
			// objects themselves, so they are also added to the result, followed by their members.
			// A panel contributes only its Source, and a tab only its Panels.
			if (panelSource != null)
			{
				foreach (var c in panelSource.ItemsRecursive)
				{
					RibbonUtil.EnumerateChildren(c, enumeratedObjects);
				}
			}
			else
			{
				if (panelSourceCollection != null)
				{
					foreach (var c in panelSourceCollection)
					{
						RibbonUtil.EnumerateChildren(c, enumeratedObjects);
					}
				}
				else
				{
					if (panel != null)
					{
						if (panel.Source != null && enumeratedObjects.IndexOf(panel.Source) < 0)
						{
							RibbonUtil.EnumerateChildren(panel.Source, enumeratedObjects);
						}

						return;
					}
					else
					{
						if (panelCollection != null)
						{
							foreach (var c in panelCollection)
							{
								RibbonUtil.EnumerateChildren(c, enumeratedObjects);
							}
						}
						else
						{
							if (tab != null)
							{
								RibbonUtil.EnumerateChildren(tab.Panels, enumeratedObjects);
								return;
							}
							else
							{
								if (tabCollection != null)
								{
									foreach (var c in tabCollection)
									{
										RibbonUtil.EnumerateChildren(c, enumeratedObjects);
									}
								}
								else
								{
									if (ribbonControl != null)
									{
										RibbonUtil.EnumerateChildren(ribbonControl.Tabs, enumeratedObjects);
										return;
									}
									else
									{
										if (rowPanel != null)
										{
											RibbonUtil.EnumerateChildren(rowPanel.ItemsRecursive, enumeratedObjects);
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// GetCursorPos reports physical pixels, so dividing by the DPI scale converts to DIPs
		/// before subtracting start, the grab offset inside the window. The result is clamped to
		/// the virtual screen. Example: virtual screen left 0 and width 1920, window width 300,
		/// cursor at 1900 DIPs, start.X 50 gives 1850; 1850 + 300 exceeds 1920, so X becomes 1620.
		/// </summary>
		internal static Point GetDraggedWindowPosition (Window wnd, Point start)
		{
			NativeMethods.POINT curPos;
			NativeMethods.GetCursorPos(out curPos);
			var dpiFactor = NativeMethods.GetDpiScale();
			Point point = new Point((double)curPos.X / dpiFactor - start.X, (double)curPos.Y / dpiFactor - start.Y);
			// The left/top bound is checked first. If the window is wider than the virtual screen,
			// the left edge is kept and the right edge overflows.
			if (point.X < SystemParameters.VirtualScreenLeft)
			{
				point.X = SystemParameters.VirtualScreenLeft;
			}
			else
			{
				if (point.X + wnd.ActualWidth > SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth)
				{
					point.X = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth - wnd.ActualWidth;
				}
			}
			if (point.Y < SystemParameters.VirtualScreenTop)
			{
				point.Y = SystemParameters.VirtualScreenTop;
			}
			else
			{
				if (point.Y + wnd.ActualHeight > SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight)
				{
					point.Y = SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight - wnd.ActualHeight;
				}
			}

			return point;
		}

		/// <summary>
		/// Converts '&amp;' access-key markup to WPF '_' markup. "&amp;&amp;" collapses to a
		/// literal '&amp;', the first lone '&amp;' becomes '_', and any later lone '&amp;' stays as
		/// it is. Example: "Save &amp;&amp; &amp;Close" becomes "Save &amp; &amp;Close" after the
		/// pair collapses, and then "Save &amp; _Close".
		/// </summary>
		public static string ConvertShortcut (string sText)
		{
			{
				int count = sText.Length;
				int nStartIndex = 0;
				nStartIndex = sText.IndexOf('&', nStartIndex);
				if (nStartIndex < 0)
				{
					return sText;
				}

				bool bShortcut = false;
				StringBuilder sb = new StringBuilder(sText);

				while (nStartIndex >= 0)
				{
					if (nStartIndex + 1 < count && sb[nStartIndex + 1] == '&')
					{
						sb.Remove(nStartIndex, 1);
					}
					else
					{
						if (!bShortcut)
						{
							sb[nStartIndex] = '_';
							bShortcut = true;
						}
					}
					// The search restarts one past the current position. After a "&&" collapse,
					// that skips the surviving '&', so it is not converted on the next pass.
					nStartIndex = sb.ToString().IndexOf('&', ++nStartIndex);
				}

				return sb.ToString();
			}
		}

		/// <summary>
		/// Packs the low byte of low into bits 0–7 and the low byte of high into bits 8–15.
		/// Example: MakeWord(0x1234, 0x56) = 0x5634.
		/// </summary>
		public static ushort MakeWord (int low, int high)
		{
			return (ushort)(((byte)((long)low & 0xff)) | ((ushort)((byte)((long)high & 0xff))) << 8);
		}

		/// <summary>
		/// Packs the low 16 bits of a and the low 16 bits of b into bits 0–31 of a non-negative
		/// long. Example: MakeLong(1, 2) = 0x20001 = 131073, and MakeLong(-1, -1) = 0xFFFFFFFF.
		/// </summary>
		public static long MakeLong (int a, int b)
		{
			return (long)((ushort)((ulong)((long)a & 0xffffL))) | (long)((ushort)((ulong)((long)b & 0xffffL))) << 16;
		}
		public static ushort Loword (int l)
		{
			return (ushort)((ulong)((long)l & 0xffffL));
		}

		/// <summary>
		/// The arithmetic shift fills from the sign, but the ushort cast keeps only bits 16–31. So
		/// Hiword(-1) is 0xFFFF and Hiword(0x12345678) is 0x1234.
		/// </summary>
		public static ushort Hiword (int l)
		{
			return (ushort)((ulong)((long)l >> 16));
		}

		public static byte Lobyte (int l)
		{
			return (byte)((long)l & 0xff);
		}

		/// <summary>
		/// Keeps bits 8–15 only: Hibyte(0x1234) is 0x12, while Lobyte gives 0x34.
		/// </summary>
		public static byte Hibyte (int l)
		{
			return (byte)((long)l >> 8);
		}

		/// <summary>
		/// Depth-first search through nested MenuItems in item order, returning the first match.
		/// Items that are not MenuItems, and their contents, are skipped.
		/// </summary>
		public static MenuItem FindMenuItemByTag (MenuBase menuBase, string sTag)
		{
			foreach (object item in menuBase.Items)
			{
				MenuItem menuItem = item as MenuItem;
				if (menuItem != null)
				{
					MenuItem item2 = RibbonUtil.FindMenuItemByTag(menuItem, sTag);
					if (item2 != null)
					{
						return item2;
					}
				}
			}

			return null;
		}

		private static MenuItem FindMenuItemByTag (MenuItem menuItem, string sTag)
		{
			{
				// Only string tags are compared, case-insensitively under the current culture, so
				// a non-string Tag never matches.
				string tag = menuItem.Tag as String;
				if (tag != null && String.Compare(tag, sTag, true, CultureInfo.CurrentCulture) == 0)
				{
					return menuItem;
				}

				foreach (object item in menuItem.Items)
				{
					MenuItem subMenuItem = item as MenuItem;
					if (subMenuItem != null)
					{
						MenuItem foundMenuItem = RibbonUtil.FindMenuItemByTag(subMenuItem, sTag);
						if (foundMenuItem != null)
						{
							return foundMenuItem;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Deliberately empty. Calling it marks a value or parameter as intentionally consumed.
		/// </summary>
		internal static void UnreferencedParameter (object obj)
		{

		}

		/// <summary>
		/// Copies only the listed properties. Anything else, such as ElementName, RelativeSource,
		/// UpdateSourceTrigger or StringFormat, keeps its value on the target. WPF rejects changes
		/// to a Binding that is already in use, so the target must be a fresh Binding.
		/// </summary>
		internal static void CopyBinding (Binding srcBinding, Binding targetBinding)
		{
			targetBinding.Source = srcBinding.Source;
			targetBinding.Path = srcBinding.Path;
			targetBinding.Converter = srcBinding.Converter;
			targetBinding.ConverterCulture = srcBinding.ConverterCulture;
			targetBinding.ConverterParameter = srcBinding.ConverterParameter;
			targetBinding.BindsDirectlyToSource = srcBinding.BindsDirectlyToSource;
			targetBinding.AsyncState = srcBinding.AsyncState;
			targetBinding.IsAsync = srcBinding.IsAsync;
			targetBinding.Mode = srcBinding.Mode;
			targetBinding.FallbackValue = srcBinding.FallbackValue;
		}

		/// <summary>
		/// Searches the compiled XAML dictionaries embedded in an assembly for an implicit
		/// DataTemplate keyed by type, and returns the first one found in manifest and entry order.
		/// The core library that defines object is skipped outright.
		/// </summary>
		internal static DataTemplate FindDataTemplate (Type type, Assembly assembly)
		{
			if (typeof(object).Assembly == assembly)
			{
				return null;
			}

			// search app resources and recursive search the merged dictionary from top down
			// this will always find the first one encountered
			//
			DataTemplateKey key = new DataTemplateKey(type);

			string[] manifestResourceNames = assembly.GetManifestResourceNames();
			foreach (string mrName in manifestResourceNames)
			{
				Stream stream = assembly.GetManifestResourceStream(mrName);
				if (stream != null)
				{
					// get the name of the resource
					// e.g. "nav/launchbar/src/launchbarresources.baml"
					//
					// then build that into a resource dictionary, looking for the template
					//
					ResourceReader reader = new ResourceReader(stream);
					foreach (DictionaryEntry de in reader)
					{
						string resName = de.Key as string;
						if (resName != null && resName.IndexOf(".baml", StringComparison.CurrentCultureIgnoreCase) >= 0)
						{
							// The assembly's short name is taken as the manifest name up to its
							// first dot, and the .baml entry is mapped back to its .xaml pack
							// path. Example: manifest "Sample.g.resources" with entry
							// "themes/a.baml" gives "/Sample;component/themes/a.xaml".
							int i = mrName.IndexOf('.');
							string tmp = i < 0 ? mrName : mrName.Substring(0, i);
							string tmp2 = "/" + tmp + ";component/" + resName.Replace(".baml", ".xaml");
							Uri uri = new Uri(tmp2, UriKind.Relative);
							// Every matching dictionary is loaded until a template is found, so
							// the cost grows with the number of .baml entries searched.
							ResourceDictionary resDictionary = Application.LoadComponent(uri) as ResourceDictionary;
							if (resDictionary != null)
							{
								DataTemplate dt = resDictionary[key] as DataTemplate;
								if (dt != null)
								{
									return dt;
								}
							}
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Walks the visual tree upward from element. IsSubclassOf is false for the type itself, so
		/// a DataContext whose type is exactly typeToFind is passed over; only derived types match.
		/// </summary>
		internal static object FindDataContext (FrameworkElement element, Type typeToFind)
		{
			while (element != null)
			{
				if (element.DataContext != null && element.DataContext.GetType().IsSubclassOf(typeToFind))
				{
					return element.DataContext;
				}
				element = VisualTreeHelper.GetParent(element) as FrameworkElement;
			}


			return null;
		}

		/// <summary>
		/// Returns every decoded frame, for example each size in an icon file. Any SystemException
		/// during decoding yields null instead of propagating.
		/// </summary>
		internal static ReadOnlyCollection<BitmapFrame> LoadImage (Uri uri)
		{
			try
			{
				BitmapDecoder bmpDecoder = BitmapDecoder.Create(uri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
				return bmpDecoder?.Frames;
			}
			catch (System.SystemException ex)
			{
				UnreferencedParameter(ex);
			}
			return null;
		}

		/// <summary>
		/// Example: 5e-7 counts as zero, but -1e-6 does not, because the test is strictly less than
		/// FuzzValue.
		/// </summary>
		internal static bool IsFuzzyZero (double value)
		{
			return Math.Abs(value) < RibbonUtil.FuzzValue;
		}

		/// <summary>
		/// Maps a date to a localized group label using whole calendar days between midnights, so
		/// the time of day is ignored. dayWeekBias is the number of days since Sunday. Example:
		/// today is Wednesday (bias 3) and dt was Monday, so ta = 2 and 2 &lt; 3 selects the
		/// per-weekday key ending in "Monday". The previous Friday (ta = 5) falls to the next
		/// bucket because 5 &lt; 10. On a Sunday the bias is 0, so the weekday bucket is never
		/// used.
		/// </summary>
		internal static string GetTimeGroup (DateTime dt)
		{
			int dayWeekBias = (int)DateTime.Today.DayOfWeek;
			DateTime today = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 0, 0, 0);
			DateTime cmp = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
			TimeSpan ta = today - cmp;
			if (ta.TotalDays == 0)
			{
				return LocalizeRibbonText.Instance["ID_RB2010"];
			}
			if (ta.TotalDays == 1)
			{
				return LocalizeRibbonText.Instance["ID_RB2011"];
			}

			if (ta.TotalDays < dayWeekBias)
			{
				return LocalizeRibbonText.Instance["ID_RB222" + dt.DayOfWeek];
			}

			if (ta.TotalDays < (dayWeekBias + 7))
			{
				return LocalizeRibbonText.Instance["ID_RB2014"];
			}

			if (ta.TotalDays < (dayWeekBias + 7 * 2))
			{
				return LocalizeRibbonText.Instance["ID_RB2228"];
			}

			if (ta.TotalDays < (dayWeekBias + 7 * 3))
			{
				return LocalizeRibbonText.Instance["ID_RB2229"];
			}

			// The calendar-month test is reached only after the three weekly buckets. It also
			// covers a December date when today is in January of the following year.
			if ((dt.Month == DateTime.Today.Month - 1 && dt.Year == DateTime.Today.Year) || (dt.Month == 12 && DateTime.Today.Month == 1 && dt.Year == DateTime.Today.Year - 1))
			{
				return LocalizeRibbonText.Instance["ID_RB2230"];
			}

			return LocalizeRibbonText.Instance["ID_RB2231"];
		}

		/// <summary>
		/// An empty or null extension returns the bare localized text. Otherwise the result is
		/// cached per extension, so the registry is read at most once for each distinct string.
		/// </summary>
		internal static string GetFileTypeGroup (string strExt)
		{
			if (String.IsNullOrEmpty(strExt))
			{
				return LocalizeRibbonText.Instance["ID_RB3558"];
			}

			if (!FileDescriptionDir.ContainsKey(strExt))
			{
				// Fallback text is the extension without dots, upper-cased, plus the localized
				// suffix: ".txt" becomes "TXT " followed by that text.
				string desc = String.Format("{0} {1}", strExt.Trim(new char[] { '.' }).ToUpper(), LocalizeRibbonText.Instance["ID_RB3558"]);
				// Two-step lookup under HKEY_CLASSES_ROOT. The extension key's default value names
				// a class key, whose default value is the friendly description. Each step that
				// finds a non-empty value replaces desc, so a missing class key leaves the class
				// name as the description.
				RegistryKey reg = Registry.ClassesRoot.OpenSubKey(strExt);
				if (reg != null)
				{
					string ext = reg.GetValue("") as string;
					if (!String.IsNullOrEmpty(ext))
					{
						desc = ext;
						reg = Registry.ClassesRoot.OpenSubKey(ext);
						if (reg != null)
						{
							ext = reg.GetValue("") as string;
							if (!String.IsNullOrEmpty(ext))
							{
								desc = ext;
							}
						}
					}
				}

				FileDescriptionDir.Add(strExt, desc);
			}

			return FileDescriptionDir[strExt];
		}

		internal static char CookieSeparator { get; } = '/';

		/// <summary>
		/// Produces "tag=id_sText_name", or "id_sText_name" when tag is empty. Example: ("t", "1",
		/// "Open", "b") gives "t=1_Open_b". Null parts concatenate as empty strings.
		/// </summary>
		internal static string FormatCookie (string tag, string id, string sText, string name)
		{
			string retval = "";
			if (!String.IsNullOrEmpty(tag))
			{
				retval += tag + "=";
			}
			return retval + id + "_" + sText + "_" + name;
		}

		/// <summary>
		/// Gets the visual parent.
		/// </summary>
		/// <param name="reference">The reference.</param>
		public static DependencyObject GetVisualParent (DependencyObject reference)
		{

			// We need to find the visual parent so that this search algorithm
			// will work correctly in the presence of 2D and 3D Visual objects
			// that are contained within container objects.
			DependencyObject parent;

			if (reference is Visual || reference is Visual3D)
			{
				parent = VisualTreeHelper.GetParent(reference);
			}
			else
			{
				// Content elements have no visual parent of their own, so their logical Parent
				// chain is climbed past further content elements until a 2D or 3D visual is found.
				// Any other kind of parent, or any non-content input, gives null.
				FrameworkContentElement fce = reference as FrameworkContentElement;
				if (fce == null)
				{
					return null;
				}

				parent = fce.Parent;
				while (parent != null)
				{
					Visual v = parent as Visual;
					if (v != null)
					{
						return v;
					}

					Visual3D v3d = parent as Visual3D;
					if (v3d != null)
					{
						return v3d;
					}

					FrameworkContentElement fel = parent as FrameworkContentElement;
					if (fel != null)
					{
						parent = fel.Parent;
					}
					else
					{
						return null;
					}
				}
			}

			return parent;
		}

		/// <summary>
		/// Starts at child itself. Without a name, the first T up the chain is returned. With a
		/// name, an ancestor of type T that has a different name is skipped, and the search stops
		/// without a result if that skipped node is top. Example: searching for a Grid named "Root"
		/// passes over unnamed Grids until it reaches "Root".
		/// </summary>
		public static T FindVisualParent<T> (object child, string name = null, DependencyObject top = null) where T : DependencyObject
		{
			// on full framework we need to find the visual parent so that this search algorithm
			// will work correctly in the presence of 2D and 3D Visual objects that are contained
			// within container objects.
			for (DependencyObject current = child as DependencyObject;
				current != null;
				current = RibbonUtil.GetVisualParent(current))
			{
				T t = current as T;

				if (t != null)
				{
					if (!String.IsNullOrEmpty(name))
					{
						if (current is FrameworkElement feNode && name == feNode.Name)
						{
							return t;
						}

						if (current != top)
						{
							continue;
						}
						else
						{
							break;
						}
					}
					return t;
				}
			}
			return null;
		}



		/// <summary>
		/// Performs a button's action without a real click, so it can be used from keyboard
		/// activation. A disabled or null button is ignored. No separate CanExecute call is made
		/// before the command runs.
		/// </summary>
		internal static void ActivateButton (ButtonBase button)
		{
			if (button == null || !button.IsEnabled)
			{
				return;
			}

			// if we are working with menu items in combo boxes run a specific logic
			if (button is MenuCommandButton && button.DataContext != null && button.DataContext is DocumentItem)
			{
				// A synthetic PreviewMouseLeftButtonUp, raised on the enclosing ListBox with the
				// button as its source, lets the list's own mouse handling select and act on the
				// document entry.
				ListBox listBox = RibbonUtil.FindVisualParent<ListBox>(button);
				if (listBox != null)
				{
					MouseButtonEventArgs mouseArgs = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left);
					mouseArgs.RoutedEvent = ButtonBase.PreviewMouseLeftButtonUpEvent;
					mouseArgs.Source = button;
					listBox.RaiseEvent(mouseArgs);
				}
			}
			else
			{
				// all keyboard targets need to implement this interface
				IKeyboardActivatable activatable = button as IKeyboardActivatable;
				if (activatable != null)
				{
					// Buttons that implement IKeyboardActivatable handle activation entirely
					// themselves, so neither their command nor Click is raised here.
					activatable.Activate();
					return;
				}

				if (button.Command != null)
				{
					RoutedCommand routedCommand = button.Command as RoutedCommand;
					if (routedCommand != null)
					{
						// Passing the button as the target lets CommandBindings along the button's
						// element route handle the routed command.
						routedCommand.Execute(button.CommandParameter, button);
					}
					else
					{
						button.Command.Execute(button.CommandParameter);
					}
				}
				else
				{
					// Raises only the Click routed event; the button's OnClick override is not
					// called.
					button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent, button));
				}
			}
		}

		/// <summary>
		/// InputHitTest usually returns an inner element, such as a TextBlock inside the template,
		/// so ContainerFromElement walks up to the owning ListBoxItem. PointFromScreen throws
		/// InvalidOperationException when the list is not connected to a presentation source, and
		/// that case returns null.
		/// </summary>
		internal static ListBoxItem GetListBoxHitItem (ListBox listBox)
		{
			try
			{
				Point ScreenCoordinate = GetCursorPosition();
				Point ListBoxCoordinate = listBox.PointFromScreen(ScreenCoordinate);

				// InputHitTest returns an UIElement. the selected ListBoxItem is a wrapper for UIElement.
				object hitElement = listBox.InputHitTest(ListBoxCoordinate);

				//this may return a TextBlock...
				if (hitElement != null)
				{
					return listBox.ContainerFromElement(hitElement as DependencyObject) as ListBoxItem;
				}
			}
			catch (InvalidOperationException)
			{
			}
			return null;
		}
		/// <summary>
		/// Ordinal, case-sensitive match on Id, searched depth-first: each item is tested before
		/// its Children when searchSubItems is set. The foreach casts every element to RibbonItem,
		/// so an element of any other type throws.
		/// </summary>
		internal static RibbonItem FindItem (string id, IEnumerable enumerable, bool searchSubItems)
		{
			if (String.IsNullOrEmpty(id))
			{
				return null;
			}

			foreach (RibbonItem item in enumerable)
			{
				if (String.CompareOrdinal(item.Id, id) == 0)
				{
					return item;
				}

				if (searchSubItems)
				{
					IEnumerable subItems = item.Children as IEnumerable;
					if (subItems != null)
					{
						RibbonItem wantedItem = RibbonUtil.FindItem(id, subItems, searchSubItems);
						if (wantedItem != null)
						{
							return wantedItem;
						}
					}
				}
			}

			return null;
		}

		internal static RibbonItem FindItem (string id, IEnumerable enumerable)
		{
			return RibbonUtil.FindItem(id, enumerable, false);
		}

		/// <summary>
		/// Example: Size(0, 10) and Size(NaN, 5) are both invalid; both dimensions must be finite
		/// and strictly positive.
		/// </summary>
		internal static bool IsValidNonZeroSize (Size size)
		{
			if (!RibbonUtil.IsValidNonZeroLength(size.Width))
			{
				return false;
			}
			return RibbonUtil.IsValidNonZeroLength(size.Height);
		}

		internal static bool IsValidNonZeroLength (Double length)
		{
			return (length > 0.0 && !Double.IsInfinity(length) && !Double.IsNaN(length));
		}

		/// <summary>
		/// Moves items so that those listed in newOrder come first, in that order. Entries of
		/// newOrder that are absent still advance the target index. Items not in newOrder are then
		/// placed after their nearest earlier non-deferred neighbour from the original order, or
		/// else before the nearest later one. Example: [X, A, B] with newOrder [B, A] becomes [B,
		/// A, X] and then [B, X, A].
		/// </summary>
		internal static void ReorderItems<T> (ObservableCollection<T> collectionToReorder, ObservableCollection<T> newOrder)
		{
			if (collectionToReorder.Count < 1 || newOrder.Count < 1)
			{
				return;
			}

			// currentOrder is a snapshot taken before any move, because the neighbour search for
			// deferred items needs the original positions.
			Collection<T> currentOrder = new Collection<T>();
			Collection<T> deferredItems = new Collection<T>();

			foreach (T currentItem in collectionToReorder)
			{
				currentOrder.Add(currentItem);
				if (newOrder.IndexOf(currentItem) < 0)
				{
					deferredItems.Add(currentItem);
				}
			}

			int index = 0;
			foreach (T item in newOrder)
			{
				int currentIndex = collectionToReorder.IndexOf(item);
				if (currentIndex >= 0 && currentIndex != index)
				{
					collectionToReorder.Move(currentIndex, index);
				}
				index++;
			}

			for (int i = 0; i < deferredItems.Count; i++)
			{
				T item = deferredItems[i];
				int originalIndex = currentOrder.IndexOf(item);
				int currentIndex = collectionToReorder.IndexOf(item);

				if (originalIndex >= 0 && currentIndex >= 0)
				{
					index = -1;

					for (int previousIndex = originalIndex - 1; previousIndex >= 0; previousIndex--)
					{
						T previousItem = currentOrder[previousIndex];
						if (deferredItems.IndexOf(previousItem) < 0)
						{
							index = collectionToReorder.IndexOf(previousItem) + 1;
							break;
						}
					}

					if (index < 0)
					{
						for (int nextIndex = originalIndex + 1; nextIndex < currentOrder.Count; nextIndex++)
						{
							T nextItem = currentOrder[nextIndex];
							if (deferredItems.IndexOf(nextItem) < 0)
							{
								index = collectionToReorder.IndexOf(nextItem);
								break;
							}
						}
					}

					if (index >= 0)
					{
						if (currentIndex != index)
						{
							collectionToReorder.Move(currentIndex, index);
						}
						// A placed item leaves the deferred list, so it can anchor later deferred
						// items; a run of consecutive deferred items therefore keeps its original
						// order. An item with no anchor stays where it is.
						deferredItems.RemoveAt(i--);
					}
				}
			}
		}

		/// <summary>
		/// In-place insertion sort, O(n²). Shifting only when the comparison is strictly greater
		/// keeps equal elements in their original order. Example: [b1, a, b2] ordered by letter
		/// becomes [a, b1, b2].
		/// </summary>
		internal static void StableSort<T> (IList<T> list, Comparison<T> comparison)
		{
			if (list == null)
			{
				throw new ArgumentNullException("list");
			}

			if (comparison == null)
			{
				throw new ArgumentNullException("comparison");
			}

			for (int i = 1; i < list.Count; i++)
			{
				T value = list[i];
				int j = i - 1;

				while (j >= 0 && comparison(list[j], value) > 0)
				{
					list[j + 1] = list[j];
					j--;
				}

				list[j + 1] = value;
			}
		}

		/// <summary>
		/// Returns a copy of keyTipRect. Inside a RibbonControl that is top-docked, not truncated
		/// and not auto-hiding its panel bar, Y is moved to half the element's height plus half its
		/// font size. Example: height 24 and FontSize 12 give Y = 18. X and size are unchanged.
		/// </summary>
		internal static Rect AdjustKeyTipLocationForButtonInTabBar (PanelTitleBarDock dock, Rect keyTipRect, Control element)
		{
			UnreferencedParameter(dock);

			Rect rect = new Rect(keyTipRect.Location, keyTipRect.Size);

			RibbonControl rc;
			if ((rc = RibbonUtil.GetAncestor(element, typeof(RibbonControl)) as RibbonControl) != null)
			{
				if (!rc.IsTruncated && rc.Dock == RibbonDock.Top && rc.AutoHideMode != RibbonAutoHideMode.HidePanelBar)
				{
					rect.Y = (element.ActualHeight / 2) + (element.FontSize / 2);
				}
			}

			return rect;
		}

		/// <summary>
		/// Buttons in a ribbon docked left, right or floating get a -90° rotation about their
		/// centre; in every other case, including when there is no ribbon ancestor, the result is
		/// null.
		/// </summary>
		internal static Transform GetTransformForButtonInTabBar (PanelTitleBarDock dock, Control element)
		{
			Transform transform = null;

			RibbonControl rc;
			if ((rc = RibbonUtil.GetAncestor(element, typeof(RibbonControl)) as RibbonControl) != null)
			{
				RibbonDock rcDock = rc.Dock;
				if (rcDock == RibbonDock.Left || rcDock == RibbonDock.Right || rcDock == RibbonDock.Floating)
				{
					transform = new RotateTransform(-90, element.ActualWidth / 2, element.ActualHeight / 2);
				}
			}

			return transform;
		}

		/// <summary>
		/// Checks element itself and then its visual parents, requiring an exact Name match. The
		/// walk stops as soon as a non-visual object, such as a content element, is reached,
		/// instead of crossing into the logical tree.
		/// </summary>
		internal static T FindAncestor<T> (DependencyObject element, string name) where T : FrameworkElement
		{
			while (element != null)
			{
				T t = element as T;
				if (t != null && t.Name == name)
				{
					return t;
				}

				if (!(element is Visual) && !(element is Visual3D))
				{
					break;
				}

				element = VisualTreeHelper.GetParent(element);
			}

			return null;
		}

		/// <summary>
		/// Depth-first pre-order search: a T deep inside the first child is returned before a
		/// direct T child that comes later. The parent itself is not tested.
		/// </summary>
		internal static T FindVisualChild<T> (DependencyObject parent) where T : DependencyObject
		{
			int numChildren = VisualTreeHelper.GetChildrenCount(parent);
			for (int n = 0; n < numChildren; ++n)
			{
				DependencyObject child = VisualTreeHelper.GetChild(parent, n);
				T t = child as T;
				if (t != null)
				{
					return t;
				}
				else
				{
					T tChild = FindVisualChild<T>(child);
					if (tChild != null)
					{
						return tChild;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Cached device scale (M11 of TransformToDevice, for example 1.5 at 150% scaling). It
		/// stays 0 until GetDpiValue is first given an element.
		/// </summary>
		internal static double dpiValue { get; set; } = 0;
		internal static double GetDpiValue (FrameworkElement element)
		{
			// Only the first successful call measures anything; later calls return the cached
			// value whichever element they pass, so a monitor with a different scale still gets
			// the first value.
			if (dpiValue <= 0 && element != null)
			{
				var m = PresentationSource.FromVisual(element).CompositionTarget.TransformToDevice;
				dpiValue = (m.M11);
			}

			return dpiValue;
		}
	}
}
