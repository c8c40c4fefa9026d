using System;
using System.Collections.ObjectModel;
using System.Linq;
using EvnoTec.ZaldeLix.MidaVex.Infrastructure;

namespace EvnoTec.ZaldeLix.MidaVex.ViewModels.Steps
{
    /// <summary>
    /// A node of the data source tree: a group ("Folders", "Drawings"), a folder or a drawing. A node's check
    /// state follows its children: checking a node checks its whole subtree, and a node whose children differ
    /// shows the third (null) state.
    /// </summary>
    public class FileNodeViewModel : ViewModelBase
    {
        private string _name;
        private string _fullPath;
        private bool _isExpanded;
        private bool _isSelected;
        private bool _isMultiSelected;
        private bool? _isChecked = true;
        private bool _updatingChecks;
        private bool _autoIncludeNewDrawings;
        private bool _includeSubFolders;
        private bool _useWildcardSelection;
        private string _wildcardPattern;

        public FileNodeViewModel(string name, bool isFolder, string fullPath = null, bool isGroupNode = false, bool canMultiSelect = true)
        {
            _name = name;
            IsFolder = isFolder;
            _fullPath = fullPath ?? name;
            IsGroupNode = isGroupNode;
            CanMultiSelect = canMultiSelect;
            Children = new ObservableCollection<FileNodeViewModel>();
            Children.CollectionChanged += (s, e) => OnPropertyChanged(nameof(HasChildren));
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string FullPath
        {
            get => _fullPath;
            set => SetProperty(ref _fullPath, value);
        }

        public bool IsFolder { get; }

        public bool IsGroupNode { get; }

        public bool CanMultiSelect { get; }

        /// <summary>A node at the root of the tree.</summary>
        public bool IsTopNode { get; set; }

        public FileNodeViewModel Parent { get; private set; }

        public ObservableCollection<FileNodeViewModel> Children { get; }

        public bool HasChildren => Children.Count > 0;

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public bool IsMultiSelected
        {
            get => _isMultiSelected;
            set => SetProperty(ref _isMultiSelected, value);
        }

        public bool? IsChecked
        {
            get => _isChecked;
            set
            {
                if (!SetProperty(ref _isChecked, value) || _updatingChecks)
                    return;
                if (value.HasValue)
                {
                    foreach (var child in Children)
                        child.IsChecked = value;
                }
                Parent?.UpdateCheckFromChildren();
            }
        }

        /// <summary>New drawings that appear in the folder are added on the next extraction.</summary>
        public bool AutoIncludeNewDrawings
        {
            get => _autoIncludeNewDrawings;
            set => SetProperty(ref _autoIncludeNewDrawings, value);
        }

        public bool IncludeSubFolders
        {
            get => _includeSubFolders;
            set => SetProperty(ref _includeSubFolders, value);
        }

        public bool UseWildcardSelection
        {
            get => _useWildcardSelection;
            set => SetProperty(ref _useWildcardSelection, value);
        }

        public string WildcardPattern
        {
            get => _wildcardPattern;
            set => SetProperty(ref _wildcardPattern, value);
        }

        /// <summary>A real folder (not a group) can be removed or re-read.</summary>
        public bool CanEditFolder => IsFolder && !IsGroupNode;

        /// <summary>A folder added by the user (a child of a group) has its own folder options.</summary>
        public bool CanEditFolderSettings => CanEditFolder && Parent != null && Parent.IsGroupNode;

        public bool CanBatchSelect => HasChildren;

        public bool IsSingleDrawing => !IsFolder && !IsGroupNode;

        /// <summary>Adds a child; with syncCheckState the child takes part in this node's check state at once.</summary>
        public void AddChild(FileNodeViewModel child, bool syncCheckState = false)
        {
            if (child == null)
                return;
            child.Parent = this;
            Children.Add(child);
            if (syncCheckState)
                UpdateCheckFromChildren();
        }

        /// <summary>The node of that path in this subtree (this node included), or null.</summary>
        public FileNodeViewModel FindChildByFullPath(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath))
                return null;
            if (!IsGroupNode && string.Equals(FullPath, fullPath, StringComparison.OrdinalIgnoreCase))
                return this;
            return Children.Select(c => c.FindChildByFullPath(fullPath)).FirstOrDefault(n => n != null);
        }

        private void UpdateCheckFromChildren()
        {
            if (!HasChildren)
                return;
            bool? state = Children[0].IsChecked;
            if (Children.Any(c => c.IsChecked != state))
                state = null;
            _updatingChecks = true;
            try
            {
                IsChecked = state;
            }
            finally
            {
                _updatingChecks = false;
            }
            Parent?.UpdateCheckFromChildren();
        }

        public override string ToString()
        {
            return FullPath;
        }
    }
}
