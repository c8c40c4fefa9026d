using System.Windows;

namespace EvnoTec.ZaldeLix.ViewModel.DocumentSwitch
{
    /// <summary>
    /// Base of the items shown in a switch strip: a title, the width the tab needs, and whether the
    /// tab may be dragged.
    /// </summary>
    public abstract class TabItemData : DependencyObject
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(TabItemData), new PropertyMetadata(""));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public abstract double GetTabItemWidth();

        public virtual bool IsDraggable()
        {
            return false;
        }
    }
}
