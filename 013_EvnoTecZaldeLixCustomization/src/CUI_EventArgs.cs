using System;

namespace EvnoTec.ZaldeLix.Customization
{
    /// <summary>
    /// Arguments of the events whose handlers CUI_Enums.cs declares.
    /// </summary>
    public class ToolPanelNameChangedEventArgs : EventArgs
    {
    }

    public class ToolbarNameChangedEventArgs : EventArgs
    {
    }

    public class ShortcutKeyChangedEventArgs : EventArgs
    {
    }

    public class WSQuickAccessToolbarChangedEventArgs : EventArgs
    {
    }

    public class WSToolbarChangedEventArgs : EventArgs
    {
    }
}
