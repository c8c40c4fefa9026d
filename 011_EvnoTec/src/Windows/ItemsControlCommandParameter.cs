using System.Windows;

namespace EvnoTec.Windows
{
	/// <summary>
	/// ItemsControlCommandParameter parameter passed to <see cref="EvnoTec.Private.Windows.RibbonUtil.ScrollToItemCommand"/>.
	/// </summary>
	public class ItemsControlCommandParameter
	{
		/// <summary>
		/// The ItemsControl that the command is working on.
		/// </summary>
		public DependencyObject Control 
		{
			get; 
			private set;
		}
		/// <summary>
		/// The   property that the current item is backed by on <see cref="Control"/>.
		/// </summary>
		public DependencyProperty CurrentProperty
		{
			get; 
			private set;
		}
		/// <summary>
		/// The item to scroll to.
		/// </summary>
		public object Item
		{
			get; 
			private set;
		}

		/// <summary>
		/// Built only inside this assembly; all three values are fixed here and none is checked for
		/// null.
		/// </summary>
		internal ItemsControlCommandParameter(DependencyObject control, DependencyProperty currentProperty, object item)
		{
			Control = control;
			CurrentProperty = currentProperty;
			Item = item;
		}
	}
}
