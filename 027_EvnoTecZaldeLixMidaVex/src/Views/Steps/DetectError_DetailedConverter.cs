using System;
using System.Globalization;
using System.Windows.Data;

namespace EvnoTec.ZaldeLix.MidaVex.Views.Steps
{
    /// <summary>
    /// The refine step's error popup: the text of one field of an error entry, the field named by the column's
    /// header (the parameter). An entry that has no such field shows as its own text.
    /// </summary>
    public class DetectError_DetailedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return "";
            var field = parameter as string;
            var property = string.IsNullOrEmpty(field) ? null : value.GetType().GetProperty(field);
            return property != null ? System.Convert.ToString(property.GetValue(value), culture) : value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
