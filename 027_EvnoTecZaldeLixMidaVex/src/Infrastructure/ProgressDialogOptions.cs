/*
 * Holds the texts a progress dialog shows, each defaulting to a localized resource string; callers
 * can replace any of them per dialog by setting the property before use.
 */
using EvnoTec.ZaldeLix.MidaVex.Resources;

namespace EvnoTec.ZaldeLix.MidaVex.Infrastructure
{
    public sealed class ProgressDialogOptions
    {
        public string WindowTitle { get; set; } = TextResources.ProgressDialogWindowTitle;

        public string EmptyFileLabel { get; set; } = TextResources.ProgressDialogEmptyFileLabel;

        public string CurrentFileLabelFormat { get; set; } = TextResources.ProgressDialogCurrentFileLabelFormat;

        public string ProgressStatusFormat { get; set; } = TextResources.ProgressDialogStatusFormat;

        public string StopButtonLabel { get; set; } = TextResources.ProgressDialogStopButtonLabel;
    }
}
