using System.Windows;

namespace EvnoTec.ZaldeLix.StatusBar
{
    public abstract partial class StatusBarItem
    {
        /// <summary>
        /// A pane that is hidden leaves its status bar's overflow list, where only visible panes
        /// that lack room are kept.
        /// </summary>
        private static void OnIsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Pane pane && !(bool)e.NewValue)
            {
                pane.Owner?.OverflowPanes?.Remove(pane);
            }
        }
    }
}
