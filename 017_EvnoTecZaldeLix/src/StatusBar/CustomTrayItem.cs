/*
 * A tray item whose content is a DataTemplate held in a dependency property. Because of the
 * ContentProperty attribute, XAML child content sets that template.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Markup;

namespace EvnoTec.ZaldeLix.StatusBar
{
	[ContentProperty("Content")]
	public class CustomTrayItem : TrayItem
	{
        /// <summary>
        /// The property is registered without metadata, so its default value is null.
        /// </summary>
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(DataTemplate), typeof(CustomTrayItem));

        public DataTemplate Content
		{
			get
			{
				return (DataTemplate) GetValue(CustomTrayItem.ContentProperty);
			}
			set
			{
				SetValue(CustomTrayItem.ContentProperty, value);
			}
		}
	}
}
