namespace EvnoTec.ZaldeLix.ViewModel.DocumentSwitch
{
    /// <summary>
    /// A request from a layout thumbnail's button: what to do, and to which layout.
    /// </summary>
    public class ThumbnailActionData
    {
        public enum ActionType
        {
            Publish,
            Plot,
            ActivateLayout
        }

        public ActionType Action { get; set; }

        public string ActionTargetName { get; set; }
    }

    public delegate void ThumbnailActionDelegate(ThumbnailActionData actionData);
}
