#region USINGDIRECTIVES
using System;
using System.Windows.Input;
using System.Windows.Threading;

#endregion USINGDIRECTIVES

namespace EvnoTec.Private.Windows.ToolBars
{
    /// <summary>
    /// This class defines a command handler used in ToolBarControl.
    /// </summary>
    internal class ToolBarCommandHandler : ICommand
    {
        #region Public Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolBarCommandHandler"/> class.
        /// This is default constructor.
        /// </summary>
        public ToolBarCommandHandler()
        {
            // DispatcherTimer ticks on the dispatcher of the thread creating it, so construct this
            // on the UI thread. It is created stopped; nothing fires until Timer is started.
            this.Timer = new DispatcherTimer();
            this.Timer.Tick += new EventHandler(this.OnTimerTick);
            // Every 2 seconds the command tells WPF to query CanExecute again, so bound controls
            // refresh their enabled state without other notification.
            this.Timer.Interval = new TimeSpan(0, 0, 2);
        }

        #endregion Public Constructor

        #region Public Events

        /// <summary>
        /// This event is generated to signal that the result of returning CanExecute has changed.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        #endregion Public Events

        #region Internal Properties

        /// <summary>
        /// Gets or sets the timer.
        /// This time is used to command the time interval to excute.
        /// </summary>
        internal DispatcherTimer Timer
        {
            get;
            set;
        }

        #endregion Internal Properties

        #region Public Methods

        /// <summary>
        /// This method is used to determine whether the command can execute.
        /// </summary>
        /// <param name="parameter">Parameters of this command. </param>
        /// <returns>True if the command can execute and false otherwise.</returns>
        public bool CanExecute(object parameter)
        {
            return this.OnCanExecute(parameter);
        }

        /// <summary>
        /// This method is used to execute the command.
        /// </summary>
        /// <param name="parameter">Parameters of this command. </param>
        public void Execute(object parameter)
        {
            this.OnExecute(parameter);
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// This method is to determine whether the command should be execute.
        /// This virtual method will be overided by the subclasses.
        /// </summary>
        /// <param name="parameter">Parameters for judging whether the command is executable. </param>
        /// <returns>True.</returns>
        protected virtual bool OnCanExecute(object parameter)
        {
            // Default: always executable; subclasses override OnCanExecute to restrict it.
            return true;
        }

        /// <summary>
        /// This method is to execute the command.
        /// This virtual method will be overided by the subclasses.
        /// </summary>
        /// <param name="parameter">Parameters of this command. </param>
        protected virtual void OnExecute(object parameter)
        {
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// This method is an event handle.
        /// </summary>
        /// <param name="sender">Sender of this event. </param>
        /// <param name="e">Augmented events. </param>
        private void OnTimerTick(object sender, EventArgs e)
        {
            // Raised on every tick, whether or not the answer changed; listeners must tolerate
            // repeated notifications.
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        #endregion Private Methods
    }
}
