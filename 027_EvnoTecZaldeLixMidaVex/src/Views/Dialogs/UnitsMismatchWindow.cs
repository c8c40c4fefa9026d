/*
 * Builds a dialog that warns that the drawings use different units and asks whether to go on, with
 * the Yes and No buttons added last. The per-file log starts collapsed and appears only after View
 * Log is clicked. Nothing hides it again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using EvnoTec.ZaldeLix.MidaVex.Resources;

namespace EvnoTec.ZaldeLix.MidaVex.Views.Dialogs
{
    /// <summary>The drawings don't share their units: go on anyway (Yes) or not; the log lists each file's units.</summary>
    public class UnitsMismatchWindow : DialogWindowBase
    {
        public UnitsMismatchWindow(Dictionary<string, MidaVexUnitSet> fileUnitInfos) : base(TextResources.UnitsMismatchWindowTitle)
        {
            Add(new TextBlock { Text = TextResources.UnitsMismatchMessage, MaxWidth = 420, TextWrapping = System.Windows.TextWrapping.Wrap });
            // Collapsed takes no layout space, so the dialog grows only when the log is opened.
            var log = new ListView { Height = 140, Visibility = System.Windows.Visibility.Collapsed };
            var view = new GridView();
            view.Columns.Add(new GridViewColumn { Header = TextResources.UnitsMismatchLogFileColumnHeader, DisplayMemberBinding = new System.Windows.Data.Binding("Key") });
            view.Columns.Add(new GridViewColumn { Header = TextResources.UnitsMismatchLogUnitColumnHeader, DisplayMemberBinding = new System.Windows.Data.Binding("Value") });
            log.View = view;
            // A null dictionary gives an empty log rather than an exception. Each row is a
            // KeyValuePair, so the columns' Key and Value bindings find the file name and its
            // Insunits value as text.
            foreach (var pair in fileUnitInfos ?? new Dictionary<string, MidaVexUnitSet>())
                log.Items.Add(new KeyValuePair<string, string>(pair.Key, pair.Value.Insunits.ToString()));
            var viewLog = new Button { Content = TextResources.UnitsMismatchViewLogLabel, HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
            viewLog.Click += (s, e) => log.Visibility = System.Windows.Visibility.Visible;
            Add(viewLog);
            Add(log);
            Add(new TextBlock { Text = TextResources.UnitsMismatchContinuePrompt });
            AddOkCancel(TextResources.UnitsMismatchYesButtonLabel, TextResources.UnitsMismatchNoButtonLabel);
        }
    }
}
