/*
 * Event data that reports why a bubble window closed.
 */
using System;

namespace EvnoTec.ZaldeLix.StatusBar
{
	public class BubbleWindowClosedEventArgs : EventArgs
	{
		public BubbleWindowClosedReason ClosedReason
		{
			get;
			set;
		}
	}
}
