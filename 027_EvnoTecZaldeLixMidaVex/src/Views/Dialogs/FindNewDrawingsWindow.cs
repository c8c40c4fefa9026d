using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using EvnoTec.ZaldeLix.MidaVex.Resources;

namespace EvnoTec.ZaldeLix.MidaVex.Views.Dialogs
{
    /// <summary>Drawings that appeared in the data source's live folders: the user picks those to add.</summary>
    public class FindNewDrawingsWindow : DialogWindowBase
    {
        private readonly ListView _list = new ListView { Height = 200, MinWidth = 420, SelectionMode = SelectionMode.Multiple };

        public FindNewDrawingsWindow(List<string> newDrawingPaths) : base(TextResources.FindNewDrawingsWindowTitle)
        {
            Add(new TextBlock { Text = TextResources.FindNewDrawingsDescription });
            Add(new Label { Content = TextResources.FindNewDrawingsLabel });
            var view = new GridView();
            view.Columns.Add(new GridViewColumn { Header = TextResources.FindNewDrawingsNameColumnHeader, DisplayMemberBinding = new System.Windows.Data.Binding("Name") });
            view.Columns.Add(new GridViewColumn { Header = TextResources.FindNewDrawingsLocationColumnHeader, DisplayMemberBinding = new System.Windows.Data.Binding("DirectoryName") });
            _list.View = view;
            foreach (var path in newDrawingPaths ?? new List<string>())
                _list.Items.Add(new FileInfo(path));
            _list.SelectAll();
            Add(_list);
            AddOkCancel(TextResources.FindNewDrawingsOkButtonLabel, TextResources.FindNewDrawingsCancelButtonLabel);
        }

        public List<string> SelectedDrawingPaths => _list.SelectedItems.Cast<FileInfo>().Select(f => f.FullName).ToList();
    }
}
