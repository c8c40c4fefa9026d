/*
 * Shows localized message boxes and a missing-file warning through the native task dialog, and
 * provides helpers for reading drawing databases, the pickfirst selection and files on disk. Both
 * dialogs follow the same order of steps: build TASKDIALOG_BUTTON structs, copy them into one
 * unmanaged block, point a TASKDIALOGCONFIG at that block, call TaskDialogWrapper.Show, and free
 * the block in a finally once the dialog has closed. The database helpers open the active
 * document's database in read transactions. Most of them report exceptions through
 * RibbonUpdataEngine.NetExceptionProcess and then return an empty string, an empty list or
 * ObjectId.Null. CommonUtilities keeps one captured selection in a static field shared by every
 * caller, and also classifies file extensions, searches folders for DWG files and checks path
 * syntax.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using ElmeRia.Properties;
using static EvnoTec.ZaldeLix.MidaVex.MidaVexExportFileUtils;
using EvnoTec.ZaldeLix.ApplicationServices;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.EditorInput;
using EvnoTec.ZaldeLix.Windows.Data;
using static EvnoTec.ZaldeLix.Windows.Data.TaskDialogWrapper;
using Application = EvnoTec.ZaldeLix.ApplicationServices.Core.Application;

namespace EvnoTec.ZaldeLix.MidaVex.Utility
{
    /// <summary>
    /// Takes WPF MessageBox arguments but shows a task dialog whose button labels come from
    /// ElmeRiaRes resources instead of the system's own strings.
    /// </summary>
    public class LocalizedMessageBox
    {
        #region Win32 API

        /// <summary>
        /// 加载图标（只可以加载系统定义好的图标，即只能通过“资源 ID”来获取图标，而不能通过图标路径）
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr LoadIcon(IntPtr hInstance, IntPtr lpIconName);

        /// <summary>
        /// Resource id handed to LoadIcon with a null instance handle, so the system's
        /// question-mark icon is loaded rather than one from this module.
        /// </summary>
        private static readonly IntPtr IDI_QUESTION = new IntPtr(32514);

        #endregion Win32 API

        /// <summary>
        /// 显示一个本地化的消息框
        /// </summary>
        /// <param name="owner">要模式化显示的窗体</param>
        /// <param name="messageBoxText">消息框中显示的文本</param>
        /// <param name="caption">消息框的标题栏文本</param>
        /// <param name="button">消息框按钮</param>
        /// <param name="icon">消息框图标</param>
        /// <returns></returns>
        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // A null owner becomes IntPtr.Zero, so the dialog is shown with no parent window.
            IntPtr hwndOwner = (owner != null) ? new WindowInteropHelper(owner).Handle : IntPtr.Zero;
            return LocalizedMessageBox.Show(hwndOwner, messageBoxText, caption, button, icon);
        }

        /// <summary>
        /// 显示一个本地化的消息框
        /// </summary>
        /// <param name="owner">要模式化显示的窗体</param>
        /// <param name="messageBoxText">消息框中显示的文本</param>
        /// <param name="caption">消息框的标题栏文本</param>
        /// <param name="button">消息框按钮</param>
        /// <param name="icon">消息框图标</param>
        /// <returns></returns>
        public static MessageBoxResult Show(IntPtr owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // GetTaskDialogButtons throws ArgumentException for an unsupported button value before
            // any unmanaged memory is allocated, so nothing needs freeing on that path.
            var taskDialogButtons = GetTaskDialogButtons(button);
            int buttonSize = Marshal.SizeOf(typeof(TASKDIALOG_BUTTON));
            // The native dialog reads the buttons as one contiguous array, so the block is element
            // size times count; for YesNoCancel that is 3 * buttonSize.
            IntPtr pTaskDialogButtons = Marshal.AllocHGlobal(buttonSize * taskDialogButtons.Length);
            try
            {
                for (int i = 0; i < taskDialogButtons.Length; ++i)
                {
                    // Element i starts at base + i * buttonSize; the arithmetic uses ToInt64 so
                    // the address is not truncated in a 64-bit process.
                    IntPtr temp = new IntPtr(pTaskDialogButtons.ToInt64() + i * buttonSize);
                    // fDeleteOld is false because the block was just allocated and holds no
                    // earlier structure whose contents would need releasing.
                    Marshal.StructureToPtr(taskDialogButtons[i], temp, false);
                }

                TASKDIALOGCONFIG taskDialogConfig = new TASKDIALOGCONFIG();
                // cbSize must equal the marshalled size of the config struct, or the native call
                // will not accept it.
                taskDialogConfig.cbSize = (uint)Marshal.SizeOf(typeof(TASKDIALOGCONFIG));
                taskDialogConfig.hwndParent = owner;
                taskDialogConfig.pszWindowTitle = caption;
                taskDialogConfig.pszContent = messageBoxText;
                // Cancellation lets Esc or the close box dismiss the dialog even when there is no
                // Cancel button; the dialog is centred on the owner window rather than on the
                // screen.
                taskDialogConfig.dwFlags = TASKDIALOG_FLAGS.TDF_ALLOW_DIALOG_CANCELLATION | TASKDIALOG_FLAGS.TDF_POSITION_RELATIVE_TO_WINDOW;
                taskDialogConfig.hMainIcon = GetTaskDialogIcon(icon);
                // Only for Question does hMainIcon hold a real icon handle from LoadIcon, so only
                // then must TDF_USE_HICON_MAIN tell the dialog to treat it as an HICON; the other
                // icons are integer resource ids.
                if (icon == MessageBoxImage.Question)
                {
                    taskDialogConfig.dwFlags |= TASKDIALOG_FLAGS.TDF_USE_HICON_MAIN;
                }
                taskDialogConfig.cButtons = (uint)taskDialogButtons.Length;
                taskDialogConfig.pButtons = pTaskDialogButtons;

                // Only Item2 of the returned tuple is used: the result for the button pressed.
                TaskDialogResult result = TaskDialogWrapper.Show(taskDialogConfig).Item2;
                // GetMessageBoxResult throws for any result other than Ok, Cancel, Yes or No, and
                // that exception leaves this method after the finally has run.
                return GetMessageBoxResult(result);
            }
            finally
            {
                // The block is freed only after Show returns, because the dialog reads pButtons
                // while it is open; the finally also frees it when the call or the result mapping
                // throws.
                Marshal.FreeHGlobal(pTaskDialogButtons);
            }
        }

        /// <summary>
        /// 获取“任务对话框”控件中的按钮
        /// </summary>
        /// <param name="button"><see cref="MessageBoxButton"/></param>
        /// <returns></returns>
        private static TASKDIALOG_BUTTON[] GetTaskDialogButtons(MessageBoxButton button)
        {
            TASKDIALOG_BUTTON[] taskDialogButtons = null;
            // Each case sets button ids to the values named in the inline comments. Their order in
            // the array is the order the buttons appear in.
            switch (button)
            {
                case MessageBoxButton.OK:
                    taskDialogButtons = new TASKDIALOG_BUTTON[] {
                        new TASKDIALOG_BUTTON{
                            nButtonID = 1,      // IDOK
                            pszButtonText = ElmeRiaRes.IDS_ZALDELIX_BUTTON_OK }
                        };
                    break;
                case MessageBoxButton.OKCancel:
                    taskDialogButtons = new TASKDIALOG_BUTTON[] {
                        new TASKDIALOG_BUTTON{
                            nButtonID = 1,      // IDOK
                            pszButtonText = ElmeRiaRes.IDS_ZALDELIX_BUTTON_OK },
                        new TASKDIALOG_BUTTON{
                            nButtonID = 2,      // IDCANCEL
                            pszButtonText = ElmeRiaRes.IDS_ZALDELIX_BUTTON_CANCEL }
                    };
                    break;
                case MessageBoxButton.YesNoCancel:
                    taskDialogButtons = new TASKDIALOG_BUTTON[] {
                        new TASKDIALOG_BUTTON{
                            nButtonID = 6,      // IDYES
                            pszButtonText = ElmeRiaRes.IDS_ZALDELIX_BUTTON_YES },
                        new TASKDIALOG_BUTTON{
                            nButtonID = 7,      // IDNO
                            pszButtonText = ElmeRiaRes.IDS_ZALDELIX_BUTTON_NO },
                        new TASKDIALOG_BUTTON{
                            nButtonID = 2,      // IDCANCEL
                            pszButtonText = ElmeRiaRes.IDS_ZALDELIX_BUTTON_CANCEL }
                    };
                    break;
                case MessageBoxButton.YesNo:
                    taskDialogButtons = new TASKDIALOG_BUTTON[] {
                        new TASKDIALOG_BUTTON{
                            nButtonID = 6,      // IDYES
                            pszButtonText = ElmeRiaRes.IDS_ZALDELIX_BUTTON_YES },
                        new TASKDIALOG_BUTTON{
                            nButtonID = 7,      // IDNO
                            pszButtonText = ElmeRiaRes.IDS_ZALDELIX_BUTTON_NO }
                    };
                    break;
                // Any value outside the four handled cases, such as an integer cast to
                // MessageBoxButton, ends here and throws.
                default:
                    throw new ArgumentException("button");
            }
            return taskDialogButtons;
        }

        /// <summary>
        /// 获取“任务对话框”控件中的图标
        /// </summary>
        /// <param name="icon"><see cref="MessageBoxImage"/></param>
        /// <returns></returns>
        private static IntPtr GetTaskDialogIcon(MessageBoxImage icon)
        {
            // In WPF, Error and Stop share Hand's value, Information shares Asterisk's, and
            // Warning shares Exclamation's, so those names take these same branches.
            switch (icon)
            {
                case MessageBoxImage.Hand:
                    // The standard task dialog icons are passed as integer resource ids in the
                    // handle field, which is why Show leaves TDF_USE_HICON_MAIN off for them.
                    return new IntPtr((int)TASKDIALOG_ICON_RESOURCE.TD_ERROR_ICON);
                case MessageBoxImage.Asterisk:
                    return new IntPtr((int)TASKDIALOG_ICON_RESOURCE.TD_INFORMATION_ICON);
                case MessageBoxImage.Exclamation:
                    return new IntPtr((int)TASKDIALOG_ICON_RESOURCE.TD_WARNING_ICON);
                case MessageBoxImage.Question:
                    // There is no task dialog resource id for a question icon, so a system icon
                    // handle is loaded instead.
                    return LoadIcon(IntPtr.Zero, IDI_QUESTION);
                // A zero handle means the dialog shows no main icon.
                case MessageBoxImage.None:
                default:
                    return IntPtr.Zero;
            }
        }

        /// <summary>
        /// 获取消息框的响应结果
        /// </summary>
        /// <param name="result"><see cref="TaskDialogResult"/></param>
        /// <returns></returns>
        private static MessageBoxResult GetMessageBoxResult(TaskDialogResult result)
        {
            // Maps the task dialog result back to the WPF enum, so callers of Show can compare
            // against MessageBoxResult values as they would with MessageBox.
            switch (result)
            {
                case TaskDialogResult.Ok:
                    return MessageBoxResult.OK;
                case TaskDialogResult.Cancel:
                    return MessageBoxResult.Cancel;
                case TaskDialogResult.Yes:
                    return MessageBoxResult.Yes;
                case TaskDialogResult.No:
                    return MessageBoxResult.No;
                default:
                    throw new ArgumentException("result");
            }
        }
    }
}

namespace EvnoTec.ZaldeLix.MidaVex.Utility
{
    /// <summary>
    /// 缺失文件警告对话框
    /// </summary>
    public static class MissingFileWarningTaskDialog
    {
        /// <summary>
        /// 显示缺失文件警告对话框，只提供了两个按钮：继续执行缺失文件和取消操作
        /// </summary>
        /// <param name="owner">要模式化显示的窗体</param>
        /// <param name="missingFilePath">缺失文件路径</param>
        /// <returns></returns>
        public static TaskDialogResult Show(IntPtr owner, string missingFilePath)
        {
            // These custom ids are distinct from the standard ids 1, 2, 6 and 7 that
            // LocalizedMessageBox uses.
            const int IDPROCEED = 1000;
            const int IDONLYVIEW = 1001;

            // Because of TDF_USE_COMMAND_LINKS below, these two entries are drawn as command links
            // rather than push buttons.
            var taskDialogButtons = new TASKDIALOG_BUTTON[] {
                new TASKDIALOG_BUTTON(){
                    nButtonID = IDPROCEED, /* 继续执行缺失文件 */
                    pszButtonText = ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_MISSING_FILE_DLG_PROCEED_BUTTON },
                new TASKDIALOG_BUTTON(){
                    nButtonID = IDONLYVIEW, /* 取消操作 */
                    pszButtonText = ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_MISSING_FILE_DLG_CANCEL_BUTTON }
            };
            // Uses the same marshalling as LocalizedMessageBox.Show: one contiguous unmanaged
            // array filled element by element.
            int buttonSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(TASKDIALOG_BUTTON));
            IntPtr pTaskDialogButtons = System.Runtime.InteropServices.Marshal.AllocHGlobal(buttonSize * taskDialogButtons.Length);

            try
            {
                for (int i = 0; i < taskDialogButtons.Length; ++i)
                {
                    IntPtr temp = new IntPtr(pTaskDialogButtons.ToInt64() + i * buttonSize);
                    System.Runtime.InteropServices.Marshal.StructureToPtr(taskDialogButtons[i], temp, false);
                }

                // The missing path appears only inside the expandable details text. The two
                // control-text strings label the toggle that shows and hides those details, and
                // the warning icon is given as a resource id, so no HICON flag is set.
                TaskDialogResult result = TaskDialogWrapper.Show(new TASKDIALOGCONFIG()
                {
                    cbSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(TASKDIALOGCONFIG)),
                    hwndParent = owner,
                    pszWindowTitle = ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_MISSING_FILE_DLG_TITLE,                              /* 大标题 */
                    pszMainInstruction = ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_MISSING_FILE_DLG_MAIN_INSTRUCTION,              /* 主要指示 */
                    hMainIcon = new IntPtr((int)TASKDIALOG_ICON_RESOURCE.TD_WARNING_ICON),                                                         /* 主图标 */
                    pszExpandedInformation = String.Format(ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_MISSING_FILE_DLG_EXPANDED_INFORMATION, missingFilePath),                  /* 该缺失文件的路径 */
                    pszCollapsedControlText = ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_MISSING_FILE_DLG_COLLAPSED_CONTROL_TEXT,  /* 显示详细信息的（折叠部分）控件文本 */
                    pszExpandedControlText = ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_MISSING_FILE_DLG_EXPANDED_CONTROL_TEXT,    /* 隐藏详细信息的（展开部分）控件文本 */
                    dwFlags = TASKDIALOG_FLAGS.TDF_ALLOW_DIALOG_CANCELLATION | TASKDIALOG_FLAGS.TDF_USE_COMMAND_LINKS |
                              TASKDIALOG_FLAGS.TDF_POSITION_RELATIVE_TO_WINDOW,
                    cButtons = (uint)taskDialogButtons.Length,
                    pButtons = pTaskDialogButtons
                }).Item2;
                // The result is returned as TaskDialogWrapper reports it, with no mapping, so the
                // caller interprets it for the two custom button ids.
                return result;
            }
            finally
            {
                // The block is freed only after the dialog has closed, also on the exception path.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(pTaskDialogButtons);
            }
        }
    }
}

