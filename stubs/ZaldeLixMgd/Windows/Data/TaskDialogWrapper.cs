// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.Windows.Data): the host's wrapper of the Windows task
// dialog. The stand-in shows the dialog on the command line: its texts and buttons go to the editor's output and
// one line of input picks a button by id or text (an empty line or the end of input cancels).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using EvnoTec.ZaldeLix.EditorInput;

namespace EvnoTec.ZaldeLix.Windows.Data
{
    public static partial class TaskDialogWrapper
    {
        [Flags]
        public enum TASKDIALOG_FLAGS : uint
        {
            TDF_ENABLE_HYPERLINKS = 0x0001,
            TDF_USE_HICON_MAIN = 0x0002,
            TDF_USE_HICON_FOOTER = 0x0004,
            TDF_ALLOW_DIALOG_CANCELLATION = 0x0008,
            TDF_USE_COMMAND_LINKS = 0x0010,
            TDF_USE_COMMAND_LINKS_NO_ICON = 0x0020,
            TDF_EXPAND_FOOTER_AREA = 0x0040,
            TDF_EXPANDED_BY_DEFAULT = 0x0080,
            TDF_VERIFICATION_FLAG_CHECKED = 0x0100,
            TDF_SHOW_PROGRESS_BAR = 0x0200,
            TDF_POSITION_RELATIVE_TO_WINDOW = 0x1000,
            TDF_SIZE_TO_CONTENT = 0x01000000,
        }

        [Flags]
        public enum TASKDIALOG_COMMON_BUTTON_FLAGS : uint
        {
            TDCBF_OK_BUTTON = 0x0001,
            TDCBF_YES_BUTTON = 0x0002,
            TDCBF_NO_BUTTON = 0x0004,
            TDCBF_CANCEL_BUTTON = 0x0008,
            TDCBF_RETRY_BUTTON = 0x0010,
            TDCBF_CLOSE_BUTTON = 0x0020,
        }

        public enum TASKDIALOG_ICON_RESOURCE
        {
            TD_WARNING_ICON = 65535,
            TD_ERROR_ICON = 65534,
            TD_INFORMATION_ICON = 65533,
            TD_SHIELD_ICON = 65532,
        }

