/*
 * Base class that lets derived types raise WindowSnapped and WindowOrientationChanged. The
 * protected On methods build a new WindowSnapEventArgs with the snap position and orientation on
 * each call, and do nothing when no handler is attached.
 */
using System;
using System.Windows.Controls;

namespace EvnoTec.ZaldeLix.Ribbon
{
    internal class WindowSnapEventPublisher
    {
        internal class WindowSnapEventArgs : EventArgs
        {
            /// <summary>
            /// These defaults are always replaced by the constructor's arguments.
            /// </summary>
            internal WindowSnapPos windowSnapPos = WindowSnapPos.Left;

            internal Orientation orientation = Orientation.Vertical;

            internal WindowSnapEventArgs(WindowSnapPos snapPos, Orientation windowOrientation)
            {
                windowSnapPos = snapPos;
                orientation = windowOrientation;
            }
        }

        internal event EventHandler<WindowSnapEventArgs> WindowSnapped;

        protected void OnWindowSnapped(WindowSnapPos snapPos, Orientation windowOrientatio)
        {
            WindowSnapped?.Invoke(this, new WindowSnapEventArgs(snapPos, windowOrientatio));
        }

        internal event EventHandler<WindowSnapEventArgs> WindowOrientationChanged;

        protected void OnWindowOrientationChanged(WindowSnapPos snapPos, Orientation windowOrientatio)
        {
            WindowOrientationChanged?.Invoke(this, new WindowSnapEventArgs(snapPos, windowOrientatio));
        }
    }
}