namespace EvnoTec.ZaldeLix.MidaVex.Utility
{
    /// <summary>
    /// 数据库扩展工具类
    /// </summary>
    public class DbUtilities
    {
        /// <summary>
        /// 获取当前图纸的路径
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentActivateDrawingPath()
        {
            // With no active document, doc is null and reading doc.Database throws; the catch
            // reports the exception and returns an empty string.
            try
            {
                var doc = Application.DocumentManager.MdiActiveDocument;

                return doc.Database.Filename;                
            }
            catch (System.Exception ex)
            {
                EvnoTec.ZaldeLix.Windows.Data.RibbonUpdataEngine.NetExceptionProcess(ex);
                return "";
            }
        }

        /// <summary>
        /// 获取指定的数据链接的Id
        /// </summary>
        /// <param name="db">数据库对象</param>
        /// <param name="datalinkName">数据链接名称</param>
        /// <returns></returns>
        public static ObjectId GetDataLinkId(Database db, string datalinkName)
        {
            ObjectId id = ObjectId.Null;
            // A null database or an empty name returns ObjectId.Null at once, without starting a
            // transaction.
            if (db == null || string.IsNullOrEmpty(datalinkName))
            {
                return id;
            }

            using (var tr = db.TransactionManager.StartTransaction())
            {
                try
                {
                    // The data link dictionary is opened read-only; if the cast fails, id stays
                    // ObjectId.Null and the transaction is still committed, since nothing was
                    // modified.
                    var dbDatalink = tr.GetObject(db.DataLinkDictionaryId, OpenMode.ForRead) as DBDictionary;
                    if (dbDatalink != null)
                    {
                        // If GetAt throws for a name that is not in the dictionary, the catch
                        // below reports it and the method returns ObjectId.Null.
                        id = dbDatalink.GetAt(datalinkName);
                    }
                    tr.Commit();

                    return id;
                }
                catch (System.Exception ex)
                {
                    EvnoTec.ZaldeLix.Windows.Data.RibbonUpdataEngine.NetExceptionProcess(ex);
                    // The transaction is aborted after the exception has been reported, and the
                    // caller gets ObjectId.Null, the same value as the early exit.
                    tr.Abort();

                    return ObjectId.Null;
                }
            }
        }

