using System;

namespace EvnoTec.ZaldeLix.MidaVex.ViewModels
{
    /// <summary>
    /// Asks the window to check the drawing files and folders of the settings on leaving the begin step:
    /// IsConfirmed lets the wizard go on, IsContinueWithMissingReferences tells that missing ones were dropped.
    /// </summary>
    internal class CheckFileReferencesEventArgs : EventArgs
    {
        public MidaVexDataExtractionManager ExtractionSettings { get; set; }

        public bool IsConfirmed { get; set; }

        public bool IsContinueWithMissingReferences { get; set; }
    }
}
