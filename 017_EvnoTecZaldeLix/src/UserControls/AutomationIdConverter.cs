/*
 * Builds automation identifiers in bindings by prefixing the bound value; converting back is not
 * supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace EvnoTec.ZaldeLix.UserControls
{
    public class AutomationIdConverter : IValueConverter
    {
        public string Prefix { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-null parameter replaces Prefix. For example, Prefix "Btn" with value "Save"
            // gives "BtnSave", and parameter "Tab" gives "TabSave".
            return (parameter == null ? Prefix : parameter.ToString()) + value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