        /// <summary>
        /// 获取数据链接的源文件
        /// </summary>
        /// <param name="db">数据库对象</param>
        /// <param name="datalinkName">数据链接名称</param>
        /// <returns></returns>
        public static string GetDataLinkSourceFile(Database db, string datalinkName)
        {
            string path = "";
            // GetDataLinkId runs and closes its own transaction, and this method opens a second
            // one on the same database; an ObjectId.Null result fails IsValid and returns "".
            var linkId = GetDataLinkId(db, datalinkName);
            if (!linkId.IsValid)
            {
                return path;
            }

            using (var tr = db.TransactionManager.StartTransaction())
            {
                try
                {
                    var dataLink = tr.GetObject(linkId, OpenMode.ForRead) as DataLink;
                    if (dataLink != null)
                    {
                        // Asks for the source paths as originally stored and uses only the first
                        // entry; for two files [a, b], the result is a.
                        var files = dataLink.GetSourceFiles(DataLinkGetSourceContext.OrginalPath);
                        if (files.Count > 0)
                        {
                            // An entry that is not a string also yields "" instead of null.
                            path = files[0] as string ?? "";
                        }
                    }
                    tr.Commit();
                }
                catch (System.Exception ex)
                {
                    // On failure, path keeps whatever it held before the exception, normally "",
                    // and the method still returns normally.
                    EvnoTec.ZaldeLix.Windows.Data.RibbonUpdataEngine.NetExceptionProcess(ex);
                    tr.Abort();
                }
            }

            return path;
        }

