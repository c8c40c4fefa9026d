/*
 * Holds the toolbox window's layout state as a lazily created singleton, with the registry load
 * and save in the other half of the class. Setting the snap side works out the matching
 * orientation: left or right gives vertical, and top or bottom gives horizontal. It then raises
 * WindowSnapped and assigns the orientation through its property. As a result,
 * WindowOrientationChanged fires only when the orientation actually changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EvnoTec.ZaldeLix.ApplicationServices.Core;
using Microsoft.Win32;
using EvnoTec.ZaldeLix.Windows.Data;

namespace EvnoTec.ZaldeLix.Ribbon
{
    internal partial class ToolBoxWindowPosition :  WindowSnapEventPublisher
    {
        #region Private Fields

        private readonly string ToolBoxPositionPath = "\\Profiles\\Default\\ToolBox";
        private readonly string ToolBoxKey = "ToolBox";
        private readonly string ToolBoxPositionKey = "ToolBoxPosition";
        /// <summary>
        /// The default uses the same format the loader parses. Spaces after ";" are harmless
        /// because keys are found with Contains.
        /// </summary>
        private readonly string ToolBoxDefaultPosition = "WindowSnapPos:1; Orientation:1; ScreenPosition:0,0; SnapProportion:0.5";
        private readonly string WindowSnapPosKey = "WindowSnapPos";
        private readonly string ScreenPositionKey = "ScreenPosition";
        private readonly string SnapProportionKey = "SnapProportion";
        private readonly string OrientationKey = "Orientation";
        private readonly string Separator = ";";
        private readonly string SubSeparator = ":";

        /// <summary>
        /// With no initializer this starts as Horizontal, the enum's zero value, until the registry
        /// load in the constructor sets it.
        /// </summary>
        private Orientation _toolBoxWindowOrientation;

        /// <summary>
        /// These initializers run before the constructor body, so the registry load overwrites them
        /// whenever the stored sections parse.
        /// </summary>
        private WindowSnapPos _windowSnapPos = WindowSnapPos.Left;
        private double _snapProportion = 0.5;
        private Point _screenPosition = new Point(0, 0);
        #endregion


        #region Public Properties

        public static ToolBoxWindowPosition Instance
        {
            get
            {
                return lazyInstance.Value;
            }
        }

        public WindowSnapPos ToolBoxWindowSnapPos
        {
            get { return _windowSnapPos; }
            set
            {
                // Setting the same side again returns early and raises no events.
                if (_windowSnapPos == value)
                {
                    return;
                }

                _windowSnapPos = value;

                // Any snap value other than the four sides keeps the current orientation.
                Orientation newWindowOrientation = _toolBoxWindowOrientation;
                if (_windowSnapPos == WindowSnapPos.Left || _windowSnapPos == WindowSnapPos.Right)
                {
                    newWindowOrientation = Orientation.Vertical;
                }
                else if (_windowSnapPos == WindowSnapPos.Top || _windowSnapPos == WindowSnapPos.Bottom)
                {
                    newWindowOrientation = Orientation.Horizontal;
                }

                // WindowSnapped is raised before the orientation field changes, so a handler that
                // reads ToolBoxWindowOrientation still sees the old value.
                OnWindowSnapped(_windowSnapPos, newWindowOrientation);

                ToolBoxWindowOrientation = newWindowOrientation;
            }
        }


        public double SnapProportion
        {
            get { return _snapProportion; }
            // Neither this setter nor ScreenPosition raises an event. Both values reach the
            // registry only when SaveToolBoxPositionConfig runs.
            set { _snapProportion = value; }
        }

        public Point ScreenPosition
        {
            get { return _screenPosition; }
            set { _screenPosition = value; }
        }

        public Orientation ToolBoxWindowOrientation
        {
            get { return _toolBoxWindowOrientation; }
            set
            {
                if (_toolBoxWindowOrientation == value)
                {
                    return;
                }
                _toolBoxWindowOrientation = value;
                OnWindowOrientationChanged(_windowSnapPos, _toolBoxWindowOrientation);
            }
        }
        #endregion


        /// <summary>
        /// A Lazy created with only a factory is thread-safe by default. The constructor, and with
        /// it the registry load, therefore runs once, on the first access to Instance.
        /// </summary>
        private static readonly Lazy<ToolBoxWindowPosition> lazyInstance = new Lazy<ToolBoxWindowPosition>(() =>
                new ToolBoxWindowPosition());
    }
}
