using System;
using System.Collections.Generic;

namespace EvnoTec.ZaldeLix.MidaVex.ViewModels.Steps
{
    /// <summary>Asks the view for drawings (or sheet sets) to add to the data source.</summary>
    public class AddDrawingsEventArgs : EventArgs
    {
        public bool IsConfirmed { get; set; }

        public List<string> SelectedDrawingPaths { get; } = new List<string>();
    }

    /// <summary>Asks the view for a folder to add, with its options and the drawings chosen in it.</summary>
    public class AddFolderOptionsEventArgs : EventArgs
    {
        public bool IsConfirmed { get; set; }

        public string FolderPath { get; set; }

        public bool IncludeSubFolders { get; set; }

        public bool AutoIncludeNewDrawings { get; set; }

        public bool UseWildcardSelection { get; set; }

        public string WildcardPattern { get; set; }

        public List<string> SelectedNewDrawingPaths { get; } = new List<string>();
    }

    /// <summary>Asks the view to edit a folder's options; the folder's drawings are then those chosen.</summary>
    public class FolderSettingsEditEventArgs : EventArgs
    {
        public FolderSettingsEditEventArgs(FileNodeViewModel folder)
        {
            Folder = folder;
        }

        public FileNodeViewModel Folder { get; }

        public bool IsConfirmed { get; set; }

        public List<string> SelectedNewDrawingPaths { get; } = new List<string>();
    }

    /// <summary>Asks the user which of the drawings that appeared in live folders to add.</summary>
    public class FindNewDrawingsArgs : EventArgs
    {
        public bool IsConfirmed { get; set; }

        public List<string> NewDrawingsPaths { get; set; } = new List<string>();

        public List<string> SelecetedDrawingsPaths { get; } = new List<string>();
    }

    /// <summary>Asks the user to confirm removing a folder or drawing (and the others selected with it).</summary>
    public class DeleteNodeConfirmationEventArgs : EventArgs
    {
        public DeleteNodeConfirmationEventArgs(string targetPath, bool isFolder, int totalCount)
        {
            TargetPath = targetPath;
            IsFolder = isFolder;
            TotalCount = totalCount;
        }

        public string TargetPath { get; }

        public bool IsFolder { get; }

        public int TotalCount { get; }

        public bool IsConfirmed { get; set; }

        /// <summary>Don't ask again.</summary>
        public bool AlwaysDelete { get; set; }
    }

    /// <summary>The extraction settings dialog's values, in and out.</summary>
    public class ExtractionSettingsEventArgs : EventArgs
    {
        public bool IsConfirmed { get; set; }

        public bool ExtractFromBlocks { get; set; }

        public bool ExtractFromExternalReferences { get; set; }

        public bool IncludeExternalReferencesInBlockCount { get; set; }

        public ExtractionScope Scope { get; set; }
    }

    /// <summary>A report column shown or hidden (an empty display name: all columns shown).</summary>
    public class ColVisibleChangedEventArgs : EventArgs
    {
        public string ColId { get; set; }

        public string ColDisplayName { get; set; }

        public bool ColVisible { get; set; }
    }

    /// <summary>Asks the window for the table style dialog; NewTableStyleName is the style chosen there.</summary>
    public class EditTableStyleEventArgs : EventArgs
    {
        public string NewTableStyleName { get; set; }
    }
}
