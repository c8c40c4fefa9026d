/*
 * Holds a named tree node's check state for binding, raising change notification through
 * SetProperty.
 */
using EvnoTec.ZaldeLix.MidaVex.Infrastructure;

namespace EvnoTec.ZaldeLix.MidaVex.ViewModels.Steps
{
    public class RefineDataNodeViewModel : ViewModelBase
    {
        public RefineDataNodeViewModel(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// Starts as true; the nullable type also lets it hold null.
        /// </summary>
        private bool? _isChecked = true;

        public bool? IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }
    }
}
