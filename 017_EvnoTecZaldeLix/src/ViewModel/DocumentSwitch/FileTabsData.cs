using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using EvnoTec.ZaldeLix.Internal;
using EvnoTec.ZaldeLix.Windows;

namespace EvnoTec.ZaldeLix.ViewModel.DocumentSwitch
{
    /// <summary>
    /// The drawing tabs of one frame window: one DrawingWindowData per host document window, kept
    /// in step with the host's window collection, and the current tab, which follows the active
    /// window and activates the window of a tab that is made current.
    /// </summary>
    public class FileTabsData : DependencyObject
    {
        public static readonly DependencyProperty CurrentWindowProperty =
            DependencyProperty.Register("CurrentWindow", typeof(WindowData), typeof(FileTabsData), new PropertyMetadata(null));

        private bool mFollowingHost;

        public FileTabsData(IntPtr parentFrameHWnd)
        {
            ParentFrameHWnd = parentFrameHWnd;
            UpdateHelper = new DrawingTabUpdateHelper();
            OpenAdditionalFileLocationCommand = Util.CreateDelegateCommand(OpenAdditionalFileLocation);

            MultiDocWindowCollection windows = ApplicationServices.Application.DocumentWindowCollection;
            foreach (DocumentWindow window in windows)
            {
                Windows.Add(new DrawingWindowData(window, this));
            }
            windows.DocumentWindowAdded += (s, e) => Windows.Add(new DrawingWindowData(e.DocumentWindow, this));
            windows.DocumentWindowRemoved += (s, e) => RemoveTab(e.DocumentWindow);
            windows.DocumentWindowActivated += (s, e) => FollowActiveWindow(e.DocumentWindow);
            FollowActiveWindow(windows.ActiveDocumentWindow);
        }

        public IntPtr ParentFrameHWnd { get; private set; }

        /// <summary>The tabs, in the order the windows were opened.</summary>
        public ObservableCollection<WindowData> Windows { get; } = new ObservableCollection<WindowData>();

        /// <summary>Width the tab strip has for its tabs, kept by the control.</summary>
        public double CurrentTabItemsWidth { get; set; }

        /// <summary>
        /// The tab of the active window. Setting another tab, or the pending one, activates its
        /// window.
        /// </summary>
        public WindowData CurrentWindow
        {
            get { return (WindowData)GetValue(CurrentWindowProperty); }
            set
            {
                if (value == CurrentWindow && value != PendingTab)
                {
                    return;
                }
                PendingTab = null;
                SetValue(CurrentWindowProperty, value);
                if (value != null && !mFollowingHost)
                {
                    value.Activate();
                }
            }
        }

        /// <summary>The current tab while another window is active: making it current activates it again.</summary>
        public WindowData PendingTab { get; private set; }

        public void SetPendingTab(WindowData win)
        {
            PendingTab = win;
        }

        /// <summary>The wheel moves to the previous tab (delta above 0) or the next one, stopping at either end.</summary>
        public void MouseWheelHandler(int delta)
        {
            if (delta == 0 || Windows.Count == 0)
            {
                return;
            }
            int index = Windows.IndexOf(CurrentWindow) + (delta > 0 ? -1 : 1);
            if (index >= 0 && index < Windows.Count)
            {
                CurrentWindow = Windows[index];
            }
        }

        internal DrawingTabUpdateHelper UpdateHelper { get; private set; }

        /// <summary>Opens the folder of the current tab's drawing.</summary>
        public ICommand OpenAdditionalFileLocationCommand { get; private set; }

        private void OpenAdditionalFileLocation()
        {
            CurrentWindow?.OpenFileLocation();
        }

        private void FollowActiveWindow(DocumentWindow window)
        {
            foreach (WindowData tab in Windows)
            {
                if (tab.DocWindow == window)
                {
                    mFollowingHost = true;
                    try
                    {
                        CurrentWindow = tab;
                    }
                    finally
                    {
                        mFollowingHost = false;
                    }
                    return;
                }
            }
        }

        private void RemoveTab(DocumentWindow window)
        {
            for (int i = Windows.Count - 1; i >= 0; i--)
            {
                if (Windows[i].DocWindow == window)
                {
                    WindowData tab = Windows[i];
                    Windows.RemoveAt(i);
                    if (CurrentWindow == tab)
                    {
                        SetValue(CurrentWindowProperty, null);
                    }
                    tab.Dispose();
                }
            }
        }
    }
}
