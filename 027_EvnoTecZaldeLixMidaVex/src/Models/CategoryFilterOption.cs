/*
 * Holds one checkable filter category; its id and name are fixed at construction, and writes to
 * IsChecked go through the inherited SetProperty.
 */
using EvnoTec.ZaldeLix.MidaVex.Infrastructure;

namespace EvnoTec.ZaldeLix.MidaVex.Models
{
    public class CategoryFilterOption : ViewModelBase
    {
        private bool _isChecked;

        public CategoryFilterOption(int id, string name, bool isChecked = true)
        {
            CategoryId = id;
            Name = name;
            // Sets the field directly, so construction does not go through SetProperty.
            _isChecked = isChecked;
        }
        public int CategoryId { get; }
        public string Name { get; }
        public bool IsChecked
        {
            get { return _isChecked; }
            set { SetProperty(ref _isChecked, value, nameof(IsChecked)); }
        }
    }
}
