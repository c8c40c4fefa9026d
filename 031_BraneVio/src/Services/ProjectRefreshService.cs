using System;

namespace BraneVio.Services
{
    /// <summary>
    /// Tells the panels that the project lists changed: a panel that adds, creates, uploads or
    /// updates projects requests a refresh, and the panels that show projects reload.
    /// </summary>
    public static class ProjectRefreshService
    {
        public static event EventHandler OnRefreshRequested;

        public static void RequestRefresh()
        {
            OnRefreshRequested?.Invoke(null, EventArgs.Empty);
        }
    }
}
