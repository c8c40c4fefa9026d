using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace EvnoTec.ZaldeLix.MidaVex.Infrastructure
{
    /// <summary>The resource dictionaries that the wizard's views take their styles from.</summary>
    public static class ResourceDictionaryManager
    {
        /// <summary>The styles of the wizard's user controls (keys such as "RefineDataStepView.SortButton").</summary>
        public static Uri UserControlDictionary { get; } = new Uri("pack://application:,,,/ElmeRia;component/src/themes/datagrid.xaml", UriKind.Absolute);
    }

    /// <summary>
    /// Looks a resource up in the dictionary at the bound Uri; the parameter is the key with "{0}" left for a
    /// variant name (none here, so "RefineDataStepView.{0}Button" looks up "RefineDataStepView.Button"). Null
    /// when the dictionary or key is missing, so the control keeps its default style.
    /// </summary>
    public sealed class UriToDictionaryKeyConverter : IValueConverter
    {
        public static UriToDictionaryKeyConverter Instance { get; } = new UriToDictionaryKeyConverter();

        private readonly Dictionary<Uri, ResourceDictionary> _cache = new Dictionary<Uri, ResourceDictionary>();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var uri = value as Uri;
            if (uri == null)
                return null;
            ResourceDictionary dictionary;
            if (!_cache.TryGetValue(uri, out dictionary))
            {
                try
                {
                    dictionary = new ResourceDictionary { Source = uri };
                }
                catch (Exception)
                {
                    dictionary = null;
                }
                _cache[uri] = dictionary;
            }
            string key = string.Format(CultureInfo.InvariantCulture, parameter as string ?? "{0}", "");
            return dictionary != null && dictionary.Contains(key) ? dictionary[key] : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
