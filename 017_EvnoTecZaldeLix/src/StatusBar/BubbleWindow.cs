/*
 * Holds the data for a status bar bubble: its title, description, icon type, link target and text,
 * and body text. It also exposes an event raised when the bubble closes.
 */
using System;

namespace EvnoTec.ZaldeLix.StatusBar
{
    public class BubbleWindow
    {
		public string Title
		{
			get;
			set;
		}

		public string Description
		{
			get;
			set;
		}

		public BubbleWindowIconType IconType
		{
			get;
			set;
		}

		public string Hyperlink
		{
			get;
			set;
		}

		public string Hypertext
		{
			get;
			set;
		}

		public string Text
		{
			get;
			set;
		}

		/// <summary>
		/// The field-targeted attribute keeps the event's backing delegate, and the handlers it
		/// holds, out of serialization.
		/// </summary>
		[field: NonSerialized]
		public event EventHandler<BubbleWindowClosedEventArgs> Closed;		
	}
}