        /// <summary>
        /// 获取当前数据库
        /// </summary>
        /// <returns></returns>
        public static Database CurDb()
        {
            // Returns null when no document is active; GetValidHandles and GetCTableStyle check
            // for that before use.
            return Application.DocumentManager.MdiActiveDocument?.Database;
        }

        /// <summary>
        /// 获取当前文档
        /// </summary>
        /// <returns></returns>
        public static Document CurDoc()
        {
            return Application.DocumentManager.MdiActiveDocument;
        }

        /// <summary>
        /// 从当前图纸中筛选出有效的图形句柄
        /// </summary>
        /// <param name="handles"></param>
        /// <returns></returns>
        public static List<Handle> GetValidHandles(List<Handle> handles)
        {
            // Handles are returned in their input order, and a handle listed twice is kept twice;
            // without an active document the result is an empty list.
            var result = new List<Handle>();
            var db = DbUtilities.CurDb();
            if (db == null)
            {
                return result;
            }

            foreach (var h in handles)
            {
                var id = ObjectId.Null;
                // A handle is kept only if it resolves in the active database and the object is
                // neither erased nor effectively erased; handles from another drawing fail
                // TryGetObjectId and are dropped.
                if (db.TryGetObjectId(h, out id) && !id.IsErased && !id.IsEffectivelyErased)
                {
                    result.Add(h);
                }
            }

            return result;
        }

