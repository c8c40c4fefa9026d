/*
 * Shows windows modally with an owner taken from the argument, the dialog's existing owner or the
 * application's main window, in that order.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace EvnoTec.ZaldeLix.MidaVex.Infrastructure
{
    public static class WindowDialogService
    {
        public static bool? ShowDialog(Window dialog, Window owner = null, bool ShowInTaskbar = false)
        {
            if (dialog == null)
            {
                throw new ArgumentNullException(nameof(dialog));
            }

            var resolvedOwner = owner ?? dialog.Owner ?? Application.Current?.MainWindow;

            // An owner already set on the dialog is kept, so a different owner argument is ignored
            // in that case.
            if (dialog.Owner == null && resolvedOwner != null)
            {
                dialog.Owner = resolvedOwner;
            }
            dialog.ShowInTaskbar = ShowInTaskbar;
            return dialog.ShowDialog();
        }

        public static bool? ShowDialog(Window dialog, Window owner, Action<Window> configure)
        {
            if (dialog == null)
            {
                throw new ArgumentNullException(nameof(dialog));
            }

            // Configuration runs before the owner is resolved, so it can set Owner itself; this
            // overload always hides the dialog from the taskbar.
            if (configure != null)
            {
                configure(dialog);
            }

            return ShowDialog(dialog, owner, false);
        }
    }
}
