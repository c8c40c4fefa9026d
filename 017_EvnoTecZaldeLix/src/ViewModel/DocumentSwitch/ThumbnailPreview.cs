/*
 * Models one thumbnail in a document switcher: a named bitmap that can request publish, plot or
 * layout-activation actions through a caller-supplied delegate. A static PendingPreview slot,
 * shared by all instances, tracks which first-or-last preview the mouse is over. Each command
 * property builds its command on first read, and each command packs the action kind and the
 * preview's Name into ThumbnailActionData before invoking PerformThumbnailAction.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using EvnoTec.ZaldeLix.Internal;
using System.Windows.Input;

namespace EvnoTec.ZaldeLix.ViewModel.DocumentSwitch
{
    internal class ThumbnailPreview : DependencyObject
    {

        /// <summary>
        /// Runs before any instance is created, so the readonly property fields are assigned before
        /// the constructors call SetValue on them.
        /// </summary>
        static ThumbnailPreview()
        {
            ThumbnailProperty = DependencyProperty.Register("Thumbnail", typeof(BitmapSource), typeof(ThumbnailPreview));
            NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(ThumbnailPreview));
            IsMouseOverOnPreviewProperty = DependencyProperty.Register("IsMouseOverOnPreview",
                typeof(bool), typeof(ThumbnailPreview),
                new PropertyMetadata(false, OnMouseOverChanged));
            PendingPreview = null;
        }

        /// <summary>
        /// A default instance has no image and the name "Model"; IsInitialized keeps its default of
        /// false.
        /// </summary>
        public ThumbnailPreview()
        {
            Thumbnail = null;
            Name = "Model";
        }

        public ThumbnailPreview(string name, BitmapSource thumbnail, bool initialized)
        {
            Name = name;
            Thumbnail = thumbnail;
            IsInitialized = initialized;
        }

        /// <summary>
        /// Hovering a first-or-last preview stores it in PendingPreview, and hovering any other
        /// preview clears the slot. Any change to false also clears it, so after each change the
        /// slot holds a preview only if it is first-or-last and currently hovered.
        /// </summary>
        static private void OnMouseOverChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var thumbnail = sender as ThumbnailPreview;
            if (thumbnail == null)
                return;

            if (thumbnail.IsFirstOrLast)
                PendingPreview = thumbnail;
            else
                PendingPreview = null;

            bool bMouseOver = (bool)e.NewValue;
            if (!bMouseOver)
                PendingPreview = null;
        }

        #region content

        public static readonly DependencyProperty ThumbnailProperty;
        public BitmapSource Thumbnail
        {
            get { return (BitmapSource)GetValue(ThumbnailProperty); }
            set { SetValue(ThumbnailProperty, value); }
        }
        public static readonly DependencyProperty NameProperty;
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }
        /// <summary>
        /// Set only through the three-argument constructor; otherwise it stays false.
        /// </summary>
        public bool IsInitialized { get; private set; }
        public bool IsFirstOrLast { get; set; }

        #endregion

        #region preview functions
        public static readonly DependencyProperty IsMouseOverOnPreviewProperty;
        public bool IsMouseOverOnPreview
        {
            get { return (bool)GetValue(IsMouseOverOnPreviewProperty); }
            set { SetValue(IsMouseOverOnPreviewProperty, value); }
        }
        /// <summary>
        /// Static, so one slot is shared across all previews, and the latest hover change on any
        /// instance decides its value.
        /// </summary>
        private static ThumbnailPreview PendingPreview { get; set; }
        #endregion

        #region button function
        /// <summary>
        /// Callback that receives the action requests; while it is null, the three commands do
        /// nothing.
        /// </summary>
        public ThumbnailActionDelegate PerformThumbnailAction { get; set; }

        ICommand PublishCmd { get; set; }
        public ICommand PublishCommand
        {
            get
            {
                // Created lazily once per instance and cached, so repeated reads return the same
                // ICommand for bindings.
                if (PublishCmd == null)
                    PublishCmd = Util.CreateDelegateCommand(() => Publish());
                return PublishCmd;
            }
        }
        /// <summary>
        /// Name is read when the command executes, not when it is created, so renaming the preview
        /// before a click changes the target that is sent.
        /// </summary>
        private void Publish()
        {
            if (null == PerformThumbnailAction)
            {
                return;
            }

            ThumbnailActionData actionData = new ThumbnailActionData();
            actionData.Action = ThumbnailActionData.ActionType.Publish;
            actionData.ActionTargetName = Name;

            PerformThumbnailAction(actionData);
        }

        ICommand PlotCmd { get; set; }
        public ICommand PlotCommand
        {
            get
            {
                if (PlotCmd == null)
                    PlotCmd = Util.CreateDelegateCommand(() => Plot());
                return PlotCmd;
            }
        }
        /// <summary>
        /// Follows the same pattern as Publish, using ActionType.Plot.
        /// </summary>
        private void Plot()
        {
            if (null == PerformThumbnailAction)
            {
                return;
            }

            ThumbnailActionData actionData = new ThumbnailActionData();
            actionData.Action = ThumbnailActionData.ActionType.Plot;
            actionData.ActionTargetName = Name;

            PerformThumbnailAction(actionData);
        }

        ICommand ActivateLayoutCmd { get; set; }
        public ICommand ActivateLayoutCommand
        {
            get
            {
                if (ActivateLayoutCmd == null)
                    ActivateLayoutCmd = Util.CreateDelegateCommand(() => ActivateLayout());
                return ActivateLayoutCmd;
            }
        }
        /// <summary>
        /// Sends ActionType.ActivateLayout with the current Name, or nothing when no callback is
        /// set.
        /// </summary>
        private void ActivateLayout()
        {
            if (null == PerformThumbnailAction)
            {
                return;
            }

            ThumbnailActionData actionData = new ThumbnailActionData();
            actionData.Action = ThumbnailActionData.ActionType.ActivateLayout;
            actionData.ActionTargetName = Name;

            PerformThumbnailAction(actionData);
        }
        #endregion
    }
}