        /// <summary>
        /// 获取表格样式列表
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static List<string> GetTableStyles(Database db)
        {
            var names = new List<string>();
            if (db == null)
            {
                return names;
            }

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                try
                {
                    // Collects the keys of the table style dictionary in the order the dictionary
                    // enumerates them.
                    DBDictionary sDico = tr.GetObject(db.TableStyleDictionaryId, OpenMode.ForRead) as DBDictionary;
                    if (sDico == null)
                    {
                        // Returning here leaves the using block without Commit, which is harmless
                        // because nothing was opened for write.
                        return names;
                    }

                    foreach (DBDictionaryEntry entry in sDico)
                    {
                        names.Add(entry.Key);
                    }
                    tr.Commit();
                    return names;
                }
                catch (System.Exception ex)
                {
                    // After any exception, a new empty list is returned, so names already added
                    // are discarded.
                    EvnoTec.ZaldeLix.Windows.Data.RibbonUpdataEngine.NetExceptionProcess(ex);
                    tr.Abort();
                    return new List<string>();
                }
            }
        }

        /// <summary>
        /// Returns the name of the database's current table style, or null when there is no active
        /// document; unlike its neighbours it has no catch, so any exception reaches the caller.
        /// </summary>
        public static string GetCTableStyle()
        {
            string ret = null;
            Database db = DbUtilities.CurDb();
            if (null == db)
            {
                return ret;
            }

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                TableStyle tableStyle = tr.GetObject(db.Tablestyle, OpenMode.ForRead) as TableStyle;
                ret = tableStyle.Name;
                tr.Commit();
            }
            return ret;
        }
        
        /// <summary>
        /// 获取表格样式拥有的单元格样式列表
        /// </summary>
        /// <param name="tableStyName">表格样式名称</param>
        /// <returns></returns>
        public static List<string> GetCellStylesOfTableStyle(Database db, string tableStyName)
        {
            var names = new List<string>();
            if (db == null)
            {
                return names;
            }
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                try
                {
                    DBDictionary sDico = tr.GetObject(db.TableStyleDictionaryId, OpenMode.ForRead) as DBDictionary;
                    if (sDico == null)
                    {
                        return names;
                    }

                    // The style is looked up by name, and any failure of that lookup goes to the
                    // catch below, which returns an empty list.
                    var id = sDico.GetAt(tableStyName);
                    var tableStyle = tr.GetObject(id, OpenMode.ForRead) as TableStyle;
                    if (tableStyle == null)
                    {
                        return names;
                    }

                    foreach (string cellStyle in tableStyle.CellStyles)
                    {
                        // Each cell style name is passed through TranslateReservedString; when
                        // that returns null or empty, the stored name is added as it is.
                        var tmp = EvnoTec.ZaldeLix.Runtime.Utilities.TranslateReservedString(cellStyle);
                        names.Add(string.IsNullOrEmpty(tmp) ? cellStyle : tmp);
                    }
                    tr.Commit();
                    return names;
                }
                catch (System.Exception ex)
                {
                    EvnoTec.ZaldeLix.Windows.Data.RibbonUpdataEngine.NetExceptionProcess(ex);
                    tr.Abort();
                    return new List<string>();
                }
            }
        }
    }
}

