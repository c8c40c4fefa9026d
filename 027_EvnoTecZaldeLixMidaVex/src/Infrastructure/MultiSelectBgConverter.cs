/*
 * Picks a row background from two flags: focused rows get the highlight brush, rows only in the
 * multi-selection get light gray, and all others stay transparent.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace EvnoTec.ZaldeLix.MidaVex.Infrastructure
{
    public class MultiSelectBgConverter : IMultiValueConverter
    {
        private Brush _multiSelectBrush;

        public MultiSelectBgConverter()
        {
            var brushConvert = new BrushConverter();
            // The highlight brush is parsed once per converter instance from a hex colour string.
            _multiSelectBrush = (Brush)brushConvert.ConvertFrom("#0275d9");
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < 2)
            {
                return null;
            }

            // Anything that is not a boxed true, including null or UnsetValue, counts as false;
            // focus wins when both flags are set.
            var isRowFocused = values[0] as bool? == true;
            var isMultiSelectedRow = values[1] as bool? == true;

            if (isRowFocused)
            {
                return _multiSelectBrush ?? Brushes.Blue;
            }

            if (isMultiSelectedRow)
            {
                return Brushes.LightGray;
            }

            return Brushes.Transparent;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
