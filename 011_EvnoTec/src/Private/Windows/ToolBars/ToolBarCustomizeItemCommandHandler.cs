namespace EvnoTec.Private.Windows.ToolBars
{
    using EvnoTec.Windows;

    /// <summary>
    /// This command handler is for ToolBar display with the customize context menu.
    /// </summary>
    internal class ToolBarCustomizeItemCommandHandler : ToolBarCommandHandler
    {
        /// <summary>
        /// This method is called when ToolBar receives the routed command.
        /// If ToolBar requested toggle its visibility able in Customize then a user can hide or show the ToolBar with the build-in customize
        /// context menu which contains checkbox. When click checkbox menu item, this method will be called. 
        /// </summary>
        /// <param name="parameter">the paramter of the routed event.</param>
        protected override void OnExecute(object parameter)
        {
            base.OnExecute(parameter);
            // Only a ToolbarCustomizeItem parameter toggles anything; any other parameter,
            // including null, leaves the toolbar untouched.
            ToolbarCustomizeItem config = parameter as ToolbarCustomizeItem;
            if (config == null)
            {
                return;
            }

            // The flip happens before the notification so that listeners read the new visibility
            // state.
            config.Target.IsVisible = !config.Target.IsVisible;
            config.NotifyVisibilityChanged(config.Target);
            return;
        }
    }
}