namespace EvnoTec.ZaldeLix.MidaVex.Utility
{
    /// <summary>
    /// 常规工具类
    /// </summary>
    public class CommonUtilities
    {
        /// <summary>
        /// 批量 导出数据时， 使用命令行选中的图纸信息
        /// </summary>
        private static ObjectId[] _cmdPickFirst;

        /// <summary>
        /// 保存当前图纸中已选择对象
        /// </summary>
        public static void SaveCurrentPickSet()
        {
            // Captures the selection at the moment of the call; later loads return this same array
            // until the next save replaces it.
            _cmdPickFirst = GetPickFirstSet();
        }

        /// <summary>
        /// 加载当前图纸中已选择对象
        /// </summary>
        public static ObjectId[] LoadPickFirstSet()
        {
            return _cmdPickFirst;
        }

        /// <summary>
        /// Return an ObjectId array representing the selection set. This
        /// function returns a zero -length array if there is no valid
        /// selection set currently defined.
        /// </summary>
        /// <returns></returns>
        public static ObjectId[] GetPickFirstSet()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
            {
                return new ObjectId[0];
            }

            // SelectImplied reads the pickfirst selection; any status other than OK, including an
            // empty selection, gives an empty array.
            var selResult = doc.Editor.SelectImplied();
            if (selResult.Status != PromptStatus.OK)
            {
                return new ObjectId[0];
            }

