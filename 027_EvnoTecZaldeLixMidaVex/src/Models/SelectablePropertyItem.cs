/*
 * Wraps a property definition for selection in a list, copying its names and category once and
 * adding an editable alias.
 */
using EvnoTec.ZaldeLix.MidaVex.Infrastructure;

namespace EvnoTec.ZaldeLix.MidaVex.Models
{
    public class SelectablePropertyItem : ViewModelBase
    {
        private bool _isSelected;
        private string _alias;

        public SelectablePropertyItem(IMidaVexObjectPropertyDef property, string alias)
        {
            GlobalName = property.GlobalName;
            DisplayName = property.DisplayName;
            _alias = alias;

            Category = property.Category;
            CategoryId = property.CategoryId;

            // Every item starts shown; IsShow is a plain property, so later changes raise no
            // notification.
            IsShow = true;
        }

        public string GlobalName { get; }

        public string DisplayName { get; }

        public bool IsShow { get; set; }

        public string Alias
        {
            get => _alias;
            set => SetProperty(ref _alias, value);
        }

        public string Category { get; }

        public int CategoryId { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // A real change also raises IsChecked, since both properties read the same field;
                // setting the current value raises nothing.
                if (SetProperty(ref _isSelected, value))
                {
                    OnPropertyChanged(nameof(IsChecked));
                }
            }
        }

        /// <summary>
        /// Alias of IsSelected: setting IsChecked to true on an unselected item goes through the
        /// IsSelected setter and raises notifications for both names.
        /// </summary>
        public bool IsChecked
        {
            get => _isSelected;
            set => IsSelected = value;
        }
    }
}
