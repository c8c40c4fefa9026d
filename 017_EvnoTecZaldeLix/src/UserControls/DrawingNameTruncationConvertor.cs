/*
 * A multi-value binding converter that truncates a drawing name for one of three displays, chosen
 * by the converter parameter: a file tab, an overflow combo box item or a thumbnail. The mode
 * decides which extra bound values are read and which maximum width applies. Truncation itself is
 * done by DocumentSwitchUtility.Truncate.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using EvnoTec.ZaldeLix.ViewModel.DocumentSwitch;

namespace EvnoTec.ZaldeLix.UserControls
{
	public class DrawingNameTruncationConvertor : IMultiValueConverter
	{
		public DrawingNameTruncationConvertor()
		{
		}

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			var convText = parameter as string;
			// The parameter is compared case-insensitively, so "IsTabItem" selects tab mode. A
			// null parameter, an empty one or any other text produces an empty string.
			if (string.IsNullOrEmpty(convText) || (!convText.Equals("iscomboboxitem", StringComparison.InvariantCultureIgnoreCase) && !convText.Equals("istabitem", StringComparison.InvariantCultureIgnoreCase) && !convText.Equals("isthumbnailitem", StringComparison.InvariantCultureIgnoreCase)))
				return "";

			var bIsFileTabItem = true;
			if (convText.Equals("iscomboboxitem", StringComparison.InvariantCultureIgnoreCase) || convText.Equals("isthumbnailitem", StringComparison.InvariantCultureIgnoreCase))
				bIsFileTabItem = false;

			// Check the values.
			foreach (var value in values)
			{
				// If any binding has not produced a value yet, the result is an empty string, so
				// the casts below never see UnsetValue.
				if (value == DependencyProperty.UnsetValue)
				{
					return "";
				}
			}

			var maxWidth = 0;
			var hasSuffix = false;
			var hasIcon = false;
			if (bIsFileTabItem)
			{
				// Tab mode expects values[1] as the suffix flag, values[2] as the icon flag and
				// values[3] as the lock flag. A false lock flag selects the width without a lock.
				maxWidth = !(bool)values[3] ? DocumentSwitchUtility.TabitemMaxWidthWithoutLock : DocumentSwitchUtility.TabitemMaxWidthWithLock;
				hasSuffix = (bool)values[1];
				hasIcon = (bool)values[2];
			}
			else if (convText.Equals("iscomboboxitem", StringComparison.InvariantCultureIgnoreCase))
			{
				maxWidth = DocumentSwitchUtility.ComboboxItemMaxWidth;
				hasSuffix = (bool)values[1];
				hasIcon = (bool)values[2];
			}
			else
			{
				// Thumbnail mode reads values[1] as a double width and floors it, so 120.7 becomes
				// 120. The suffix and icon flags stay false.
				var thumbnailItemParts = (double)values[1];
				maxWidth = (int)Math.Floor(thumbnailItemParts);
			}

			return DocumentSwitchUtility.Truncate((string)values[0], hasSuffix, maxWidth, hasIcon);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			// Returns the incoming value for every target type.
			return Array.ConvertAll(targetTypes, t => value);
		}
	}
}
