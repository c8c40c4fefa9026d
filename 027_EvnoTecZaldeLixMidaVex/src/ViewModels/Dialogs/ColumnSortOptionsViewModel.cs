/*
 * Backs the multi-column sort dialog. The constructor offers only the report's visible columns and
 * parses its comma-separated sort specification into entries. It then wires four commands whose
 * enabled state depends on the selected entry and the number of entries. Directions are held as
 * the localized labels themselves, so a direction is told by comparing against
 * TextResources.SortDescending or SortAscending.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using EvnoTec.ZaldeLix.MidaVex.Infrastructure;
using EvnoTec.ZaldeLix.MidaVex.Resources;

namespace EvnoTec.ZaldeLix.MidaVex.ViewModels.Dialogs
{
    /// <summary>One sort key of the multi-column sort dialog: a column and its direction (the localized label).</summary>
    public class ColumnSortEntry : ViewModelBase
    {
        private MidaVexRefineDataColumn _column;
        /// <summary>
        /// New entries start ascending unless a direction is set.
        /// </summary>
        private string _sortDirection = TextResources.SortAscending;

        public MidaVexRefineDataColumn Column
        {
            get => _column;
            set => SetProperty(ref _column, value);
        }

        public string SortDirection
        {
            get => _sortDirection;
            set => SetProperty(ref _sortDirection, value);
        }
    }

    /// <summary>
    /// The multi-column sort dialog: the sort keys, read from the report's sort specification
    /// ("A ASC,B DESC"), which the user adds, removes and moves among the visible columns.
    /// </summary>
    public class ColumnSortOptionsViewModel : ViewModelBase
    {
        private ColumnSortEntry _selectedEntry;

        public ColumnSortOptionsViewModel(MidaVexRefineDataTable report)
        {
            ColumnChoices = report.Where(c => c.IsVisible).ToList();
            SortDirections = new List<string> { TextResources.SortAscending, TextResources.SortDescending };
            SortEntries = new ObservableCollection<ColumnSortEntry>();
            // A null or empty specification gives no entries. For example, "WIDTH ASC, NAME desc"
            // gives WIDTH ascending and NAME descending, provided both are visible columns.
            foreach (var term in (report.SortSpecification ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = term.Trim().Split(' ');
                // A term whose first word matches no visible column's GlobalName is skipped.
                var column = ColumnChoices.FirstOrDefault(c => c.GlobalName == parts[0]);
                if (column == null)
                    continue;
                // Only the last word decides: DESC in any case means descending, and anything else
                // or no second word means ascending.
                bool descending = parts.Length > 1 && parts[parts.Length - 1].Equals("DESC", StringComparison.OrdinalIgnoreCase);
                SortEntries.Add(new ColumnSortEntry { Column = column, SortDirection = descending ? TextResources.SortDescending : TextResources.SortAscending });
            }
            // Add is enabled while there are fewer entries than visible columns.
            AddCommand = new RelayCommand(_ => AddEntry(), _ => SortEntries.Count < ColumnChoices.Count);
            DeleteCommand = new RelayCommand(_ => SortEntries.Remove(SelectedEntry), _ => SelectedEntry != null);
            // Move up needs a selected entry that is not first; move down needs one that is not
            // last.
            MoveUpCommand = new RelayCommand(_ => Move(-1), _ => SelectedEntry != null && SortEntries.IndexOf(SelectedEntry) > 0);
            MoveDownCommand = new RelayCommand(_ => Move(1), _ => SelectedEntry != null && SortEntries.IndexOf(SelectedEntry) < SortEntries.Count - 1);
        }

        public List<MidaVexRefineDataColumn> ColumnChoices { get; }

        public List<string> SortDirections { get; }

        public ObservableCollection<ColumnSortEntry> SortEntries { get; }

        public ColumnSortEntry SelectedEntry
        {
            get => _selectedEntry;
            set => SetProperty(ref _selectedEntry, value);
        }

        public ICommand AddCommand { get; }

        public ICommand DeleteCommand { get; }

        public ICommand MoveUpCommand { get; }

        public ICommand MoveDownCommand { get; }

        /// <summary>Adds the first column that isn't sorted on yet, ascending.</summary>
        private void AddEntry()
        {
            // Picks in ColumnChoices order; when every column is already used, this is null and
            // nothing is added.
            var column = ColumnChoices.FirstOrDefault(c => SortEntries.All(e => e.Column != c));
            if (column == null)
                return;
            var entry = new ColumnSortEntry { Column = column };
            SortEntries.Add(entry);
            // Selecting the new entry lets the move and delete commands act on it straight away.
            SelectedEntry = entry;
        }

        private void Move(int offset)
        {
            int index = SortEntries.IndexOf(SelectedEntry);
            int target = index + offset;
            // Stops when nothing is selected (IndexOf gives -1) or the move would go past either
            // end.
            if (index < 0 || target < 0 || target >= SortEntries.Count)
                return;
            SortEntries.Move(index, target);
        }
    }
}
