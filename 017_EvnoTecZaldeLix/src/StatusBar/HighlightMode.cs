namespace EvnoTec.ZaldeLix.StatusBar
{
    /// <summary>How a status-bar item draws attention to itself.</summary>
    public enum HighlightMode
    {
        Off,
        On
    }

    /// <summary>The icon a bubble window shows.</summary>
    public enum BubbleWindowIconType
    {
        None,
        Information,
        Warning,
        Error
    }

    /// <summary>Why a bubble window was closed.</summary>
    public enum BubbleWindowClosedReason
    {
        ClosedByUser,
        TimedOut,
        HyperlinkClicked
    }
}
