/*
 * Thin wrappers over LocalizedMessageBox for OK and Yes/No prompts, passing owner, icon and
 * caption straight through.
 */
using System.Windows;
using EvnoTec.ZaldeLix.MidaVex.Utility;

namespace EvnoTec.ZaldeLix.MidaVex.Infrastructure
{
    public static class MessageDialogService
    {
        public static bool ShowYesNo(string message, string caption, MessageBoxImage icon = MessageBoxImage.None, Window owner = null)
        {
            // Any result other than Yes gives false.
            return MessageBoxResult.Yes == LocalizedMessageBox.Show(owner, message, caption, MessageBoxButton.YesNo, icon);
        }

        public static void ShowOk(string message, string caption, MessageBoxImage icon = MessageBoxImage.None, Window owner = null)
        {
            // The box's result is discarded, since only one button is offered.
            LocalizedMessageBox.Show(owner, message, caption, MessageBoxButton.OK, icon);
        }
    }
}
