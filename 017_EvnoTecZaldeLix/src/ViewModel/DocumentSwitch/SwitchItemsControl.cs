using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace EvnoTec.ZaldeLix.ViewModel.DocumentSwitch
{
    /// <summary>
    /// List of switch items (the tab strip, or the vertical list of the overflow popup). Each item
    /// sits in a SwitchContentControl whose background, border and font weight follow the
    /// bindings given.
    /// </summary>
    public class SwitchItemsControl : ListBox
    {
        public static readonly DependencyProperty IsHorizontalProperty =
            DependencyProperty.Register("IsHorizontal", typeof(bool), typeof(SwitchItemsControl), new PropertyMetadata(false, OnIsHorizontalChanged));

        public SwitchItemsControl()
        {
            ItemsPanel = CreateItemsPanel(false);
        }

        public bool IsHorizontal
        {
            get { return (bool)GetValue(IsHorizontalProperty); }
            set { SetValue(IsHorizontalProperty, value); }
        }

        public BindingBase BackgroundBinding { get; set; }

        public BindingBase BorderBinding { get; set; }

        public BindingBase FontWeightBinding { get; set; }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new SwitchContentControl();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is SwitchContentControl;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (element is SwitchContentControl container)
            {
                if (BackgroundBinding != null)
                    container.SetBinding(BackgroundProperty, BackgroundBinding);
                if (BorderBinding != null)
                    container.SetBinding(BorderBrushProperty, BorderBinding);
                if (FontWeightBinding != null)
                    container.SetBinding(FontWeightProperty, FontWeightBinding);
            }
        }

        private static void OnIsHorizontalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SwitchItemsControl)d).ItemsPanel = CreateItemsPanel((bool)e.NewValue);
        }

        private static ItemsPanelTemplate CreateItemsPanel(bool horizontal)
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, horizontal ? Orientation.Horizontal : Orientation.Vertical);
            return new ItemsPanelTemplate(panel);
        }
    }

    /// <summary>
    /// The container of one switch item. A click does not select it: which item is current is
    /// decided by the owner's handlers and shown through the bindings.
    /// </summary>
    public class SwitchContentControl : ListBoxItem
    {
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
        }
    }

    /// <summary>Bindings that give the containers of a switch strip their looks, per kind of strip.</summary>
    public static class SwitchResource
    {
        public static class Type<T>
        {
            /// <summary>The current tab (the one its strip selects) takes the highlight colour.</summary>
            public static BindingBase BackgroundBinding { get; set; } =
                SelectedBinding(SystemColors.HighlightBrush, SystemColors.ControlBrush);

            public static BindingBase BorderBinding { get; set; } =
                SelectedBinding(SystemColors.ActiveBorderBrush, SystemColors.InactiveBorderBrush);

            public static BindingBase FontWeightBinding { get; set; } =
                SelectedBinding(FontWeights.Bold, FontWeights.Normal);
        }

        private static BindingBase SelectedBinding(object selected, object other)
        {
            return new Binding("IsSelected")
            {
                RelativeSource = RelativeSource.Self,
                Converter = new SelectedValueConverter(selected, other)
            };
        }

        private sealed class SelectedValueConverter : IValueConverter
        {
            private readonly object mSelected;
            private readonly object mOther;

            internal SelectedValueConverter(object selected, object other)
            {
                mSelected = selected;
                mOther = other;
            }

            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return true.Equals(value) ? mSelected : mOther;
            }

            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return Binding.DoNothing;
            }
        }
    }
}
