namespace EvnoTec.ZaldeLix.Ribbon
{
    /// <summary>
    /// Where the toolbox window is docked. The saved position stores the number; the default
    /// "WindowSnapPos:1" is Left.
    /// </summary>
    internal enum WindowSnapPos
    {
        Floating = 0,
        Left = 1,
        Right = 2,
        Top = 3,
        Bottom = 4
    }
}
