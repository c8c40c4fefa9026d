/*
 * Abstract base for a document tab in the document switcher. It exposes bindable flags describing
 * the document's file and load state, tab-width and drag rules, and activation of its
 * DocumentWindow. Most flags are dependency properties with protected setters, while IsModified is
 * a plain field that raises PropertyChanged instead. The file-action methods such as Save and
 * Close do nothing unless a subclass overrides them. Disposal, whether from Dispose or the
 * finalizer, funnels into the overridable DoDispose.
 */
using System;
using System.Windows;
using System.ComponentModel;
using EvnoTec.ZaldeLix.ApplicationServices;
using EvnoTec.ZaldeLix.Colors;
using EvnoTec.ZaldeLix.Viewport_Layout;
using EvnoTec.ZaldeLix.Windows;
using EvnoTec.ZaldeLix.Windows.Features;
using EvnoTec.ZaldeLix.Colors.ColorData;
using EvnoTec.ZaldeLix.Internal;
using EvnoTec.ZaldeLix;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using EvnoTec.ZaldeLix.UserControls;
using EvnoTec.ZaldeLix.PlottingServices;

namespace EvnoTec.ZaldeLix.ViewModel.DocumentSwitch
{
    public abstract class WindowData : TabItemData, IDisposable, INotifyPropertyChanged
    {
        #region content

        /// <summary>
        /// Both IsCloudFile and IsSaveAllowed default to false, so a new instance reads as neither
        /// cloud-based nor saveable until they are set.
        /// </summary>
        public static readonly DependencyProperty IsCloudFileProperty =
            DependencyProperty.Register("IsCloudFile", typeof(bool), typeof(WindowData), new PropertyMetadata(false));

        public static readonly DependencyProperty IsSaveAllowedProperty =
            DependencyProperty.Register("IsSaveAllowed", typeof(bool), typeof(WindowData), new PropertyMetadata(false));

        /// <summary>
        /// Backing field for IsModified; it is not a dependency property, so its changes reach
        /// bindings only through PropertyChanged.
        /// </summary>
        bool mModified;
        public bool IsModified
        {
            get
            {
                return this.mModified;
            }
            set
            {
                // Raises PropertyChanged only on an actual change, so setting true twice notifies
                // once.
                if (this.mModified != value)
                {
                    this.mModified = value;
                    this.NotifyPropertyChanged("IsModified");
                }
            }
        }

        public bool IsCloudFile
        {
            get { return (bool)GetValue(IsCloudFileProperty); }
            set { SetValue(IsCloudFileProperty, value); }
        }

        public bool IsSaveAllowed
        {
            get { return (bool)GetValue(IsSaveAllowedProperty); }
            set { SetValue(IsSaveAllowedProperty, value); }
        }

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(WindowData), new PropertyMetadata(false));

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            protected set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Defaults to true, as does IsLoaded, unlike the other flags, which start false.
        /// </summary>
        public static readonly DependencyProperty FileExistsProperty =
            DependencyProperty.Register("FileExists", typeof(bool), typeof(WindowData), new PropertyMetadata(true));

        public bool FileExists
        {
            get { return (bool)GetValue(FileExistsProperty); }
            protected set { SetValue(FileExistsProperty, value); }
        }

        public static readonly DependencyProperty IsLoadedProperty =
            DependencyProperty.Register("IsLoaded", typeof(bool), typeof(WindowData), new PropertyMetadata(true));

        public bool IsLoaded
        {
            get { return (bool)GetValue(IsLoadedProperty); }
            protected set { SetValue(IsLoadedProperty, value); }
        }
        #endregion

        #region view

        /// <summary>
        /// Registered as "ModelLayoutPreviews", so bindings must use that name. The default
        /// collection is created once in the metadata, so every instance that never sets the
        /// property reads and adds to that same shared collection.
        /// </summary>
        public static readonly DependencyProperty ModelLayoutPreviewProperty =
            DependencyProperty.Register("ModelLayoutPreviews", typeof(ObservableCollection<ThumbnailPreview>), typeof(WindowData),
                new PropertyMetadata(new ObservableCollection<ThumbnailPreview>()));

        /// <summary>
        /// Has no default, so it reads null until set.
        /// </summary>
        public static readonly DependencyProperty CurrentLayoutPreviewProperty =
            DependencyProperty.Register("CurrentLayoutPreview", typeof(ThumbnailPreview), typeof(WindowData));

        #endregion

        #region visual domain