        /// <summary>The button that closed the dialog: the Win32 dialog ids, or a custom button's id.</summary>
        public enum TaskDialogResult
        {
            None = 0,
            Ok = 1,
            Cancel = 2,
            Retry = 4,
            Yes = 6,
            No = 7,
            Close = 8,
            CommandLink_Proceed = 1000,
            CommandLink_OnlyView = 1001,
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct TASKDIALOG_BUTTON
        {
            public int nButtonID;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pszButtonText;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct TASKDIALOGCONFIG
        {
            public uint cbSize;
            public IntPtr hwndParent;
            public IntPtr hInstance;
            public TASKDIALOG_FLAGS dwFlags;
            public TASKDIALOG_COMMON_BUTTON_FLAGS dwCommonButtons;
            [MarshalAs(UnmanagedType.LPWStr)] public string pszWindowTitle;
            public IntPtr hMainIcon;
            [MarshalAs(UnmanagedType.LPWStr)] public string pszMainInstruction;
            [MarshalAs(UnmanagedType.LPWStr)] public string pszContent;
            public uint cButtons;
            public IntPtr pButtons;
            public int nDefaultButton;
            public uint cRadioButtons;
            public IntPtr pRadioButtons;
            public int nDefaultRadioButton;
            [MarshalAs(UnmanagedType.LPWStr)] public string pszVerificationText;
            [MarshalAs(UnmanagedType.LPWStr)] public string pszExpandedInformation;
            [MarshalAs(UnmanagedType.LPWStr)] public string pszExpandedControlText;
            [MarshalAs(UnmanagedType.LPWStr)] public string pszCollapsedControlText;
            public IntPtr hFooterIcon;
            [MarshalAs(UnmanagedType.LPWStr)] public string pszFooter;
            public IntPtr pfCallback;
            public IntPtr lpCallbackData;
            public uint cxWidth;
        }

        /// <summary>
        /// Shows the dialog; returns (HRESULT, button, radio button, verification checked). The verification box
        /// is checked by answering the button followed by "+", e.g. "6+".
        /// </summary>
        public static (int, TaskDialogResult, int, bool) Show(TASKDIALOGCONFIG config)
        {
            var buttons = new List<KeyValuePair<int, string>>();
            int size = Marshal.SizeOf(typeof(TASKDIALOG_BUTTON));
            for (int i = 0; i < config.cButtons && config.pButtons != IntPtr.Zero; i++)
            {
                var b = (TASKDIALOG_BUTTON)Marshal.PtrToStructure(new IntPtr(config.pButtons.ToInt64() + i * size), typeof(TASKDIALOG_BUTTON));
                buttons.Add(new KeyValuePair<int, string>(b.nButtonID, b.pszButtonText));
            }
            var common = new[]
            {
                Tuple.Create(TASKDIALOG_COMMON_BUTTON_FLAGS.TDCBF_OK_BUTTON, 1, "OK"), Tuple.Create(TASKDIALOG_COMMON_BUTTON_FLAGS.TDCBF_YES_BUTTON, 6, "Yes"),
                Tuple.Create(TASKDIALOG_COMMON_BUTTON_FLAGS.TDCBF_NO_BUTTON, 7, "No"), Tuple.Create(TASKDIALOG_COMMON_BUTTON_FLAGS.TDCBF_CANCEL_BUTTON, 2, "Cancel"),
                Tuple.Create(TASKDIALOG_COMMON_BUTTON_FLAGS.TDCBF_RETRY_BUTTON, 4, "Retry"), Tuple.Create(TASKDIALOG_COMMON_BUTTON_FLAGS.TDCBF_CLOSE_BUTTON, 8, "Close"),
            };
            foreach (var c in common)
                if (config.dwCommonButtons.HasFlag(c.Item1))
                    buttons.Add(new KeyValuePair<int, string>(c.Item2, c.Item3));
            if (buttons.Count == 0)
                buttons.Add(new KeyValuePair<int, string>(1, "OK"));

            var output = Editor.Output;
            output.WriteLine("[" + config.pszWindowTitle + "]");
            // Expanded information is printed at once whatever TDF_EXPANDED_BY_DEFAULT says, and
            // footer and radio buttons are never shown, whereas the Windows dialog hides expanded
            // text until the user expands it and shows footer and radios.
            foreach (var text in new[] { config.pszMainInstruction, config.pszContent, config.pszExpandedInformation })
                if (!string.IsNullOrEmpty(text))
                    output.WriteLine(text);
            if (!string.IsNullOrEmpty(config.pszVerificationText))
                output.WriteLine("(+) " + config.pszVerificationText);
            var choices = buttons.ConvertAll(b => b.Key + "=" + b.Value);
            string line = Editor.Ask("Choose [" + string.Join("/", choices) + "]:");
            bool verified = config.dwFlags.HasFlag(TASKDIALOG_FLAGS.TDF_VERIFICATION_FLAG_CHECKED);
            // An answer naming no button also gives Cancel and nDefaultButton is ignored, whereas
            // in the Windows dialog Enter picks the default button and cancelling needs a Cancel
            // button or TDF_ALLOW_DIALOG_CANCELLATION.
            int chosen = (int)TaskDialogResult.Cancel;
            if (!string.IsNullOrWhiteSpace(line))
            {
                line = line.Trim();
                if (line.EndsWith("+", StringComparison.Ordinal))
                {
                    verified = true;
                    line = line.TrimEnd('+').Trim();
                }
                foreach (var b in buttons)
                    if (line == b.Key.ToString() || string.Equals(line, b.Value, StringComparison.OrdinalIgnoreCase))
                        chosen = b.Key;
            }
            // The radio result is always the config's default because no radio button is asked
            // for; the Windows dialog returns the one the user selected.
            return (0, (TaskDialogResult)chosen, config.nDefaultRadioButton, verified);
        }
    }
}