            return selResult.Value.GetObjectIds();
        }

        /// <summary>
        /// 获取文件类型
        /// </summary>
        /// <param name="fileName">文件名，需带扩展名</param>
        /// <returns></returns>
        public static FileType GetExternalFileExtType(string fileName)
        {
            // For null input GetExtension returns null, and ?. keeps ext null so the switch falls
            // to none; the case is lowered so ".XLSX" maps to xlsx.
            var ext = Path.GetExtension(fileName)?.ToLower();

            switch (ext)
            {
                case ".xlsx":
                    return FileType.xlsx;
                case ".csv":
                    return FileType.csv;
                case ".txt":
                    return FileType.txt;
                default:
                    return FileType.none;
            }
        }

        /// <summary>
        /// 根据条件，在指定文件夹下搜索目标DWG文件
        /// </summary>
        /// <param name="folderPath">要搜索的文件夹的路径</param>
        /// <param name="wildcardPattern">文件名通配符，支持*、?，若未输入文件扩展名或扩展名不是.dwg则自动补充.dwg，若为空则使用*.dwg</param>
        /// <param name="includeSubFolders">是否在子文件夹下搜索</param>
        /// <returns></returns>
        public static List<string> SearchTargetDrawingFiles(string folderPath, string wildcardPattern, bool includeSubFolders)
        {
            string ext = ".dwg";
            // With no user pattern, the search uses "*.dwg".
            string searchPattern = "*" + ext;

            if (!string.IsNullOrEmpty(wildcardPattern))
            {
                string userPattern = wildcardPattern.Trim();

                // 检查是否包含有效文件扩展名
                int lastDotIndex = userPattern.LastIndexOf('.');
                // For a pattern with no dot, ".dwg" is appended, so "plan*" becomes "plan*.dwg".
                if (lastDotIndex == -1)
                {
                    // 没有扩展名，直接添加 .dwg
                    userPattern += ext;
                }
                else
                {
                    // 已有扩展名，检查是否为 .dwg
                    string existingExt = userPattern.Substring(lastDotIndex);
                    // Everything after the last dot counts as the extension, so "site.v2" becomes
                    // "site.dwg" and "a.dxf" becomes "a.dwg"; "*.DWG" is kept as typed.
                    if (!existingExt.EndsWith(ext, StringComparison.OrdinalIgnoreCase))
                    {
                        // 扩展名不是dwg，移除原扩展名并添加dwg
                        userPattern = userPattern.Substring(0, lastDotIndex) + ext;
                    }
                }

                searchPattern = userPattern;
            }

            // 执行文件搜索
            var searchOption = includeSubFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            // EnumerateFiles throws for a null or missing folder, and nothing here catches that,
            // so the exception reaches the caller.
            var allFiles = Directory.EnumerateFiles(folderPath, searchPattern, searchOption);

            // 过滤DWG文件，排除DWT等其他图形文件
            var result = new List<string>();
            foreach (var file in allFiles)
            {
                // With a three-character extension pattern, the file system match can also return
                // names whose extension only starts with .dwg, so each name is checked again for
                // an exact ending.
                if (file.EndsWith(ext, StringComparison.OrdinalIgnoreCase))
                {
                    result.Add(file);
                }
            }

            return result;
        }

        /// <summary>
        /// Checks only the syntax of the path; it does not test whether the file exists or can be
        /// written.
        /// </summary>
        public static bool IsValidFilePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return false;

            try
            {
                // 检查无效字符
                if (path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                    return false;

                // 检查文件名是否合法（不含路径）
                string fileName = Path.GetFileName(Path.GetFullPath(path));
                // A path ending in a directory separator, such as "C:\temp\", has an empty file
                // name and is rejected.
                if (string.IsNullOrWhiteSpace(fileName))
                    return false;

                return true;
            }
            catch
            {
                // GetFullPath throws on malformed input such as an unsupported path format, and
                // such input is reported here as invalid.
                return false;
            }
        }
    }
}
