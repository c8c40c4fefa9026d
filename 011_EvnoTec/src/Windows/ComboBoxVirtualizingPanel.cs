/*
 * Widens a combo box's virtualizing item panel once, when it loads, so the longest item text will
 * fit. Only realized items exist as children, so the code measures one realized item's text
 * element. It then finds the longest text across the whole ItemsSource and compares the two in
 * pixels, using that element's font and the current DPI.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EvnoTec.Windows
{
    internal class ComboBoxVirtualizingPanel : VirtualizingStackPanel
    {
        #region Constructors

        public ComboBoxVirtualizingPanel() : base()
        {
            Loaded += OnComboBoxVirtualizingPanelLoaded;
        }

        #endregion
        #region Member functions

        private void OnComboBoxVirtualizingPanelLoaded( object sender, RoutedEventArgs e )
        {
            // The handler detaches itself, so the resize runs only on the first load.
            Loaded -= OnComboBoxVirtualizingPanelLoaded;
            var comboBox = Private.Windows.RibbonUtil.GetAncestor( this, typeof( Private.Windows.ComboBoxControl ), true ) as Private.Windows.ComboBoxControl;
            if( comboBox == null || Children.Count == 0 )
                return;

            var maxTextWidth = string.Empty;
            var maxComboBoxItemText = ( Private.Windows.ComboBoxItemText )null;
            // The loop stops at the first item whose text is non-empty, because it only has to
            // beat the empty string. It returns early if any ComboBoxItem it checks has no
            // ComboBoxItemText.
            foreach( UIElement child in Children )
            {
                var item = child as ComboBoxItem;
                if( item != null )
                {
                    maxComboBoxItemText = Private.Windows.RibbonUtil.GetDescendantByType( item, typeof( Private.Windows.ComboBoxItemText ) ) as Private.Windows.ComboBoxItemText;
                    if( maxComboBoxItemText == null )
                        return;
                    if( !string.IsNullOrEmpty( maxComboBoxItemText.Text ) && maxComboBoxItemText.Text.Length > maxTextWidth.Length )
                    {
                        maxTextWidth = maxComboBoxItemText.Text;
                        break;
                    }
                }
            }

            var maxLengthString = string.Empty;
            foreach( var item in comboBox.ItemsSource )
            {
                var riItem = item as RibbonItem;
                // Only visible items that show non-empty text are counted, and length is compared
                // by number of characters.
                if( riItem != null && riItem.IsVisible && riItem.ShowText && !string.IsNullOrEmpty( riItem.Text ) )
                {
                    if( riItem.Text.Length > maxLengthString.Length )
                    {
                        maxLengthString = riItem.Text;
                    }
                }
            }

            // Text is measured only when the realized text has fewer characters than the longest
            // text.
            if( maxTextWidth != null && maxLengthString != null && maxTextWidth.Length < maxLengthString.Length )
            {
                var dpi = VisualTreeHelper.GetDpi( this ).PixelsPerDip;
                var formattedtext = new FormattedText(
                    maxTextWidth,
                    System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight,
                    new Typeface( maxComboBoxItemText.FontFamily, maxComboBoxItemText.FontStyle, maxComboBoxItemText.FontWeight, maxComboBoxItemText.FontStretch ),
                    maxComboBoxItemText.FontSize, maxComboBoxItemText.Foreground, dpi );
                var formattedStringOfLongestString = new FormattedText(
                    maxLengthString,
                    System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight,
                    new Typeface( maxComboBoxItemText.FontFamily, maxComboBoxItemText.FontStyle, maxComboBoxItemText.FontWeight, maxComboBoxItemText.FontStretch ),
                    maxComboBoxItemText.FontSize, maxComboBoxItemText.Foreground, dpi );

                // lostWidth is the spare room inside the text element beyond its own text. For
                // example, with an element 80 wide, a measured text of 60 and a longest text of
                // 110, lostWidth is 20. That is less than the 50 extra needed, so Width becomes
                // ActualWidth plus 30.
                var lostWidth = maxComboBoxItemText.ActualWidth - formattedtext.Width;
                if( lostWidth < formattedStringOfLongestString.Width - formattedtext.Width )
                {
                    Width = ActualWidth + formattedStringOfLongestString.Width - maxComboBoxItemText.ActualWidth;
                }
            }
        }
    }
    #endregion
}
