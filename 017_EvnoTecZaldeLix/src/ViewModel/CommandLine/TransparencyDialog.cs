/*
 * Declares a one-way opacity converter and a window offering general and rollover opacity values
 * with change and preview events. The converter's back-conversion, both opacity getters and the
 * window constructor throw NotSupportedException.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;

namespace EvnoTec.ZaldeLix.ViewModel.CommandLine
{
    public partial class TransparencyConverter : IValueConverter
    {
        /// <summary>
        /// Back-conversion always throws, so a two-way binding that writes back through this
        /// converter fails.
        /// </summary>
        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class TransparencyDialog : Window
    {
        public event EventHandler GeneralOpacityChanged;
        public event EventHandler PreviewStart;
        public event EventHandler PreviewEnd;

        public void InitializeComponent()
        {
        }

        public double GeneralOpacity
        {
            get { throw new NotSupportedException(); }
        }

        public double RolloverOpacity
        {
            get { throw new NotSupportedException(); }
        }

        public TransparencyDialog(double generalOpacity, double rolloverOpacity)
        {
            throw new NotSupportedException();
        }
    }
}
