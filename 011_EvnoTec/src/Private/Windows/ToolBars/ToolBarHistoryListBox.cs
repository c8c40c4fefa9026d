namespace EvnoTec.Private.Windows.ToolBars
{
    using System.Collections;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using EvnoTec.Windows;
    using EvnoTec.Windows.ToolBars;

    using ListBox = System.Windows.Controls.ListBox;

    /// <summary>Represents a ListBox that must be displayed and rendered by <see cref="ToolBarHistoryButton"/>.</summary>
    internal class ToolBarHistoryListBox : ListBox
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ToolBarHistoryListBox"/> class.
        /// </summary>
        public ToolBarHistoryListBox()
        {
            // These are class handlers on ListBoxItem, so they fire for items in every list box;
            // GetListBox routes each event back to its enclosing ToolBarHistoryListBox and skips
            // other items.
            EventManager.RegisterClassHandler(
                typeof(ListBoxItem),
                MouseEnterEvent,
                new RoutedEventHandler(OnListBoxItemMouseEnter));
            EventManager.RegisterClassHandler(
                typeof(ListBoxItem),
                ListBoxItem.SelectedEvent,
                new RoutedEventHandler(OnListBoxItemSelected));
        }

        private static void OnListBoxItemMouseEnter(object sender, RoutedEventArgs args)
        {
            GetListBox(sender)?.Handle_OnListBoxItemMouseEnter(sender, args);
        }

        private static void OnListBoxItemSelected(object sender, RoutedEventArgs args)
        {
            GetListBox(sender)?.Handle_OnListBoxItemSelected(sender, args);
        }

        private void Handle_OnListBoxItemSelected(object sender, RoutedEventArgs args)
        {
            // A selected item updates the preselected range in the same way that hovering over it
            // does.
            SetPreselectedStates(sender, args);

            if (IsKeyboardFocused)
            {
                // when the list is open, stay in the keyboard focus when the selection happens.
                // do not allow to lose the focus when we click the item
                if (SelectedItem != null &&
                    ItemContainerGenerator.ContainerFromItem(SelectedItem) is ListBoxItem item &&
                    item.Focusable == true)
                {
                    Keyboard.Focus(item);
                }
            }
        }

        private void Handle_OnListBoxItemMouseEnter(object sender, RoutedEventArgs args)
        {
            SetPreselectedStates(sender, args);
        }

        /// <inheritdoc/>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);

            // Make sure there is not any preselected state when the lost the focus, eg, Theme Toggle.
            if (ItemsSource is IEnumerable items)
            {
                // The first item is taken and the enumerator is reset so that the range walk below
                // starts from the beginning; only that first item is left preselected.
                if (items.GetEnumerator() is IEnumerator iter)
                {
                    if (iter.MoveNext())
                    {
                        var item = iter.Current;
                        iter.Reset();

                        SetPreselectedStates(item, iter);
                    }
                }
            }
        }

        /// <inheritdoc/>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            // when the list is open, stay in the keyboard focus while the selection happens.
            // Do not allow to lose the focus when we click the item.
            if (SelectedItem != null)
            {
                // Focus moves to the container of the new selection; when that item has no
                // generated container yet, focus stays where it is.
                if (ItemContainerGenerator.ContainerFromItem(SelectedItem) is ListBoxItem item)
                {
                    Keyboard.Focus(item);
                }
            }
        }

        /// <summary>
        /// Preselects every item from the start of the list up to and including the hovered or
        /// selected item. For example, hovering over the third of five items marks items 1 to 3 as
        /// preselected and items 4 and 5 as not.
        /// </summary>
        private void SetPreselectedStates(object sender, RoutedEventArgs args)
        {
            if (sender is ListBoxItem control)
            {
                ToolBarHistoryItem selected = control.Content as ToolBarHistoryItem;
                if (selected != null)
                {
                    selected.IsPreselected = true;
                }

                if (ItemsSource is IEnumerable items)
                {
                    SetPreselectedStates(selected, items.GetEnumerator());
                }
            }

            // Every preselection pass resets the owning button's SelectionCount to zero.
            if (DataContext is ToolBarHistoryButton button)
            {
                button.SelectionCount = 0;
            }
        }

        /// <summary>
        /// The walk assumes the enumerator is positioned before the first item and that every item
        /// is a ToolBarHistoryItem.
        /// </summary>
        private void SetPreselectedStates(object selectedItem, IEnumerator iter)
        {
            bool preSelected = true;
            while (iter.MoveNext())
            {
                ToolBarHistoryItem action = iter.Current as ToolBarHistoryItem;
                action.IsPreselected = preSelected;

                // The flag turns off only after the matching item has been marked, so the matching
                // item stays inside the range.
                if (action == selectedItem)
                {
                    preSelected = false;
                }
            }
        }

        /// <summary>
        /// Returns null when the sender is not a ListBoxItem or has no ToolBarHistoryListBox
        /// ancestor.
        /// </summary>
        private static ToolBarHistoryListBox GetListBox(object sender)
        {
            ToolBarHistoryListBox listCommandsExpandableHost = null;
            if (sender is ListBoxItem listBoxItem)
            {
                listCommandsExpandableHost = RibbonUtil.GetAncestor(
                    listBoxItem,
                    typeof(ToolBarHistoryListBox)) as ToolBarHistoryListBox;
            }

            return listCommandsExpandableHost;
        }
    }
}