        public static readonly DependencyProperty IsFileBasedProperty =
            DependencyProperty.Register("IsFileBased", typeof(bool), typeof(WindowData), new PropertyMetadata(false));

        public bool IsFileBased
        {
            get { return (bool)GetValue(IsFileBasedProperty); }
            protected set { SetValue(IsFileBasedProperty, value); }
        }

        /// <summary>
        /// Each subclass supplies this value; it is a plain abstract property with no change
        /// notification.
        /// </summary>
        public abstract bool HasThumbnail { get; }

        public static readonly DependencyProperty HasTooltipProperty =
            DependencyProperty.Register("HasTooltip", typeof(bool), typeof(WindowData), new PropertyMetadata(false));

        public bool HasTooltip
        {
            get { return (bool)GetValue(HasTooltipProperty); }
            protected set { SetValue(HasTooltipProperty, value); }
        }

        /// <summary>
        /// Defaults to an empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty TooltipProperty =
            DependencyProperty.Register("Tooltip", typeof(string), typeof(WindowData), new PropertyMetadata(""));

        public string Tooltip
        {
            get { return (string)GetValue(TooltipProperty); }
            protected set { SetValue(TooltipProperty, value); }
        }

        public static readonly DependencyProperty IsDrawingPartiallyLoadedProperty =
            DependencyProperty.Register("IsDrawingPartiallyLoaded", typeof(bool), typeof(WindowData), new PropertyMetadata(false));

        public bool IsDrawingPartiallyLoaded 
        { 
            get { return (bool)GetValue(IsDrawingPartiallyLoadedProperty); }
            protected set { SetValue(IsDrawingPartiallyLoadedProperty, value); }
        }

        public static readonly DependencyProperty CanCloseProperty =
            DependencyProperty.Register("CanClose", typeof(bool), typeof(WindowData), new PropertyMetadata(false));

        public bool CanClose
        {
            get { return (bool)GetValue(CanCloseProperty); }
            protected set { SetValue(CanCloseProperty, value); }
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Set to true by the base DoDispose, so an override must call base.DoDispose for this flag
        /// to be set.
        /// </summary>
        public bool IsDisposed { get; protected set; }

        public DocumentWindow DocWindow { get; protected set; }

        /// <summary>
        /// Runs DoDispose on the finalizer thread when Dispose was never called.
        /// </summary>
        ~WindowData()
        {
            DoDispose();
        }

        public void Dispose()
        {
            DoDispose();
            // Suppressing finalization after disposing stops the finalizer from running DoDispose
            // again for this object; calling Dispose twice still runs DoDispose twice.
            GC.SuppressFinalize(this);
        }

        #endregion
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// The width comes from the title and four flags, so a change to any of them may alter the
        /// computed width.
        /// </summary>
        public override double GetTabItemWidth()
        {
            return DocumentSwitchControl.GetTabItemWidth(Title,  IsDrawingPartiallyLoaded, IsReadOnly, IsModified, CanClose);
        }
        /// <summary>
        /// Dragging is refused only while the document manager has document activation turned off.
        /// </summary>
        public override bool IsDraggable()
        {
            if (!ApplicationServices.Core.Application.DocumentManager.DocumentActivationEnabled)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns true on both paths; when the window is already active, it skips calling Activate
        /// on DocWindow.
        /// </summary>
        public bool Activate()
        {
            if (this.IsActive())
            {
                return true;
            }
            this.DocWindow.Activate();
            return true;
        }
        /// <summary>
        /// Active means DocWindow equals the collection's ActiveDocumentWindow; when there is no
        /// collection, the result is false.
        /// </summary>
        public bool IsActive()
        {
            MultiDocWindowCollection multiDocWindowCollection = ApplicationServices.Application.DocumentWindowCollection;
            return multiDocWindowCollection != null && this.DocWindow == multiDocWindowCollection.ActiveDocumentWindow;
        }
        /// <summary>
        /// The base does nothing here, and the same is true of Save, SaveAs, CopyFullPath and
        /// OpenFileLocation.
        /// </summary>
        public virtual void Close()
        {
        }
        public virtual void Save()
        {
        }
        public virtual void SaveAs()
        {
        }
        public virtual void CopyFullPath()
        {
        }
        public virtual void OpenFileLocation()
        {
        }
        protected virtual void DoDispose()
        {
            this.IsDisposed = true;
        }

        /// <summary>
        /// Sends the property name to subscribers; when there are no subscribers, it returns
        /// without raising the event.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
