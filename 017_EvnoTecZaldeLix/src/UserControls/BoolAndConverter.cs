/*
 * Back-converts a multi-binding by returning the given value to every source.
 */
using System;
using System.Windows.Data;
using EvnoTec.ZaldeLix.ApplicationServices.Core;
using EvnoTec.ZaldeLix.Geometry;

namespace EvnoTec.ZaldeLix.UserControls
{
    public partial class BoolAndConverter : IMultiValueConverter
    {
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Produces one result per target type, so value true with two targets yields [true,
            // true].
            return Array.ConvertAll(targetTypes, t => value);
        }
    }
}
