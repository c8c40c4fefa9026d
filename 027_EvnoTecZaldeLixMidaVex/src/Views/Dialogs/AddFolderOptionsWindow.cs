using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using EvnoTec.ZaldeLix.MidaVex.Resources;
using EvnoTec.ZaldeLix.MidaVex.Utility;

namespace EvnoTec.ZaldeLix.MidaVex.Views.Dialogs
{
    /// <summary>
    /// Adds (or edits) a folder of the data source: the folder, whether new drawings in it are included on later
    /// extractions, subfolders, a wildcard, and the drawings found there to include now.
    /// </summary>
    public class AddFolderOptionsWindow : DialogWindowBase
    {
        private readonly TextBox _folder = new TextBox { MinWidth = 320 };
        private readonly CheckBox _autoInclude;
        private readonly CheckBox _includeSub;
        private readonly CheckBox _useWildcard;
        private readonly TextBox _wildcard = new TextBox();
        private readonly ListBox _drawings = new ListBox { Height = 160, SelectionMode = SelectionMode.Multiple };

        public AddFolderOptionsWindow() : base(TextResources.AddFolderOptionsTitle)
        {
            Add(new Label { Content = TextResources.AddFolderFolderLabel });
            var folderRow = new DockPanel();
            var browse = new Button { Content = "...", MinWidth = 24, Margin = new Thickness(4, 0, 0, 0) };
            browse.Click += (s, e) => Browse();
            DockPanel.SetDock(browse, Dock.Right);
            folderRow.Children.Add(browse);
            folderRow.Children.Add(_folder);
            Add(folderRow);
            Add(new Label { Content = TextResources.AddFolderOptionsHeader });
            _autoInclude = AddCheckBox(TextResources.AddFolderAutoIncludeLabel, false, TextResources.AddFolderAutoIncludeTooltip);
            _includeSub = AddCheckBox(TextResources.AddFolderIncludeSubFoldersLabel, true, TextResources.AddFolderIncludeSubTooltip);
            _useWildcard = AddCheckBox(TextResources.AddFolderUseWildcardLabel, false, TextResources.AddFolderWildcardTooltip);
            Add(_wildcard);
            Add(_drawings);
            _folder.LostFocus += (s, e) => Refresh();
            _includeSub.Click += (s, e) => Refresh();
            _useWildcard.Click += (s, e) => Refresh();
            _wildcard.LostFocus += (s, e) => Refresh();
            AddOkCancel();
            Loaded += (s, e) => Refresh();
        }

        public string SelectedFolderPath { get => _folder.Text; set => _folder.Text = value ?? ""; }

        public bool IncludeSubFolders { get => _includeSub.IsChecked == true; set => _includeSub.IsChecked = value; }

        public bool AutoIncludeNewDrawings { get => _autoInclude.IsChecked == true; set => _autoInclude.IsChecked = value; }

        public bool UseWildcardSelection { get => _useWildcard.IsChecked == true; set => _useWildcard.IsChecked = value; }

        public string WildcardPattern { get => _wildcard.Text; set => _wildcard.Text = value ?? ""; }

        public List<string> SelectedNewDrawingPaths { get; private set; } = new List<string>();

        private void Browse()
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { Description = TextResources.AddFolderBrowseDialogDescription, SelectedPath = SelectedFolderPath })
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    SelectedFolderPath = dialog.SelectedPath;
                    Refresh();
                }
            }
        }

        /// <summary>Lists the drawings that the folder options find, all selected.</summary>
        private void Refresh()
        {
            _drawings.Items.Clear();
            if (!Directory.Exists(SelectedFolderPath))
                return;
            foreach (var file in CommonUtilities.SearchTargetDrawingFiles(SelectedFolderPath, UseWildcardSelection ? WildcardPattern : "", IncludeSubFolders))
                _drawings.Items.Add(file);
            _drawings.SelectAll();
        }

        protected override bool Accept()
        {
            if (!Directory.Exists(SelectedFolderPath))
            {
                Warn(TextResources.AddFolderInvalidFolderMessage);
                return false;
            }
            Refresh();
            if (_drawings.Items.Count == 0)
            {
                Warn(TextResources.AddFolderNoDrawingsMessage);
                return false;
            }
            SelectedNewDrawingPaths = _drawings.SelectedItems.Cast<string>().ToList();
            return true;
        }
    }
}
