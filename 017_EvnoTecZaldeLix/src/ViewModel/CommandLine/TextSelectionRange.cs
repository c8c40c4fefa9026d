namespace EvnoTec.ZaldeLix.ViewModel.CommandLine
{
    /// <summary>
    /// Text selection range
    /// </summary>
    public struct TextSelectionRange
    {
    }
}
