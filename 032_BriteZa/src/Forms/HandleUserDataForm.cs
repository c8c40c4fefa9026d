/*
 * Backs up, restores or cleans the saved settings for one product, year version and language. It
 * covers both the per-user and machine-wide application data folders and the matching registry
 * keys. On load it picks the UI text by exact match on the current UI culture and fills the
 * product and language lists. Each button validates both selections through paramsCheck, reads the
 * three values as strings and calls the static BackupAndRestoreUserData, where a result of 0 means
 * success. Clean runs a backup first when the checkbox is ticked, and cleans only if that backup
 * returned 0. The static method can also run without the form; quiet suppresses all of its
 * dialogs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using BriteZa.Bases;

namespace BriteZa.Forms
{
    /// <summary>
    /// 处理用户数据窗体
    /// </summary>
    public partial class HandleUserDataForm : Form
    {
        /// <summary>
        /// Dialog texts for this form. They are assigned only in HandleUserDataForm_Load and stay
        /// null until it runs, so the click handlers rely on Load having happened first.
        /// </summary>
        string NotBackupInfo { get; set; }
        string NotBackupTitle { get; set; }

        /// <summary>
        /// Shown by paramsCheck, one for each missing selection, under ParamsErrorTitle.
        /// </summary>
        string ParamProductErrorInfo { get; set; }
        string ParamLanguageErrorInfo { get; set; }

        string ParamsErrorTitle { get; set; }

        string OperateCompleteTitle { get; set; }

        /// <summary>
        /// The three completion texts are shown only when the matching operation finishes with
        /// result 0.
        /// </summary>
        string CleanCompleteInfo { get; set; }

        string BackupCompleteInfo { get; set; }

        string RestoreCompleteInfo { get; set; }

        public HandleUserDataForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Localizes every caption and message, then sets the default version and fills both
        /// selection lists.
        /// </summary>
        private void HandleUserDataForm_Load(object sender, EventArgs e)
        {
            string currentUICulture = System.Globalization.CultureInfo.CurrentUICulture.Name;
            // The match is on the exact culture name, so a culture such as de-AT or zh-HK matches
            // no case and falls to the English default. Every branch assigns the same full set of
            // texts, so no message property is left null after Load.
            switch (currentUICulture)
            {
                case "zh-CN":
                    this.Text = "处理用户数据";
                    rtbMsg.Text = "    此操作将会修改注册表及文件，影响用户保存在注册表和文件中的自定义配置，请谨慎操作！";
                    lbProduct.Text = "产品名称：";
                    lbMainVersion.Text = "年度版本：";
                    lbLanguage.Text = "语言类型：";
                    ckbBackup.Text = "清理前备份用户数据";
                    ckbCleanBackup.Text = "恢复后清理备份";
                    btnClean.Text = "清理";
                    btnBackup.Text = "备份";
                    btnRestore.Text = "恢复";
                    NotBackupInfo = "取消备份用户数据后，清理操作将不可恢复，是否继续？";
                    NotBackupTitle = "警告";
                    ParamProductErrorInfo = "请选择产品名称！";
                    ParamLanguageErrorInfo = "请选择语言类型！";
                    ParamsErrorTitle = "提示";
                    OperateCompleteTitle = "提示";
                    CleanCompleteInfo = "用户数据清理完成！";
                    BackupCompleteInfo = "用户数据备份完成！";
                    RestoreCompleteInfo = "用户数据恢复完成！";
                    break;
                case "zh-TW":
                    this.Text = "處理使用者資料";
                    rtbMsg.Text = "    此操作將修改登錄檔及檔案，可能影響儲存在登錄檔與檔案中的使用者自訂設定，請謹慎操作！";
                    lbProduct.Text = "產品名稱：";
                    lbMainVersion.Text = "年度版本：";
                    lbLanguage.Text = "語言類型：";
                    ckbBackup.Text = "清理前備份使用者資料";
                    ckbCleanBackup.Text = "復原後清理備份";
                    btnClean.Text = "清理";
                    btnBackup.Text = "備份";
                    btnRestore.Text = "復原";
                    NotBackupInfo = "取消備份使用者資料後，清理操作將無法復原，是否繼續？";
                    NotBackupTitle = "警告";
                    ParamProductErrorInfo = "請選擇產品名稱！";
                    ParamLanguageErrorInfo = "請選擇語言類型！";
                    ParamsErrorTitle = "提示";
                    OperateCompleteTitle = "提示";
                    CleanCompleteInfo = "使用者資料清理完成！";
                    BackupCompleteInfo = "使用者資料備份完成！";
                    RestoreCompleteInfo = "使用者資料復原完成！";
                    break;
                case "de-DE":
                    this.Text = "Benutzerdaten verarbeiten";
                    rtbMsg.Text = "    Dieser Vorgang ändert die Registrierung und Dateien und kann benutzerdefinierte Einstellungen beeinflussen, die in der Registrierung und in Dateien gespeichert sind. Bitte gehen Sie vorsichtig vor!";
                    lbProduct.Text = "Produktname:";
                    lbMainVersion.Text = "Jahresversion:";
                    lbLanguage.Text = "Sprache:";
                    ckbBackup.Text = "Benutzerdaten vor der Bereinigung sichern";
                    ckbCleanBackup.Text = "Sicherung nach der Wiederherstellung löschen";
                    btnClean.Text = "Bereinigen";
                    btnBackup.Text = "Sichern";
                    btnRestore.Text = "Wiederherstellen";
                    NotBackupInfo = "Wenn Sie die Sicherung der Benutzerdaten abbrechen, kann der Bereinigungsvorgang nicht rückgängig gemacht werden. Möchten Sie fortfahren?";
                    NotBackupTitle = "Warnung";
                    ParamProductErrorInfo = "Bitte wählen Sie einen Produktnamen aus!";
                    ParamLanguageErrorInfo = "Bitte wählen Sie eine Sprache aus!";
                    ParamsErrorTitle = "Hinweis";
                    OperateCompleteTitle = "Hinweis";
                    CleanCompleteInfo = "Die Bereinigung der Benutzerdaten wurde abgeschlossen!";
                    BackupCompleteInfo = "Die Sicherung der Benutzerdaten wurde abgeschlossen!";
                    RestoreCompleteInfo = "Die Wiederherstellung der Benutzerdaten wurde abgeschlossen!";
                    break;
                case "ja-JP":
                    this.Text = "ユーザーデータの処理";
                    rtbMsg.Text = "    この操作はレジストリおよびファイルを変更し、レジストリやファイルに保存されているユーザー定義の設定に影響を与える可能性があります。慎重に操作してください。";
                    lbProduct.Text = "製品名：";
                    lbMainVersion.Text = "年度バージョン：";
                    lbLanguage.Text = "言語：";
                    ckbBackup.Text = "クリーン前にユーザーデータをバックアップする";
                    ckbCleanBackup.Text = "復元後にバックアップを削除する";
                    btnClean.Text = "クリーン";
                    btnBackup.Text = "バックアップ";
                    btnRestore.Text = "復元";
                    NotBackupInfo = "ユーザーデータのバックアップを行わない場合、クリーン操作は元に戻せません。続行しますか？";
                    NotBackupTitle = "警告";
                    ParamProductErrorInfo = "製品名を選択してください。";
                    ParamLanguageErrorInfo = "言語を選択してください。";
                    ParamsErrorTitle = "通知";
                    OperateCompleteTitle = "通知";
                    CleanCompleteInfo = "ユーザーデータのクリーンが完了しました。";
                    BackupCompleteInfo = "ユーザーデータのバックアップが完了しました。";
                    RestoreCompleteInfo = "ユーザーデータの復元が完了しました。";
                    break;
                case "ko-KR":
                    this.Text = "사용자 데이터 처리";
                    rtbMsg.Text = "    이 작업은 레지스트리 및 파일을 수정하며, 레지스트리와 파일에 저장된 사용자 지정 설정에 영향을 줄 수 있습니다. 신중하게 진행하십시오!";
                    lbProduct.Text = "제품 이름:";
                    lbMainVersion.Text = "연간 버전:";
                    lbLanguage.Text = "언어:";
                    ckbBackup.Text = "정리 전에 사용자 데이터 백업";
                    ckbCleanBackup.Text = "복원 후 백업 삭제";
                    btnClean.Text = "정리";
                    btnBackup.Text = "백업";
                    btnRestore.Text = "복원";
                    NotBackupInfo = "사용자 데이터 백업을 취소하면 정리 작업을 되돌릴 수 없습니다. 계속하시겠습니까?";
                    NotBackupTitle = "경고";
                    ParamProductErrorInfo = "제품 이름을 선택하십시오!";
                    ParamLanguageErrorInfo = "언어를 선택하십시오!";
                    ParamsErrorTitle = "알림";
                    OperateCompleteTitle = "알림";
                    CleanCompleteInfo = "사용자 데이터 정리가 완료되었습니다!";
                    BackupCompleteInfo = "사용자 데이터 백업이 완료되었습니다!";
                    RestoreCompleteInfo = "사용자 데이터 복원이 완료되었습니다!";
                    break;
                // Any UI culture not listed above gets the English texts.
                default:
                    this.Text = "Process User Data";
                    rtbMsg.Text = "    This operation will modify the registry and files, which may affect user-defined configurations stored in the registry and files. Please proceed with caution!";
                    lbProduct.Text = "Product Name:";
                    lbMainVersion.Text = "Release Version:";
                    lbLanguage.Text = "Language:";
                    ckbBackup.Text = "Back up user data before cleaning";
                    ckbCleanBackup.Text = "Delete backup after restoration";
                    btnClean.Text = "Clean";
                    btnBackup.Text = "Back Up";
                    btnRestore.Text = "Restore";
                    NotBackupInfo = "If you cancel backing up user data, the cleaning operation will be irreversible. Do you want to continue?";
                    NotBackupTitle = "Warning";
                    ParamProductErrorInfo = "Please select a product name!";
                    ParamLanguageErrorInfo = "Please select a language!";
                    ParamsErrorTitle = "Notice";
                    OperateCompleteTitle = "Notice";
                    CleanCompleteInfo = "User data cleaning completed!";
                    BackupCompleteInfo = "User data backup completed!";
                    RestoreCompleteInfo = "User data restoration completed!";
                    break;
            }

            // Value is set before Minimum. The designer range is 2024 to 9999, so a current year
            // such as 2025 becomes the default. Setting Value outside the range would throw
            // ArgumentOutOfRangeException. Minimum is already 2024 from the designer, so the next
            // line leaves the range unchanged.
            this.nudMainVersion.Value = DateTime.Now.Year;
            this.nudMainVersion.Minimum = 2024;
            // Focus starts on the product list, the first field that paramsCheck validates.
            this.cmbProduct.Select();

            // Distinct drops repeated values, so each product name appears once. The selected
            // item's ToString later becomes a folder and registry path segment.
            this.cmbProduct.Items.AddRange(ProductBase.ProductCode.Values.Distinct().ToArray());
            // Only each language's Locale is listed. The chosen string, for example zh-CN, becomes
            // the last folder and key segment.
            this.cmbLanguage.Items.AddRange(LanguageBase.LanguageList.Select(lang => lang.Locale).ToArray());
        }

        /// <summary>
        /// 检查传入的参数
        /// </summary>
        /// <returns></returns>
        private bool paramsCheck()
        {
            // Product is checked before language, so when both are empty only the product message
            // appears. Select moves focus to the list that still needs a value. The version needs
            // no check because the NumericUpDown always holds a number within its range.
            if (this.cmbProduct.SelectedItem == null)
            {
                MessageBox.Show(ParamProductErrorInfo, ParamsErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.cmbProduct.Select();
                return false;
            }

            if (this.cmbLanguage.SelectedItem == null)
            {
                MessageBox.Show(ParamLanguageErrorInfo, ParamsErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.cmbLanguage.Select();
                return false;
            }

            return true;
        }

        /// <summary>
        /// 清理用户数据确认事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonClean_Click(object sender, EventArgs e)
        {
            if (paramsCheck())
            {
                // SelectedItem is non-null here because paramsCheck returned true. The decimal
                // version, for example 2025, turns into the string "2025" for paths and keys.
                string product = this.cmbProduct.SelectedItem.ToString();
                string language = this.cmbLanguage.SelectedItem.ToString();
                string mainVersion = this.nudMainVersion.Value.ToString();

                // Backup runs without quiet, so its own dialogs report any problem. A non-zero
                // result makes allok false and the clean is skipped. With ckbBackup cleared, allok
                // stays true and cleaning runs with no backup.
                bool allok = true;
                if(this.ckbBackup.Checked)
                {
                    allok = BackupAndRestoreUserData(product, language, mainVersion, operate: "backup") == 0 && allok;
                }
                
                if(allok)
                {
                    // Nothing from this call is checked. The completion message appears as soon as
                    // it returns without throwing.
                    KeepUserDataForm.CleanUserData(product, language, mainVersion, cleanAppData: true, quiet: true);
                    MessageBox.Show(CleanCompleteInfo, OperateCompleteTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// 备份用户数据按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnBackup_Click(object sender, EventArgs e)
        {
            if (paramsCheck())
            {
                string product = this.cmbProduct.SelectedItem.ToString();
                string language = this.cmbLanguage.SelectedItem.ToString();
                string mainVersion = this.nudMainVersion.Value.ToString();

                // A plain backup ignores ckbBackup. Only result 0 shows the completion message,
                // because the method has already shown its own dialog for most failures.
                int result = BackupAndRestoreUserData(product, language, mainVersion, operate: "backup");
                if (result == 0)
                {
                    MessageBox.Show(BackupCompleteInfo, OperateCompleteTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// 恢复用户数据按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRestore_Click(object sender, EventArgs e)
        {
            if (paramsCheck())
            {
                string product = this.cmbProduct.SelectedItem.ToString();
                string language = this.cmbLanguage.SelectedItem.ToString();
                string mainVersion = this.nudMainVersion.Value.ToString();

                // ckbCleanBackup is read only here. When it is ticked, the _Bak folders are
                // deleted once every folder copy and registry import has succeeded.
                int result = BackupAndRestoreUserData(product, language, mainVersion, operate: "restore", cleanBackupAfterRestore: ckbCleanBackup.Checked);
                if (result == 0)
                {
                    MessageBox.Show(RestoreCompleteInfo, OperateCompleteTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// 是否备份用户数据勾选状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ckbBackup_CheckedChanged(object sender, EventArgs e)
        {
            // Unticking asks for confirmation. Answering No sets Checked back to true, which
            // raises this handler again, but the prompt is skipped because the box is then
            // checked. Ticking never prompts. The designer sets Checked before it attaches this
            // handler, so start-up raises no prompt.
            if (!this.ckbBackup.Checked)
            {
                if (MessageBox.Show(NotBackupInfo, NotBackupTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                {
                    this.ckbBackup.Checked = true;
                }
            }

        }

        /// <summary>
        /// 执行用户数据备份
        /// </summary>
        /// <param name="product">产品名称</param>
        /// <param name="language">语言类型</param>
        /// <param name="mainVersion">软件版本</param>
        /// <param name="operate">操作类型：backup备份、restore恢复。缺省值为backup</param>
        /// <param name="cleanBackupAfterRestore">操作类型为restore恢复时是否清理备份</param>
        /// <param name="quiet">是否静默。缺省值为false</param>
        /// <returns>0 无异常，非0有异常</returns>
        public static int BackupAndRestoreUserData(string product, string language, string mainVersion, string operate = "backup", bool cleanBackupAfterRestore = false, bool quiet = false)
        {
            // Any operate value other than exactly "backup" takes the restore branches below, in
            // both the folder loop and the registry loop.
            LogBase.Log.Info($"Start {operate} user data, with product name {product}, language name {language}, and main version {mainVersion}.");

            // The per-user roaming folder and the machine-wide data folder are both handled, each
            // under the same fixed subfolder name.
            string appdataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string commonAppdataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            string cuAppDataFolder = Path.Combine(appdataFolder, "EVNOTEC");
            string lmAppDataFolder = Path.Combine(commonAppdataFolder, "EVNOTEC");

            try
            {
                // The folder is AppData\EVNOTEC\product\version\language. Example: X, 2025 and
                // zh-CN give ...\EVNOTEC\X\2025\zh-CN, and its backup folder is
                // ...\EVNOTEC\X\2025\zh-CN_Bak.
                string cuUserDataFolder = Path.Combine(Path.Combine(cuAppDataFolder, product), mainVersion, language);
                string lmUserDataFolder = Path.Combine(Path.Combine(lmAppDataFolder, product), mainVersion, language);
                // The per-user folder is handled before the machine one, and the method returns at
                // the first failure. For example, in a backup where the per-user folder exists but
                // the machine folder does not, the per-user _Bak copy is made and then the
                // source-missing code is returned.
                foreach (string sourceFolder in new string[] { cuUserDataFolder , lmUserDataFolder })
                {
                    // The backup sits beside its source, with _Bak appended to the last segment,
                    // so restore finds it by the same rule.
                    string backupFolder = sourceFolder + "_Bak";
                    if (operate == "backup")
                    {
                        // An existing backup halts the run. Quiet mode returns at once;
                        // interactive mode asks whether to delete it, and declining returns its
                        // own cancel code.
                        if (Directory.Exists(backupFolder))
                        {
                            if (quiet)
                            {
                                LogBase.Log.Error($"Backup directory already exists: {backupFolder}, deleting it first.");
                                return (int)ErrorCode.USERDATA_BACKUP_ALREADY_EXTIST;
                            }
                            else
                            {
                                // Choosing Yes removes the old backup recursively. On Windows the
                                // \\?\ prefix is added so that deeply nested paths inside it can
                                // also be deleted. The copy below then writes the fresh backup.
                                if (MessageBox.Show($"Backup directory already exists: {backupFolder}, do you want to delete it first? (Note: The user data operation will be terminated if you choose not to delete it.)", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                                {
                                    // 删除已有备份文件夹
                                    Directory.Delete(Path.DirectorySeparatorChar == '\\' ? @"\\?\" + backupFolder : backupFolder, recursive: true);
                                }
                                else
                                {
                                    LogBase.Log.Info($"User data operation cancelled by user due to existing backup directory: {backupFolder}.");
                                    return (int)ErrorCode.USERDATA_BACKUP_ALREADY_EXTIST_QUIT;
                                }
                            }
                        }

                        // A missing source is an error for backup because there is nothing to
                        // copy. The per-user _Bak folder filled here is also where the registry
                        // exports are written later.
                        if (Directory.Exists(sourceFolder))
                        {
                            FileBase.CopyDirectory(sourceFolder, backupFolder, overWrite: true);
                        }
                        else
                        {
                            LogBase.Log.Error($"Source directory does not exist: {sourceFolder}, cannot backup user data.");
                            if (!quiet)
                            {
                                MessageBox.Show($"Source directory does not exist: {sourceFolder}, cannot backup user data.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            return (int)ErrorCode.USERDATA_BACKUP_SOURCE_NOT_EXIST;
                        }
                    }
                    else // (operate == "restore")
                    {
                        // Restore copies the backup over the live folder with overwrite on. A
                        // missing backup for either folder returns an error before any registry
                        // import runs.
                        if (Directory.Exists(backupFolder))
                        {
                            FileBase.CopyDirectory(backupFolder, sourceFolder, overWrite: true);
                            // The registry exports are stored under the per-user backup in a
                            // BriteZaBackup subfolder, so the copy above also brings that
                            // subfolder into the live settings folder. It is removed here. Later
                            // imports still read the .reg files from the backup folder, not from
                            // this copy.
                            if (Directory.Exists(Path.Combine(sourceFolder, "BriteZaBackup")))
                            {
                                Directory.Delete(Path.Combine(sourceFolder, "BriteZaBackup"), recursive : true);
                            }
                        }
                        else
                        {
                            LogBase.Log.Error($"Backup directory does not exist: {backupFolder}, cannot restore user data.");

                            if (!quiet)
                            {
                                MessageBox.Show($"Backup directory does not exist: {backupFolder}, cannot restore user data.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            return (int)ErrorCode.USERDATA_RESTORE_BACKUP_NOT_EXIST;
                        }

                    }
                }

                //备份或恢复注册表内容
                string cuUserData = $@"Software\EVNOTEC\{product}\{mainVersion}\{language}";
                // Registry key names are case-insensitive, so "Software" and "SOFTWARE" reach the
                // same key. Example: product X, version 2025, language zh-CN gives
                // SOFTWARE\EVNOTEC\ZALDELIX\2025\zh-CN\Profiles\X2025 for the launch entry.
                string lmUserData = $@"SOFTWARE\EVNOTEC\{product}\{mainVersion}\{language}";
                string cuLaunchData = $@"SOFTWARE\EVNOTEC\ZALDELIX\{mainVersion}\{language}\Profiles\{product}{mainVersion}";

                // All .reg files, even those for the machine-wide key, are kept in one fixed
                // subfolder of the per-user backup. Restore reads them from the same place, so
                // this path has to match in both branches.
                string backupFolder_briteza = cuUserDataFolder + "_Bak";

                // Each entry holds a hive, a key path and a file name stem. For example, the first
                // entry exports to CU_User_Config_64.reg and CU_User_Config_32.reg.
                List<string[]> list = new List<string[]>();
                list.Add(new string[] { "HKCU", cuUserData, "CU_User_Config" });
                list.Add(new string[] { "HKLM", lmUserData, "LM_User_Config" });
                list.Add(new string[] { "HKCU", cuLaunchData, "CU_Launch_Config" });

                // For each entry the 64-bit and 32-bit registry views are handled separately,
                // 64-bit first.
                foreach (var entry in list)
                {
                    string hive = entry[0];
                    string regKey = entry[1];
                    string entryName = entry[2];

                    if (operate == "backup")
                    {
                        // A key is exported only from a view where it exists, so a view without
                        // the key leaves no file, and restore then skips it. A failed export
                        // returns at once and leaves the earlier exports and the copied folders in
                        // place.
                        string backFile64 = Path.Combine(backupFolder_briteza, "BriteZaBackup", entryName + "_64.reg");
                        string backFile32 = Path.Combine(backupFolder_briteza, "BriteZaBackup", entryName + "_32.reg");

                        // 64位注册表
                        if (RegistryBase.ExistRegKey(hive, regKey, is64Bit: true))
                        {
                            if (!RegistryBase.ExportRegKey(hive, regKey, backFile64, is64Bit: true))
                            {
                                LogBase.Log.Error($"Exporting registry key {hive + "\\" + regKey} (64-bit) to {backFile64} failed.");

                                if (!quiet)
                                {
                                    MessageBox.Show($"Exporting registry key {hive + "\\" + regKey} (64-bit) to {backFile64} failed.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                                return (int)ErrorCode.USERDATA_BACKUP_EXPORT_REG64_FAIL;
                            }
                        }

                        //32位注册表
                        if (RegistryBase.ExistRegKey(hive, regKey, is64Bit: false))
                        {
                            if (!RegistryBase.ExportRegKey(hive, regKey, backFile32, is64Bit: false))
                            {
                                LogBase.Log.Error($"Exporting registry key {hive + "\\" + regKey} (32-bit) to {backFile32} failed.");

                                if (!quiet)
                                {
                                    MessageBox.Show($"Exporting registry key {hive + "\\" + regKey} (32-bit) to {backFile32} failed.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                                return (int)ErrorCode.USERDATA_BACKUP_EXPORT_REG32_FAIL;
                            }
                        }
                    }
                    else // (operate == "restore")
                    {
                        // The file names are rebuilt by the same rule as in backup, so each export
                        // maps to exactly one import.
                        string backFile64 = Path.Combine(backupFolder_briteza, "BriteZaBackup", entryName + "_64.reg");
                        string backFile32 = Path.Combine(backupFolder_briteza, "BriteZaBackup", entryName + "_32.reg");

                        //运行64位注册表文件
                        if (File.Exists(backFile64))
                        {
                            if (!RegistryBase.ImportRegFile(backFile64, is64Bit: true))
                            {
                                LogBase.Log.Error($"Importing registry file {backFile64} (64-bit) failed.");

                                if (!quiet)
                                {
                                    MessageBox.Show($"Importing registry file {backFile64} (64-bit) failed.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                                return (int)ErrorCode.USERDATA_RESTORE_IMPORT_REG64_FAIL;
                            }
                        }

                        //运行32位注册表文件
                        if (File.Exists(backFile32))
                        {
                            if (!RegistryBase.ImportRegFile(backFile32, is64Bit: false))
                            {
                                LogBase.Log.Error($"Importing registry file {backFile32} (32-bit) failed.");

                                if (!quiet)
                                {
                                    MessageBox.Show($"Importing registry file {backFile32} (32-bit) failed.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                                return (int)ErrorCode.USERDATA_RESTORE_IMPORT_REG32_FAIL;
                            }
                        }

                    }

                }

                // 清理恢复后的备份
                if (operate == "restore" && cleanBackupAfterRestore)
                {
                    // This runs only after every folder copy and registry import has succeeded,
                    // since each failure returns earlier. Deleting the per-user _Bak also deletes
                    // the stored .reg files, so a later restore finds no backup and returns the
                    // backup-missing code.
                    foreach (string sourceFolder in new string[] { cuUserDataFolder, lmUserDataFolder })
                    {
                        string backupFolder = sourceFolder + "_Bak";
                        if (Directory.Exists(backupFolder))
                        {
                            Directory.Delete(Path.DirectorySeparatorChar == '\\' ? @"\\?\" + backupFolder : backupFolder, recursive: true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from copying, deleting or registry calls ends here with one
                // generic code. Steps that already finished are not undone.
                LogBase.Log.Error($"Handling user data for product {product} failed. Reason for failure:\n{ex.Message}");

                if (!quiet)
                {
                    MessageBox.Show($"Handling user data for product {product} failed. Reason for failure:\n{ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                return (int)ErrorCode.USERDATA_BACKUP_RESTORE_UNKNOW_EXCEPTION;

            }

            LogBase.Log.Info($"User data handling completed, with product name {product}, language name {language}, and main version {mainVersion}.");

            // 0 is returned only when every step has finished. Each failure path above returns its
            // own ErrorCode value instead.
            return 0;
        }

    }
}
