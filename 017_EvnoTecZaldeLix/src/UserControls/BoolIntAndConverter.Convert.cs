using System;
using System.Globalization;

namespace EvnoTec.ZaldeLix.UserControls
{
    public partial class BoolIntAndConverter
    {
        /// <summary>
        /// True only when every value holds: a boolean that is true, or a whole number that is not
        /// zero.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values != null && Array.TrueForAll(values, v => v is bool b ? b : v is int i && i != 0);
        }
    }
}
