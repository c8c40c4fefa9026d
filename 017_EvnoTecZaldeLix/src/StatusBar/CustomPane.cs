/*
 * A status bar pane whose content is a DataTemplate held in a WPF dependency property. Because of
 * the ContentProperty attribute, XAML child content sets that template.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Markup;

namespace EvnoTec.ZaldeLix.StatusBar
{
	[ContentProperty("Content")]
	public class CustomPane : Pane
	{
        /// <summary>
        /// The property is registered without metadata, so its default value is null.
        /// </summary>
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(DataTemplate), typeof(CustomPane));

        public DataTemplate Content
		{
			get
			{
				return (DataTemplate) GetValue(CustomPane.ContentProperty);
			}
			set
			{
				SetValue(CustomPane.ContentProperty, value);
			}
		}
	}
}
