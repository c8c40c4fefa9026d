using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using EvnoTec.ZaldeLix.MidaVex.Resources;
using EvnoTec.ZaldeLix.MidaVex.ViewModels.Dialogs;

namespace EvnoTec.ZaldeLix.MidaVex.Views.Dialogs
{
    /// <summary>The filter of one report column: two conditions joined by AND, and the values to keep.</summary>
    public class FilterOptionsWindow : DialogWindowBase
    {
        private static readonly Dictionary<FilterChoice, string> s_labels = new Dictionary<FilterChoice, string>
        {
            { FilterChoice.None, TextResources.FilterOptionsChoiceNone }, { FilterChoice.Equal, TextResources.FilterOptionsChoiceEqual },
            { FilterChoice.NotEqual, TextResources.FilterOptionsChoiceNotEqual }, { FilterChoice.Contains, TextResources.FilterOptionsChoiceContains },
            { FilterChoice.BeginsWith, TextResources.FilterOptionsChoiceBeginsWith }, { FilterChoice.Greater, TextResources.FilterOptionsChoiceGreater },
            { FilterChoice.GreaterEqual, TextResources.FilterOptionsChoiceGreaterEqual }, { FilterChoice.Less, TextResources.FilterOptionsChoiceLess },
            { FilterChoice.LessEqual, TextResources.FilterOptionsChoiceLessEqual }, { FilterChoice.Between, TextResources.FilterOptionsChoiceBetween },
            { FilterChoice.Outside, TextResources.FilterOptionsChoiceOutside },
        };

        public FilterOptionsWindow(FilterOptionsViewModel viewModel)
            : base(string.Format(TextResources.FilterOptionsTitleFormat, viewModel.ColumnName))
        {
            DataContext = viewModel;
            Add(new Label { Content = TextResources.FilterOptionsPrompt });
            AddCondition(viewModel.First);
            Add(new Label { Content = TextResources.FilterOptionsAnd });
            AddCondition(viewModel.Second);
            Add(new Label { Content = TextResources.FilterOptionsFilterValues });
            var values = new ListBox { Height = 160, MinWidth = 300, ItemsSource = viewModel.Values };
            var template = new DataTemplate();
            var check = new FrameworkElementFactory(typeof(CheckBox));
            check.SetBinding(ToggleButton_IsChecked, new Binding("IsChecked") { Mode = BindingMode.TwoWay });
            check.SetBinding(ContentControl.ContentProperty, new Binding("Text"));
            template.VisualTree = check;
            values.ItemTemplate = template;
            Add(values);
            AddOkCancel(TextResources.FilterOptionsOk, TextResources.FilterOptionsCancel);
        }

        private static readonly DependencyProperty ToggleButton_IsChecked = System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty;

        private void AddCondition(FilterCondition condition)
        {
            var row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 2, 0, 2) };
            var choice = new ComboBox { MinWidth = 120, ItemsSource = s_labels.Keys.ToList(), DataContext = condition };
            choice.ItemTemplate = new DataTemplate { VisualTree = LabelFactory() };
            choice.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new Binding("Choice") { Mode = BindingMode.TwoWay });
            var value = new TextBox { MinWidth = 100, Margin = new Thickness(4, 0, 0, 0), DataContext = condition };
            value.SetBinding(TextBox.TextProperty, new Binding("Value") { Mode = BindingMode.TwoWay });
            var value2 = new TextBox { MinWidth = 100, Margin = new Thickness(4, 0, 0, 0), DataContext = condition };
            value2.SetBinding(TextBox.TextProperty, new Binding("Value2") { Mode = BindingMode.TwoWay });
            row.Children.Add(choice);
            row.Children.Add(value);
            row.Children.Add(value2);
            Add(row);
        }

        private static FrameworkElementFactory LabelFactory()
        {
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding { Converter = new ChoiceLabelConverter() });
            return text;
        }

        private class ChoiceLabelConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value is FilterChoice c && s_labels.TryGetValue(c, out var label) ? label : value?.ToString();
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
