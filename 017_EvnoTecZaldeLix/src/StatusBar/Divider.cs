/*
 * A status bar pane that marks a separation, with a flag for a sub-level divider.
 */
using System.Windows;

namespace EvnoTec.ZaldeLix.StatusBar
{
	public class Divider : Pane
	{
		public bool IsSubDivider
		{
			get;
			set;
		}
	}
}
