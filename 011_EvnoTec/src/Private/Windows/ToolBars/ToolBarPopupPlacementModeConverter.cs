namespace EvnoTec.Private.Windows.ToolBars
{
    using System;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using EvnoTec.Internal.Windows.ToolBars;

    /// <summary>
    /// Contains static methods to convert a <see cref="ToolBarPopupPlacementMode"/>
    /// value into and from a <see cref="PlacementMode"/> value.
    /// </summary>
    [ValueConversion(typeof(ToolBarPopupPlacementMode), typeof(PlacementMode))]
    internal class ToolBarPopupPlacementModeConverter : IValueConverter
    {
        /// <summary>
        /// Converts a <see cref="ToolBarPopupPlacementMode"/> value into a <see cref="PlacementMode"/> value.
        /// </summary>
        /// <param name="value">The <see cref="ToolBarPopupPlacementMode"/> value.</param>
        /// <param name="targetType">This parameter is not used.</param>
        /// <param name="parameter">This parameter is not used</param>
        /// <param name="culture">This parameter is not used</param>
        /// <returns>The <see cref="PlacementMode"/> value from the given <paramref name="value"/>.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Bottom and Top are supported. Any other value throws, and a null or wrong-typed
            // value fails at the cast.
            if (ToolBarPopupPlacementMode.Bottom == (ToolBarPopupPlacementMode)value)
            {
                return PlacementMode.Bottom;
            }

            if ((ToolBarPopupPlacementMode)value == ToolBarPopupPlacementMode.Top)
            {
                return PlacementMode.Top;
            }

            throw new ArgumentOutOfRangeException(
                "value",
                "The value must be ToolBarPopupPlacementMode.Bottom or Top");
        }

        /// <summary>
        /// Converts a <see cref="PlacementMode"/> value into a <see cref="ToolBarPopupPlacementMode"/> value.
        /// </summary>
        /// <param name="value">The <see cref="PlacementMode"/> value.</param>
        /// <param name="targetType">This parameter is not used.</param>
        /// <param name="parameter">This parameter is not used.</param>
        /// <param name="culture">This parameter is not used</param>
        /// <returns>The <see cref="ToolBarPopupPlacementMode"/> value from <paramref name="value"/></returns>
        public object ConvertBack(
            object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This mirrors Convert. PlacementModes other than Bottom and Top, such as Left or
            // Mouse, throw.
            if ((PlacementMode)value == PlacementMode.Bottom)
            {
                return ToolBarPopupPlacementMode.Bottom;
            }

            if ((PlacementMode)value == PlacementMode.Top)
            {
                return ToolBarPopupPlacementMode.Top;
            }

            throw new ArgumentOutOfRangeException(
                "Value", "The value must be PlacementMode.Bottom or Top");
        }
    }
}
