using System.Windows.Input;
using EvnoTec.ZaldeLix.MidaVex.Infrastructure;

namespace EvnoTec.ZaldeLix.MidaVex.ViewModels.Steps
{
    /// <summary>
    /// One step of the data-extraction wizard: its title and place, whether it is shown or done, the checks
    /// before moving on, and an optional action button in the wizard's footer.
    /// </summary>
    public abstract class WizardStepViewModel : ViewModelBase
    {
        protected readonly MidaVexDataExtractionManager _extractionSettings;
        private bool _isCurrent;
        private bool _isCompleted;
        private int _stepNumber;
        private int _totalSteps;
        private string _footerActionLabel;
        private ICommand _footerActionCommand;
        private bool _hasFooterAction;

        protected WizardStepViewModel(string title, MidaVexDataExtractionManager extractionSettings)
        {
            Title = title;
            _extractionSettings = extractionSettings;
        }

        public string Title { get; }

        public int StepNumber
        {
            get => _stepNumber;
            set => SetProperty(ref _stepNumber, value);
        }

        public int TotalSteps
        {
            get => _totalSteps;
            set => SetProperty(ref _totalSteps, value);
        }

        public bool IsCurrent
        {
            get => _isCurrent;
            set => SetProperty(ref _isCurrent, value);
        }

        public bool IsCompleted
        {
            get => _isCompleted;
            set => SetProperty(ref _isCompleted, value);
        }

        /// <summary>True until the step has been entered once (and again after the begin step changed).</summary>
        public bool IsFirstTimeEntering { get; set; } = true;

        public string FooterActionLabel
        {
            get => _footerActionLabel;
            set => SetProperty(ref _footerActionLabel, value);
        }

        public ICommand FooterActionCommand
        {
            get => _footerActionCommand;
            set => SetProperty(ref _footerActionCommand, value);
        }

        public bool HasFooterAction
        {
            get => _hasFooterAction;
            set => SetProperty(ref _hasFooterAction, value);
        }

        /// <summary>Whether the step's input lets the wizard move on.</summary>
        public virtual bool CanMoveNext()
        {
            return true;
        }

        public virtual void OnEnteringStep()
        {
            IsFirstTimeEntering = false;
        }

        public virtual void OnLeavingStep()
        {
        }
    }
}
