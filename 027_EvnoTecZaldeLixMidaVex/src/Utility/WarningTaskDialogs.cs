/*
 * Builds the wizard's warning and confirmation task dialogs on top of the host's
 * TaskDialogWrapper. TaskDialogHelper copies any custom buttons into unmanaged memory, fills the
 * config's size, flags and button fields, and frees that memory after the dialog returns. Each
 * public class fills a config with localized title, instruction, content and icon, then returns
 * either the pressed button (Item2) or the whole result tuple. Each dialog can be cancelled and is
 * positioned relative to its owner window.
 */
using System;
using System.Runtime.InteropServices;
using EvnoTec.ZaldeLix.Windows.Data;
using EvnoTec.ZaldeLix.MidaVex.Resources;
using static EvnoTec.ZaldeLix.Windows.Data.TaskDialogWrapper;
using res = ElmeRia.Properties.ElmeRiaRes;

namespace EvnoTec.ZaldeLix.MidaVex.Utility
{
    /// <summary>Shows a host task dialog with the given buttons (their memory is held while it is shown).</summary>
    internal static class TaskDialogHelper
    {
        public static (int, TaskDialogResult, int, bool) Show(TASKDIALOGCONFIG config, params TASKDIALOG_BUTTON[] buttons)
        {
            // Each button is copied as one block of this size, and the blocks lie side by side in
            // the allocation.
            int size = Marshal.SizeOf(typeof(TASKDIALOG_BUTTON));
            // At least one block is allocated, so the pointer is valid even with no buttons; in
            // that case the config's pButtons is set to zero anyway.
            IntPtr pButtons = Marshal.AllocHGlobal(size * Math.Max(1, buttons.Length));
            try
            {
                for (int i = 0; i < buttons.Length; i++)
                    Marshal.StructureToPtr(buttons[i], new IntPtr(pButtons.ToInt64() + i * size), false);
                // cbSize must match the marshalled config for the native call, and the flags are
                // OR-ed in so that flags set by the caller are kept.
                config.cbSize = (uint)Marshal.SizeOf(typeof(TASKDIALOGCONFIG));
                config.dwFlags |= TASKDIALOG_FLAGS.TDF_ALLOW_DIALOG_CANCELLATION | TASKDIALOG_FLAGS.TDF_POSITION_RELATIVE_TO_WINDOW;
                config.cButtons = (uint)buttons.Length;
                config.pButtons = buttons.Length == 0 ? IntPtr.Zero : pButtons;
                // The native dialog reads the buttons while it is shown, so the memory is freed in
                // the finally block only after Show returns.
                return TaskDialogWrapper.Show(config);
            }
            finally
            {
                Marshal.FreeHGlobal(pButtons);
            }
        }

        public static TASKDIALOG_BUTTON Button(int id, string text)
        {
            return new TASKDIALOG_BUTTON { nButtonID = id, pszButtonText = text };
        }

        /// <summary>
        /// The stock warning icon's id wrapped as a handle, since a task dialog takes a built-in
        /// icon id in its icon field.
        /// </summary>
        public static IntPtr WarningIcon => new IntPtr((int)TASKDIALOG_ICON_RESOURCE.TD_WARNING_ICON);
    }

    /// <summary>Warns that a display name (alias) may not be empty.</summary>
    public static class EmptyNameWarningTaskDialog
    {
        public static TaskDialogResult Show(IntPtr owner)
        {
            // The only button is the common OK button; Item2 of the returned tuple is the button
            // that closed the dialog.
            return TaskDialogHelper.Show(new TASKDIALOGCONFIG
            {
                hwndParent = owner,
                pszWindowTitle = res.IDS_ZALDELIX_EMPTY_DISPLAY_NAME_TITLE,
                pszMainInstruction = res.IDS_ZALDELIX_EMPTY_DISPLAY_NAME_MAININSTRUCTION,
                hMainIcon = TaskDialogHelper.WarningIcon,
                dwCommonButtons = TASKDIALOG_COMMON_BUTTON_FLAGS.TDCBF_OK_BUTTON,
            }).Item2;
        }
    }

