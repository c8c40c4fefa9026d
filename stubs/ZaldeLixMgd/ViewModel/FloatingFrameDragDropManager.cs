// Stand-in for the CAD host's UI (EvnoTec.ZaldeLix.ViewModel.DocumentSwitch.FloatingFrameDragDropManager): whether a floating drawing frame is being dragged.
namespace EvnoTec.ZaldeLix.ViewModel.DocumentSwitch
{
    public static partial class FloatingFrameDragDropManager
    {
        public static bool IsDragging;

        // Ends a drag in progress; false when there was none.
        public static bool ExitDraggingFloatingFrame()
        {
            bool wasDragging = IsDragging;
            IsDragging = false;
            return wasDragging;
        }
    }
}
