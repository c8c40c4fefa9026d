/*
 * Holds the library's shared routed commands and the class-level command bindings that route them
 * to static handlers. The static constructor creates all five commands and binds the spin,
 * stop-search and main-menu-item commands on every RepeatButton or Button; other control types opt
 * in to the generic commands through RegisterGenericCommandTarget. When a generic command runs,
 * the handler works out the clicked item and its containing list button, then calls the first
 * command handler found on the item, the list button or the sending control, and reports the click
 * through ComponentManager.FireItemExecutedEvent. The can-execute handler uses the same lookup
 * order.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using EvnoTec.Internal.Windows;
using EvnoTec.Private.Windows;
using EvnoTec.Private.Windows.ToolBars;
using EvnoTec.Windows;

namespace EvnoTec.Windows
{
	static class InternalCommands
	{
		private static RoutedCommand mGenericCommand;
		private static RoutedCommand mGenericNoExecutionCommand;
		private static RoutedCommand mSpinCommand;
		private static RoutedCommand mStopSearchCommand;
		private static RoutedCommand mApplicationMenuMainMenuItemCommand;

		public static RoutedCommand GenericCommand
		{
			get { return mGenericCommand; }
		}

		public static RoutedCommand GenericNoExecutionCommand
		{
			get { return mGenericNoExecutionCommand; }
		}

		public static RoutedCommand SpinCommand
		{
			get { return mSpinCommand; }
		}

		public static RoutedCommand StopSearchCommand
		{
			get { return mStopSearchCommand; }
		}

		public static RoutedCommand ApplicationMenuMainMenuItemCommand
		{
			get { return mApplicationMenuMainMenuItemCommand; }
		}

		internal static void RegisterGenericCommandTarget(Type type)
		{
			// The option is read once for each type registered, so changing it later has no effect
			// on types already registered.
			CanExecuteRoutedEventHandler canExecute = null;
			if (ComponentManager.CommandHandlerOption
				!= CommandHandlerOption.NeverCallCanExecute)
				canExecute = CanExecuteGenericCommand;
			CommandManager.RegisterClassCommandBinding(
				type,
				new CommandBinding(GenericCommand, OnExecuteGenericCommand, canExecute));
			// This command gets only a can-execute handler, so it reports enablement through the
			// same lookup but has no execute handler here.
			CommandManager.RegisterClassCommandBinding(
				type,
				new CommandBinding(GenericNoExecutionCommand, null, canExecute));
		}

		static InternalCommands()
		{
			mGenericCommand = new RoutedCommand("GenericCommand", typeof(InternalCommands));
			mGenericNoExecutionCommand =
				new RoutedCommand("GenericNoExecutionCommand", typeof(InternalCommands));
			mSpinCommand = new RoutedCommand("SpinCommand", typeof(RepeatButton));
			mStopSearchCommand = new RoutedCommand("StopSearchCommand", typeof(RepeatButton));
			mApplicationMenuMainMenuItemCommand = new RoutedCommand("ApplicationMenuMainMenuItemCommand", typeof(Button));
			// Class bindings apply to every instance of the class, so any RepeatButton or Button
			// can raise these commands.
			CommandManager.RegisterClassCommandBinding(typeof(RepeatButton),
				new CommandBinding(SpinCommand, OnSpinCommandExecute, CanExecuteSpinCommand));
			CommandManager.RegisterClassCommandBinding(typeof(Button),
				new CommandBinding(StopSearchCommand, OnExecuteStopSearchCommand, CanExecuteStopSearchCommand));
			CommandManager.RegisterClassCommandBinding(typeof(Button),
				new CommandBinding(ApplicationMenuMainMenuItemCommand, OnExecuteApplicationMenuMainMenuItemCommand, CanExecuteApplicationMenuMainMenuItemCommand));
		}
		
		private delegate void OnExecuteGenericCommandDelegate(object sender, ExecutedRoutedEventArgs args);

		/// <summary>
		/// The sender must implement ICommandTarget; every type passed to
		/// RegisterGenericCommandTarget has to meet this or the handler throws.
		/// </summary>
		private static void OnExecuteGenericCommand(
			object sender,
			ExecutedRoutedEventArgs args)
		{
			RibbonPanel panel = null;
			RibbonPanelControl ribbonPanelControl = sender as RibbonPanelControl;
			// The ribbon select mode is set before any handler runs, based on whether the sending
			// panel is contextual.
			if (ribbonPanelControl != null)
			{
				panel = ribbonPanelControl.Panel;
				bool selectMode = panel.IsContextualPanel;
				ComponentManager.HostService.SetRibbonSelectMode(selectMode);
			}

			ICommandTarget commandTarget = sender as ICommandTarget;
			if (commandTarget == null)
				throw new InvalidOperationException(
					"Type does not support ICommandTarget interface. Please implement this interface.");

			MenuControl menuControl = sender as MenuControl;
			// An open menu is closed first, and the same handler is queued again at
			// ApplicationIdle priority with the same arguments; on that second pass the menu is
			// closed, so the command proceeds.
			if (menuControl != null && menuControl.Menu.IsOpen)
			{
				menuControl.Menu.IsOpen = false;
				menuControl.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, 
					new OnExecuteGenericCommandDelegate(OnExecuteGenericCommand), sender, args);
				return;
			}

			ToolBarControl toolBarControl = sender as ToolBarControl;
			if (toolBarControl != null)
			{
				// TFS#37076: close dropdown menu on candtainer
				toolBarControl.IsOverflowOpen = false;
			}
			// TFS#23300: ignore commands for preview controls
			else if (sender is RibbonPanelPreviewControl)
				return;

			RibbonCommandItem commandItem = null;
			RibbonListButton containingListButton = args.Parameter as RibbonListButton;
			ListItemButton itemButton = args.OriginalSource as ListItemButton;
			RibbonItem parentContainer = null;
			// For a list item button, the list comes from its ContainerItem and the item from the
			// command parameter. A menu item inside a ComboBox also closes the dropdown and
			// records the combo's data context as the parent container.
			if (itemButton != null)
			{
				containingListButton = itemButton.ContainerItem as RibbonListButton;

				commandItem = args.Parameter as RibbonCommandItem;
				if (commandItem is RibbonMenuItem)
				{
					ComboBox comboBox =
						RibbonUtil.GetAncestor(itemButton, typeof(ComboBox), true)
							as ComboBox;
					if (comboBox != null)
					{
						comboBox.IsDropDownOpen = false;
						parentContainer = comboBox.DataContext as RibbonItem;
					}
				}
			}
			else
			{
				ListItemCheckBox itemCheckBox = args.OriginalSource as ListItemCheckBox;
				if (itemCheckBox != null)
				{
					containingListButton = itemCheckBox.ContainerItem as RibbonListButton;

				}
				else
				{
					FrameworkElement element = args.OriginalSource as FrameworkElement;
					if (element != null)
						containingListButton = element.DataContext as RibbonListButton;
				}
				commandItem = args.Parameter as RibbonCommandItem;
			}
			// When no combo box was found, the containing list button is reported as the parent
			// container.
			if (parentContainer == null)
			{
				parentContainer = containingListButton;
			}

			if (commandItem != null)
				commandTarget.OnPreviewExecute(commandItem);

			// Only the first handler found runs: the item's own handler, then the list button's
			// handler given the item (possibly null), then the sender's handler. An unpinned
			// slide-out popup is closed only after an item handler runs.
			if (commandItem != null
				&& commandItem.CommandHandlerInternal != null)
			{
				commandItem.CommandHandlerInternal.Execute(commandItem);
				if (panel != null)
				{
					if (!panel.IsPinned
						&& RibbonSlideOutPanelPopup.OpenPopup != null
						&& RibbonSlideOutPanelPopup.OpenPopup.IsOpen)
						RibbonSlideOutPanelPopup.OpenPopup.IsOpen = false;
				}
			}
			else if (containingListButton != null
				&& containingListButton.CommandHandlerInternal != null)
			{
				containingListButton.CommandHandlerInternal.Execute(commandItem);
			}
			else
			{
				if (commandTarget.CommandHandlerInternal != null)
					commandTarget.CommandHandlerInternal.Execute(commandItem);
			}

			FrameworkElement element2 = args.OriginalSource as FrameworkElement;
			// The executed event fires even when no handler was found.
			FireItemExecutedEvent(commandItem, parentContainer, element2, commandTarget);
		}

		/// <summary>
		/// Maps the sending control's type to the host reported with the event, defaulting to
		/// Ribbon. Panel and tab are filled in only for ribbon, panel-frame or gallery senders,
		/// from the nearest RibbonPanelControl above the clicked element.
		/// </summary>
		internal static void FireItemExecutedEvent(RibbonItem clickedItem, RibbonItem parentContainer, FrameworkElement elem, object target)
		{
			RibbonItemHost host = RibbonItemHost.Ribbon;
			RibbonPanel panel = null;
			RibbonTab tab = null;

			if (target is RibbonControl || target is RibbonPanelFrame || target is GalleryControl)
			{
				host = RibbonItemHost.Ribbon;
				if (elem != null)
				{
					RibbonPanelControl panelControl = RibbonUtil.GetAncestor(elem, typeof(RibbonPanelControl), true) as RibbonPanelControl;
					if (panelControl != null)
					{
						panel = panelControl.Panel;
						tab = panelControl.Tab;
					}
				}

			}
			else if (target is MenuControl)
			{
				host = RibbonItemHost.ApplicationMenu;
			}
			else if (target is StatusBarControl)
			{
				host = RibbonItemHost.StatusBar;
			}
			else if (target is ToolBarControl)
			{
				host = RibbonItemHost.QuickAccessToolBar;
			}

			ComponentManager.FireItemExecutedEvent(host, clickedItem, parentContainer, panel, tab);
		}

		private static void CanExecuteGenericCommand(object sender, CanExecuteRoutedEventArgs args)
		{
			ICommandTarget commandTarget = sender as ICommandTarget;
			if (commandTarget == null)
				throw new InvalidOperationException(
					"Type does not support ICommandTarget interface. Please implement this interface.");

			// Under the visible-only option, a hidden control reports executable without asking
			// any handler.
			if (ComponentManager.CommandHandlerOption == CommandHandlerOption.CallCanExecuteForVisibleOnly)
			{
				UIElement element = sender as UIElement;
				if (element != null && !element.IsVisible)
				{ // DO NOT RUN YET, but don't run the Command at the end either
					args.CanExecute = true;
					args.Handled = true;
					return;
				}
			}

			RibbonPanelPreviewControl ribPreviewControl = sender as RibbonPanelPreviewControl;
			if (ribPreviewControl != null)
			// TFS#23300: ignore commands for preview controls
			{
				args.CanExecute = true;
				args.Handled = true;
				return;
			}

			// Without a parameter the item comes from the source's DataContext; for a ComboButton
			// bound to a list button, the list's Current member is used instead.
			object commandItem = args.Parameter;
			if (commandItem == null)
			{
				FrameworkElement element = args.OriginalSource as FrameworkElement;
				if (element != null)
				{
					commandItem = element.DataContext;
					// TFS#6823: use current member for ComboBox
					RibbonListButton listButton = commandItem as RibbonListButton;
					if (listButton != null && listButton.Current != null
						&& element is ComboButton)
						commandItem = listButton.Current;
				}
			}

			RibbonCommandItem ribbonCommandItem = null;
			RibbonListButton listButton1 = commandItem as RibbonListButton;
 
			// Mirrors the item and list lookup in OnExecuteGenericCommand, so enablement and
			// execution consult the same handler.
			ListItemButton itemButton = args.OriginalSource as ListItemButton;
			if (itemButton != null)
			{
				listButton1 = itemButton.ContainerItem as RibbonListButton;
				ribbonCommandItem = commandItem as RibbonCommandItem;
			}
			else
			{
				ListItemCheckBox itemCheckBox = args.OriginalSource as ListItemCheckBox;
				if (itemCheckBox != null)
				{
					listButton1 = itemCheckBox.ContainerItem as RibbonListButton;
				}
				else
				{
					FrameworkElement element = args.OriginalSource as FrameworkElement;
					if (element != null)
						listButton1 = element.DataContext as RibbonListButton;
				}
				ribbonCommandItem = commandItem as RibbonCommandItem;
			}

			// The item handler receives the raw item, which can be the list's Current; the list
			// and sender handlers receive it only when it is a RibbonCommandItem, otherwise null.
			if (ribbonCommandItem != null
				&& ribbonCommandItem.CommandHandlerInternal != null)
			{
				args.CanExecute = ribbonCommandItem.CommandHandlerInternal.CanExecute(commandItem);
			}
			else if (listButton1 != null
					&& listButton1.CommandHandlerInternal != null)
			{
				args.CanExecute = listButton1.CommandHandlerInternal.CanExecute(
					ribbonCommandItem);
			}
			else
				if (commandTarget.CommandHandlerInternal != null)
				args.CanExecute = commandTarget.CommandHandlerInternal.CanExecute(
					ribbonCommandItem);
			// Always marked handled, so the query stops here; if no handler was found, CanExecute
			// keeps its default of false.
			args.Handled = true;
		}


		/// <summary>
		/// The parameter must be a string holding an integer: "1" spins with true, "0" with false.
		/// A null parameter throws ArgumentNullException, a non-string throws InvalidCastException
		/// and non-numeric text throws FormatException.
		/// </summary>
		private static void OnSpinCommandExecute(
			object sender,
			ExecutedRoutedEventArgs args)
		{
			FrameworkElement element = args.OriginalSource as FrameworkElement;
			if (element == null)
				return;
			RibbonSpinner spinner = element.DataContext as RibbonSpinner;
			if (spinner != null)
			{
				if (args.Parameter == null)
					throw new ArgumentNullException("args.CommandParameter");
				int param = int.Parse((string)args.Parameter);
				spinner.Spin(param != 0);
			}
		}

		/// <summary>
		/// Spinning is always enabled.
		/// </summary>
		private static void CanExecuteSpinCommand(
			object sender,
			CanExecuteRoutedEventArgs args)
		{
			args.CanExecute = true;
			args.Handled = true;
		}

		/// <summary>
		/// Acts only when the clicked element sits directly in a MenuControl's template; otherwise
		/// nothing happens.
		/// </summary>
		private static void OnExecuteStopSearchCommand(
			object sender,
			ExecutedRoutedEventArgs args)
		{
			FrameworkElement element = args.OriginalSource as FrameworkElement;
			if (element != null)
			{
				MenuControl menuControl = element.TemplatedParent as MenuControl;
				if (menuControl != null)
					menuControl.StopSearch();
			}
		}

		private static void CanExecuteStopSearchCommand(
			object sender,
			CanExecuteRoutedEventArgs args)
		{
			args.CanExecute = true;
			args.Handled = true;
		}

		/// <summary>
		/// Opens the submenu of the nearest MenuListBoxItem above the clicked element.
		/// </summary>
		private static void OnExecuteApplicationMenuMainMenuItemCommand(
	object sender,
	ExecutedRoutedEventArgs args)
		{
			FrameworkElement element = args.OriginalSource as FrameworkElement;
			if (element != null)
			{
				MenuListBoxItem menuList = RibbonUtil.GetAncestor(element, typeof(MenuListBoxItem)) as MenuListBoxItem;
				if (menuList != null)
				{
					menuList.IsSubMenuOpen = true;
				}
			}
		}

		/// <summary>
		/// Always enabled and handled, so the query does not travel further up the tree.
		/// </summary>
		private static void CanExecuteApplicationMenuMainMenuItemCommand(
			object sender,
			CanExecuteRoutedEventArgs args)
		{
			args.CanExecute = true;
			args.Handled = true;
		}


	}
}
