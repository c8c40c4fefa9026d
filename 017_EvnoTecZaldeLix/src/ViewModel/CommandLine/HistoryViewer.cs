/*
 * User control exposing a bindable list of command history entries; it adds no layout of its own,
 * and InitializeComponent does nothing.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using EvnoTec.ZaldeLix.Runtime;
using System.Windows.Markup;
using EvnoTec.ZaldeLix.Base;
using System.Collections;
using EvnoTec.ZaldeLix.Windows.Data;
using EvnoTec.ZaldeLix.ApplicationServices;
using EvnoTec.ZaldeLix.Windows;
using EvnoTec.ZaldeLix.EditorInput;
using System.Windows.Automation.Peers;

namespace EvnoTec.ZaldeLix.ViewModel.CommandLine
{
    public class HistoryViewer : UserControl
    {
        // This method is required anytime a User Control is inherited
        public void InitializeComponent()
        {
        }

        public IList<CommandHistory> HistorySource
        {
            get { return (IList<CommandHistory>)GetValue(HistorySourceProperty); }
            set { SetValue(HistorySourceProperty, value); }
        }

        /// <summary>
        /// The metadata has no callback and no default, so the property starts null and the
        /// getter's cast returns null. Assigning a new list triggers no handling here.
        /// </summary>
        public static readonly DependencyProperty HistorySourceProperty =
            DependencyProperty.Register("HistorySource", typeof(IList<CommandHistory>), typeof(HistoryViewer),
                new PropertyMetadata((PropertyChangedCallback)null));
    }
}
