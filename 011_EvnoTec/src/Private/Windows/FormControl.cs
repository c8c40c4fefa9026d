/*
 * Hosts a Windows Forms control, created by the RibbonForm in its data context, inside WPF
 * content; the control is created on Loaded and released on Unloaded.
 */
using System;

using WinForms=System.Windows.Forms;
using WinFormsInt=System.Windows.Forms.Integration;

using System.Windows;
using System.Windows.Controls;

namespace EvnoTec.Private.Windows
{
    internal class FormControl : ContentControl, IDisposable
    {
        #region Construct
        public FormControl()
            :base() 
        {
            this.Loaded += new RoutedEventHandler(OnFormControlLoaded);
            this.Unloaded += new RoutedEventHandler(OnFormControlUnloaded);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Disposes the current host if one exists.
        /// </summary>
        public void Dispose()
        {
            if (Host != null)
            {
                Host.Dispose();
            }
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Properties
        /// <summary>
        /// Wraps the created Windows Forms control; it is null before the first load and after an
        /// unload.
        /// </summary>
        internal WinFormsInt.WindowsFormsHost Host { get; set; }
        #endregion

        #region Private Methods
        /// <summary>
        /// Builds the hosted control only when the data context is a RibbonForm and no content is
        /// set yet, so a second load without an unload does not replace it. A null or non-WinForms
        /// result from CreateControl leaves the control empty.
        /// </summary>
        void OnFormControlLoaded(object sender, RoutedEventArgs e)
        {
            EvnoTec.Windows.RibbonForm ribbonForm = this.DataContext as EvnoTec.Windows.RibbonForm;
            if (ribbonForm == null)
            {
                return;
            }
            if (Content != null)
            {
                return;
            }
            object wfinstance = ribbonForm.CreateControl();
            if (wfinstance == null)
            {
                return;
            }
            WinForms.Control wfcontrol = wfinstance as WinForms.Control;
            if (wfcontrol == null)
            {
                return;
            }
            Host = new WinFormsInt.WindowsFormsHost();
            Host.Child = wfcontrol;
            this.Content = Host;
        }

        /// <summary>
        /// Disposes the host and clears Content, so the next Loaded asks the RibbonForm for a new
        /// control.
        /// </summary>
        void OnFormControlUnloaded(object sender, RoutedEventArgs e)
        {
            if (Host == null)
            {
                return;
            }
            Host.Dispose();
            Host = null;
            Content = null;
        }

        #endregion
    }
}
