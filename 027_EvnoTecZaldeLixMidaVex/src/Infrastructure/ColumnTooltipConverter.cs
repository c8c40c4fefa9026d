/*
 * Supplies DataGrid cell tooltips only when the cell's text is visibly cut off. A multi-binding
 * passes the cell, its row item, its column and a mouse-over flag. The converter measures the
 * first TextBlock in the cell against its rendered width. If the text is trimmed, it reads the
 * full text from the row item by reflection, using the column's TooltipPath or, when that is
 * blank, the bound column's own binding path.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace EvnoTec.ZaldeLix.MidaVex.Infrastructure
{
    public static class ColumnTooltipHelper
    {
        /// <summary>
        /// Overrides the column's binding path as the source of tooltip text; an empty value means
        /// fall back to that binding.
        /// </summary>
        public static readonly DependencyProperty TooltipPathProperty =
            DependencyProperty.RegisterAttached(
                "TooltipPath",
                typeof(string),
                typeof(ColumnTooltipHelper),
                new PropertyMetadata(string.Empty));

        public static void SetTooltipPath(DependencyObject element, string value)
        {
            element.SetValue(TooltipPathProperty, value ?? string.Empty);
        }

        public static string GetTooltipPath(DependencyObject element)
        {
            return (string)element.GetValue(TooltipPathProperty);
        }
    }

    public class ColumnTooltipConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values != null && values.Length < 4)
            {
                return null;
            }

            if (!(values[0] is DataGridCell cell) || values[1] == null || !(values[2] is DataGridColumn column))
            {
                return null;
            }

            // When the pointer is not over the cell, Binding.DoNothing leaves the tooltip at its
            // current value instead of clearing it.
            if (!(values[3] is bool isMouseOver && isMouseOver))
            {
                return Binding.DoNothing;
            }

            // Untrimmed text gets no tooltip, since the whole value is already visible.
            if (!ShouldShowTooltip(cell))
            {
                return null;
            }

            var rowItem = values[1];
            if (rowItem == null)
            {
                return null;
            }

            // Template or other non-bound columns with no TooltipPath end up with an empty path,
            // which GetValue turns into an empty string.
            var tooltipPath = ColumnTooltipHelper.GetTooltipPath(column);
            if (string.IsNullOrWhiteSpace(tooltipPath))
            {
                if (column is DataGridBoundColumn boundColumn &&
                    boundColumn.Binding is Binding binding)
                {
                    tooltipPath = binding.Path.Path;
                }
            }

            return GetValue(rowItem, tooltipPath);
        }

        /// <summary>
        /// Looks up path as a single public instance property name, so a dotted path such as A.B
        /// matches nothing and yields an empty string, as does a missing property or a null value.
        /// </summary>
        private static string GetValue(object source, string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return string.Empty;
            }
            var prop = source.GetType()
                .GetProperty(path, BindingFlags.Public | BindingFlags.Instance);
            if (prop == null)
            {
                return string.Empty;
            }
           
            return prop.GetValue(source)?.ToString() ?? string.Empty;
        }

        private static bool ShouldShowTooltip(DataGridCell cell)
        {
            var textBlock = FindFirstTextBlock(cell);
            if (textBlock == null || string.IsNullOrEmpty(textBlock.Text) || textBlock.ActualWidth <= 0)
            {
                return false;
            }

            return IsTextTrimmed(textBlock);
        }

        private static bool IsTextTrimmed(TextBlock textBlock)
        {
            var typeface = new Typeface(
                textBlock.FontFamily,
                textBlock.FontStyle,
                textBlock.FontWeight,
                textBlock.FontStretch);
            
            var dpi = VisualTreeHelper.GetDpi(textBlock);
            var formattedText = new FormattedText(
                textBlock.Text ?? string.Empty,
                CultureInfo.CurrentCulture,
                textBlock.FlowDirection,
                typeface,
                textBlock.FontSize,
                textBlock.Foreground ?? SystemColors.ControlTextBrush,
                dpi.PixelsPerDip);

            // Measured width is compared with a half-pixel allowance: text measuring 120.3 in a
            // 120-wide block counts as fitting, while 121 counts as trimmed.
            return formattedText.WidthIncludingTrailingWhitespace > textBlock.ActualWidth + 0.5;
        }

        /// <summary>
        /// Depth-first search of the visual tree that returns the container itself if it is a
        /// TextBlock, otherwise the first one found going child by child in order.
        /// </summary>
        private static TextBlock FindFirstTextBlock(DependencyObject container)
        {
            if (container == null)
            {
                return null;
            }

            if (container is TextBlock textBlock)
            {
                return textBlock;
            }

            var childCount = VisualTreeHelper.GetChildrenCount(container);
            for (var i = 0; i < childCount; i++)
            {
                var child = VisualTreeHelper.GetChild(container, i);
                var result = FindFirstTextBlock(child);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