    /// <summary>Warns that a display name holds characters that names may not hold (see GetInvalidCharsForDispName).</summary>
    public static class InvalidCharactersWarningTaskDialog
    {
        public static TaskDialogResult Show(IntPtr owner)
        {
            // The content puts the characters from GetInvalidCharsForDispName on a line after the
            // primary text, and the single custom button reports the Close result.
            return TaskDialogHelper.Show(new TASKDIALOGCONFIG
            {
                hwndParent = owner,
                pszWindowTitle = res.IDS_ZALDELIX_INVALIDCHARS_TITLE,
                pszMainInstruction = res.IDS_ZALDELIX_INVALIDCHARS_HEADER,
                pszContent = res.IDS_ZALDELIX_INVALIDCHARS_PRIMARY + "\n" + new string(MidaVexRefineDataTable.GetInvalidCharsForDispName()),
                pszExpandedInformation = res.IDS_ZALDELIX_INVALIDCHARS_DETAIL,
                hMainIcon = TaskDialogHelper.WarningIcon,
            }, TaskDialogHelper.Button((int)TaskDialogResult.Close, res.IDS_ZALDELIX_INVALIDCHARS_CLOSE)).Item2;
        }
    }

    /// <summary>Warns that a display name is already used by another column or type.</summary>
    public static class DuplicatedNameWarningTaskDialog
    {
        public static TaskDialogResult Show(IntPtr owner, string duplicatedName = "")
        {
            // duplicatedName fills the content's format placeholder; with the default empty string
            // that spot stays blank.
            return TaskDialogHelper.Show(new TASKDIALOGCONFIG
            {
                hwndParent = owner,
                pszWindowTitle = res.IDS_ZALDELIX_DUPLICATED_DISPLAY_NAME_TITLE,
                pszMainInstruction = res.IDS_ZALDELIX_DUPLICATED_DISPLAY_NAME_MAININSTRUCTION,
                pszContent = string.Format(res.IDS_ZALDELIX_DUPLICATED_DISPLAY_NAME_CONTENT, duplicatedName),
                hMainIcon = TaskDialogHelper.WarningIcon,
                dwCommonButtons = TASKDIALOG_COMMON_BUTTON_FLAGS.TDCBF_OK_BUTTON,
            }).Item2;
        }
    }

    /// <summary>
    /// Asks before removing a folder or drawing (count: how many are selected) from the data source, with the
    /// option not to ask again. Returns (HRESULT, button: Yes or No, radio button, don't-ask-again checked).
    /// </summary>
    public static class DeleteNodeConfirmationTaskDialog
    {
        public static (int, TaskDialogResult, int, bool) Show(IntPtr owner, bool isFolder, string path, int count)
        {
            // count chooses the text: 1 gives the single-item prompt, 2 or more give the prompt
            // about all the selected items.
            string prompt = isFolder
                ? (count > 1 ? TextResources.DeleteAllFolderPrompt : TextResources.DeleteFolderPrompt)
                : (count > 1 ? TextResources.DeleteAllDrawingPrompt : TextResources.DeleteDrawingPrompt);
            // The prompt gets path as {0} and count as {1}. The whole tuple is returned so the
            // caller can read the don't-ask-again check box (Item4) as well as the button.
            return TaskDialogHelper.Show(new TASKDIALOGCONFIG
                {
                    hwndParent = owner,
                    pszWindowTitle = isFolder ? TextResources.DeleteFolderTitle : TextResources.DeleteNodeTitle,
                    pszMainInstruction = string.Format(prompt, path, count),
                    pszVerificationText = isFolder ? TextResources.AlwaysDeleteFolderText : TextResources.AlwaysDeleteDrawingText,
                    hMainIcon = TaskDialogHelper.WarningIcon,
                },
                TaskDialogHelper.Button((int)TaskDialogResult.Yes, TextResources.DeleteNodeYesButtonLabel),
                TaskDialogHelper.Button((int)TaskDialogResult.No, TextResources.DeleteNodeNoButtonLabel));
        }
    }
}
