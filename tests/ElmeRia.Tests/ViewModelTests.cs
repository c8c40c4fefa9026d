using System.IO;
using System.Linq;
using EvnoTec.ZaldeLix.MidaVex;
using EvnoTec.ZaldeLix.MidaVex.Utility;
using EvnoTec.ZaldeLix.MidaVex.ViewModels.Dialogs;
using EvnoTec.ZaldeLix.MidaVex.ViewModels.Steps;
using Xunit;

namespace ElmeRia.Tests
{
    /// <summary>The wizard's rules that need no window, under Mono.</summary>
    public class ViewModelTests
    {
        [Fact]
        public void BeginStepNeedsThePathOfTheChosenMode()
        {
            var step = new BeginStepViewModel(new MidaVexDataExtractionManager());
            Assert.True(step.CanMoveNext());
            step.UseTemplate = true;
            Assert.False(step.CanMoveNext());
            step.TemplatePath = "old.zext";
            Assert.True(step.CanMoveNext());
            step.IsEditingExistingExtraction = true;
            Assert.False(step.CanMoveNext());
            Assert.False(step.BrowseTemplateCommand.CanExecute(null));
            step.ExistingExtractionPath = "doors.zext";
            Assert.True(step.CanMoveNext());
        }

        [Fact]
        public void FileNodeCheckStateFollowsItsChildren()
        {
            var folder = new FileNodeViewModel("dir", true, "/d");
            var a = new FileNodeViewModel("a.dwg", false, "/d/a.dwg");
            var b = new FileNodeViewModel("b.dwg", false, "/d/b.dwg");
            folder.AddChild(a, true);
            folder.AddChild(b, true);
            b.IsChecked = false;
            Assert.Null(folder.IsChecked);
            folder.IsChecked = true;
            Assert.True(a.IsChecked == true && b.IsChecked == true);
            folder.IsChecked = false;
            Assert.True(a.IsChecked == false && b.IsChecked == false);
            Assert.Same(b, folder.FindChildByFullPath("/D/B.DWG"));
            Assert.True(folder.CanBatchSelect && b.IsSingleDrawing && !folder.IsSingleDrawing);
        }

        [Fact]
        public void DataSourceFolderDrawingsAreSelectedDeselectedInvertedAndSaved()
        {
            string dir = CommandLineExtractionTests.NewFolder();
            string a = Path.Combine(dir, "a.dwg"), b = Path.Combine(dir, "b.dwg");
            File.WriteAllText(a, "");
            File.WriteAllText(b, "");
            // The wizard runs on the active document.
            EvnoTec.ZaldeLix.ApplicationServices.Core.Application.DocumentManager.Open(CommandLineExtractionTests.Drawing(CommandLineExtractionTests.NewFolder()));
            var manager = new MidaVexDataExtractionManager();
            var step = new DataSourceStepViewModel(manager);
            step.AddFolderOptionsRequested += (s, e) =>
            {
                e.IsConfirmed = true;
                e.FolderPath = dir;
                e.IncludeSubFolders = true;
                e.SelectedNewDrawingPaths.AddRange(new[] { a, b });
            };
            step.AddFolderCommand.Execute(null);
            var folderNode = step.DrawingItems[0].Children.Single();
            Assert.Equal(dir, folderNode.FullPath);
            Assert.True(folderNode.IsChecked == true && step.CanMoveNext());

            step.DeselectAllNodesCommand.Execute(null);
            Assert.True(folderNode.Children.All(n => n.IsChecked == false));
            step.InvertSelectionCommand.Execute(null);
            Assert.True(folderNode.Children.All(n => n.IsChecked == true));

            step.OnLeavingStep();
            var folder = manager.DrawingDataExtractor.Settings.DrawingList.Folders.Single();
            Assert.Equal(dir, folder.Folder.ToString());
            Assert.Equal(new[] { a, b }, folder.SelectedFiles.Select(f => f.ToString()).OrderBy(f => f));
        }

        [Fact]
        public void SortEntriesComeFromTheReportAndMove()
        {
            var report = Extraction.Report();
            report.SortSpecification = "ZcDxObjectTypeName DESC,WIDTH ASC";
            var vm = new ColumnSortOptionsViewModel(report);
            Assert.Equal(new[] { "ZcDxObjectTypeName", "WIDTH" }, vm.SortEntries.Select(e => e.Column.GlobalName));
            Assert.Equal(new[] { vm.SortDirections[1], vm.SortDirections[0] }, vm.SortEntries.Select(e => e.SortDirection));
            vm.SelectedEntry = vm.SortEntries[1];
            Assert.False(vm.MoveDownCommand.CanExecute(null));
            vm.MoveUpCommand.Execute(null);
            Assert.Equal("WIDTH", vm.SortEntries[0].Column.GlobalName);
            vm.AddCommand.Execute(null);
            Assert.Equal(3, vm.SortEntries.Select(e => e.Column).Distinct().Count());
        }

        [Fact]
        public void FilterResultKeepsTheCheckedValuesAndConditions()
        {
            var report = Extraction.Report();
            int width = report.IndexOf("WIDTH");
            var vm = new FilterOptionsViewModel(report, width);
            Assert.Equal("", vm.getResult("WIDTH"));
            vm.Values.Single(v => v.Text == "900").IsChecked = false;
            string result = vm.getResult("WIDTH");
            Assert.Equal("([WIDTH] IN ('1500'))", result);
            Assert.True(report.AddFilter(width, result));
            Assert.Equal(1, report.ReportView.Count);
            vm.SetAll(true);
            vm.First.Choice = FilterChoice.BeginsWith;
            vm.First.Value = "9";
            Assert.Equal("(CONVERT([WIDTH], 'System.String') LIKE '9%')", vm.getResult("WIDTH"));
        }

        [Fact]
        public void OutputPathsAreCheckedAndTyped()
        {
            Assert.False(CommonUtilities.IsValidFilePath(""));
            Assert.False(CommonUtilities.IsValidFilePath(Path.GetTempPath()));
            Assert.True(CommonUtilities.IsValidFilePath(Path.Combine(Path.GetTempPath(), "out.xlsx")));
            Assert.Equal(MidaVexExportFileUtils.FileType.xlsx, CommonUtilities.GetExternalFileExtType("a.XLSX"));
            Assert.Equal(MidaVexExportFileUtils.FileType.txt, CommonUtilities.GetExternalFileExtType("a.txt"));
            Assert.Equal(MidaVexExportFileUtils.FileType.none, CommonUtilities.GetExternalFileExtType("a.doc"));
        }
    }
}
