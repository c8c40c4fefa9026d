/*
 * Shows a fixed, topmost dialog that asks whether to keep user data, then removes per-product
 * settings through CleanUserData. The constructor stores the product list, language and version,
 * and Load swaps in localized texts. Either button calls CleanUserData before closing: "No"
 * deletes the directories and registry keys, while "Yes" skips that pass, and both run the forced
 * pass. CleanUserData is static and can also be called without the form, with quiet suppressing
 * message boxes. It validates its input, makes up to four attempts per product and returns 0 or
 * the first error code it hits.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BriteZa.Bases;

namespace BriteZa.Forms
{
    /// <summary>
    /// The dialog owns no data of its own. Its result only reports which button ran, and the
    /// deletion work happens inside the click handlers before Close.
    /// </summary>
    public class KeepUserDataForm : Form
    {
        /// <summary>
        /// InitializeComponent never assigns this container, so it stays null, and the null check
        /// in Dispose is what lets disposal proceed.
        /// </summary>
        private IContainer components;
        private Button btnYes;
        private Button btnNo;
        private Label lbMsg;
        private Label lbDescription;
        private Panel panel3;
        private Panel panel1;
        private Panel panel2;

        /// <summary>
        /// These three values are captured once in the constructor and passed unchanged to
        /// CleanUserData by both buttons.
        /// </summary>
        private string Products { get; set; }
        private string Language { get; set; }
        private string MainVersion { get; set; }

        /// <summary>
        /// The products string is uppercased here, and CleanUserData uppercases and splits it
        /// again, so a comma-separated list such as "zwarch" reaches validation as "ZWARCH".
        /// </summary>
        public KeepUserDataForm(string products, string language, string mainVersion)
        {
            Products = products.ToUpper();
            Language = language;
            MainVersion = mainVersion;
            // InitializeComponent runs after the properties are set, but the localized texts are
            // applied only later, when Load fires.
            InitializeComponent();
        }

        private void KeepUserDataForm_Load(object sender, EventArgs e)
        {
            var currentUICulture = CultureInfo.CurrentUICulture;
            // An empty Language falls back to the current UI culture for display only.
            // CleanUserData still receives the empty string and rejects it with 1731.
            string text = (Language == "") ? currentUICulture.Name : Language;
            // Any culture not listed below, for example "fr-FR", leaves the English texts that
            // InitializeComponent set.
            switch (text)
            {
                case "zh-CN":
                    Text = "提示";
                    lbMsg.Text = "是否保留用户数据？";
                    lbDescription.Text = "如果不保留用户数据，用户个人配置等数据均被删除。";
                    btnYes.Text = "是";
                    btnNo.Text = "否";
                    break;
                case "zh-TW":
                    Text = "提示";
                    lbMsg.Text = "是否保留用戶資料？";
                    lbDescription.Text = "若不保留用戶資料，用戶個人配置等資料均被刪除。";
                    btnYes.Text = "是";
                    btnNo.Text = "否";
                    break;
                case "ja-JP":
                    Text = "ヒント";
                    lbMsg.Text = "ユーザーデータを保持しますか？";
                    lbDescription.Text = "保持しない場合、ユーザーの個人設定やその他のデータは削除されます。";
                    btnYes.Text = "はい";
                    btnNo.Text = "いいえ";
                    break;
                case "ko-KR":
                    Text = "팁";
                    lbMsg.Text = "사용자 데이터를 보관하시겠습니까?";
                    lbDescription.Text = "보관하지 않으시면 사용자의 개인 설정 및 기타 데이터가 삭제됩니다.";
                    btnYes.Text = "예";
                    btnNo.Text = "아니요";
                    break;
                case "de-DE":
                    Text = "Tipps";
                    lbMsg.Text = "Möchten Sie die Benutzerdaten behalten?";
                    lbDescription.Text = "Andernfalls werden die persönlichen Konfigurationseinstellungen und weitere Daten des Benutzers gelöscht.";
                    btnYes.Text = "Ja";
                    btnNo.Text = "Nein";
                    break;
                case "pl-PL":
                    Text = "Wskazówki";
                    lbMsg.Text = "Czy chcesz zachować dane użytkownika?";
                    lbDescription.Text = "Jeśli nie, osobista konfiguracja użytkownika i inne dane zostaną usunięte.";
                    btnYes.Text = "Tak";
                    btnNo.Text = "Nie";
                    break;
                case "tr-TR":
                    Text = "İpuçları";
                    lbMsg.Text = "Kullanıcı verilerini saklamak istiyor musunuz?";
                    lbDescription.Text = "İstemiyorsanız, kullanıcının kişisel yapılandırması ve diğer veriler silinecektir.";
                    btnYes.Text = "Evet";
                    btnNo.Text = "Hayır";
                    break;
                case "cs-CZ":
                    Text = "Tipy";
                    lbMsg.Text = "Chcete si ponechat uživatelská data?";
                    lbDescription.Text = "Pokud ne, osobní konfigurace uživatele a další údaje budou vymazány.";
                    btnYes.Text = "Ano";
                    btnNo.Text = "Žádný";
                    break;
                case "es-ES":
                    Text = "Consejos";
                    lbMsg.Text = "¿Desea conservar los datos del usuario?";
                    lbDescription.Text = "De lo contrario, se eliminarán la configuración personal del usuario y otros datos.";
                    btnYes.Text = "Sí";
                    btnNo.Text = "No";
                    break;
                case "hu-HU":
                    Text = "Tippek";
                    lbMsg.Text = "Meg akarja őrizni a felhasználói adatokat?";
                    lbDescription.Text = "Ha nem, a felhasználó személyes konfigurációja és egyéb adatai törlődnek.";
                    btnYes.Text = "Igen";
                    btnNo.Text = "Nem";
                    break;
                case "en-US":
                    Text = "Information";
                    lbMsg.Text = "Is user data retained?";
                    lbDescription.Text = "If user data is not retained, user personal configuration and other data will be deleted.";
                    btnYes.Text = "Yes";
                    btnNo.Text = "No";
                    break;
            }
            
        }

        /// <summary>
        /// Choosing not to keep data passes cleanAppData true, so directories and registry keys are
        /// deleted. The form then reports DialogResult.Yes, and the return code of CleanUserData is
        /// not used here.
        /// </summary>
        private void btnNo_Click(object sender, EventArgs e)
        {
            KeepUserDataForm.CleanUserData(Products, Language, MainVersion, true, false);
            DialogResult = DialogResult.Yes;
            Close();
        }

        /// <summary>
        /// Keeping data passes cleanAppData false, so only the forced pass runs, and the form
        /// reports DialogResult.No.
        /// </summary>
        private void btnYes_Click(object sender, EventArgs e)
        {
            KeepUserDataForm.CleanUserData(Products, Language, MainVersion, false, false);
            DialogResult = DialogResult.No;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The form docks its three panels as follows: panel3 takes the bottom 28 pixels for the
        /// buttons, panel1 takes the top 39 for the question, and panel2 fills the rest. Panel2 is
        /// added first, so it is docked last and gets only the space the other two leave.
        /// ControlBox is false, which removes the close box, so the dialog closes only through a
        /// button.
        /// </summary>
        private void InitializeComponent()
        {
            btnYes = new Button();
            btnNo = new Button();
            lbMsg = new Label();
            lbDescription = new Label();
            panel3 = new Panel();
            panel1 = new Panel();
            panel2 = new Panel();
            panel3.SuspendLayout();
            panel1.SuspendLayout();
            panel2.SuspendLayout();
            SuspendLayout();

            btnYes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
            btnYes.Location = new Point(155, 2);
            btnYes.Name = "btnYes";
            btnYes.RightToLeft = RightToLeft.No;
            btnYes.Size = new Size(75, 23);
            btnYes.TabIndex = 0;
            btnYes.Text = "Yes";
            btnYes.UseVisualStyleBackColor = true;
            btnYes.Click += new EventHandler(btnYes_Click);
            btnNo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
            btnNo.Location = new Point(244, 2);
            btnNo.Name = "btnNo";
            btnNo.Size = new Size(75, 23);
            btnNo.TabIndex = 1;
            btnNo.Text = "No";
            btnNo.UseVisualStyleBackColor = true;
            btnNo.Click += new EventHandler(btnNo_Click);
            lbMsg.AutoEllipsis = true;
            lbMsg.Dock = DockStyle.Fill;
            lbMsg.Font = new Font("宋体", 10.5f, FontStyle.Regular, GraphicsUnit.Point, 134);
            lbMsg.Location = new Point(0, 0);
            lbMsg.Name = "lbMsg";
            lbMsg.Padding = new Padding(4, 0, 4, 0);
            lbMsg.Size = new Size(474, 39);
            lbMsg.TabIndex = 2;
            lbMsg.Text = "Is user data retained? ";
            lbMsg.TextAlign = ContentAlignment.MiddleLeft;
            lbDescription.AutoEllipsis = true;
            lbDescription.Dock = DockStyle.Fill;
            lbDescription.Location = new Point(0, 0);
            lbDescription.Name = "lbDescription";
            lbDescription.Padding = new Padding(12, 4, 12, 4);
            lbDescription.Size = new Size(474, 94);
            lbDescription.TabIndex = 3;
            lbDescription.Text = "If user data is not retained, user personal configuration and other data will be deleted.";
            panel3.Controls.Add(btnYes);
            panel3.Controls.Add(btnNo);
            panel3.Dock = DockStyle.Bottom;
            panel3.Location = new Point(0, 133);
            panel3.Name = "panel3";
            panel3.Size = new Size(474, 28);
            panel3.TabIndex = 4;
            panel1.Controls.Add(lbMsg);
            panel1.Dock = DockStyle.Top;
            panel1.Location = new Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new Size(474, 39);
            panel1.TabIndex = 5;
            panel2.Controls.Add(lbDescription);
            panel2.Dock = DockStyle.Fill;
            panel2.Location = new Point(0, 39);
            panel2.Name = "panel2";
            panel2.Size = new Size(474, 94);
            panel2.TabIndex = 6;
            AutoScaleDimensions = new SizeF(6f, 12f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(474, 161);
            ControlBox = false;
            Controls.Add(panel2);
            Controls.Add(panel1);
            Controls.Add(panel3);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "KeepUserDataForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Information";
            TopMost = true;
            Load += new EventHandler(KeepUserDataForm_Load);
            panel3.ResumeLayout(false);
            panel1.ResumeLayout(false);
            panel2.ResumeLayout(false);
            ResumeLayout(false);
        }


        /// <summary>
        /// The method returns 1730 for a bad product list and 1731 for a bad language, both before
        /// anything is deleted. Otherwise it keeps 0, or the first of 1732 and 1733 that is set.
        /// For example, if cleaning fails for one product and the forced pass fails later, the
        /// result stays 1732.
        /// </summary>
        public static int CleanUserData(string products, string language, string mainVersion, bool cleanAppData, bool quiet)
        {
            LogBase.Log.Info("Start cleaning user data, with product name " + products + ", language name " + language + ", and main version " + mainVersion + ".");
            int returnCode = 0;
            List<string> languageList = (from lang in LanguageBase.LanguageList select lang.Locale).ToList<string>();
            // The list is split on commas with empty entries dropped, so ",zwarch,," becomes one
            // item. An input made only of commas gives an empty list and fails the check below.
            List<string> checkedProductList = products.ToUpper().Split(new char[]
            {
                ','
            }, StringSplitOptions.RemoveEmptyEntries).ToList<string>();
            // Distinct is applied because ProductCode may map several keys to the same product
            // value, and the supported list printed in the error message should not repeat
            // entries.
            List<string> supportedProductList = ProductBase.ProductCode.Values.Distinct<string>().ToList<string>();
            if (checkedProductList.Count == 0 || !checkedProductList.All((string item) => supportedProductList.Contains(item)))
            {
                string message = "Products " + products + " is wrong, currently supported products: " + string.Join(",", supportedProductList);
                LogBase.Log.Error(message);
                if (!quiet)
                {
                    MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                return 1730;
            }
            // Both null and empty count as invalid here, unlike the form's Load, which shows the
            // UI culture for an empty value.
            bool invalidLanguage = string.IsNullOrEmpty(language) || !languageList.Contains(language);
            if (invalidLanguage)
            {
                string message = "Language type " + language + " is wrong, currently supported languages: " + string.Join(",", languageList);
                LogBase.Log.Error(message);
                if (!quiet)
                {
                    MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                return 1731;
            }
            string appdataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // The local application data folder is used here, despite the variable name. The
            // roaming folder above and this one are both searched under the same fixed subfolder.
            string programdataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string appdataDir = Path.Combine(appdataFolder, "EVNOTEC");
            string programdataDir = Path.Combine(programdataFolder, "EVNOTEC");
            if (cleanAppData)
            {
                LogBase.Log.Info("Start deleting user data.");
                foreach (string product in checkedProductList)
                {
                    // The list is created once per product and shared by all four attempts. The
                    // Contains checks keep a failure message that repeats from being added twice.
                    List<string> errorList = new List<string>();
                    // i runs from 0 to 3, which gives four attempts with a 500 ms pause after each
                    // failed one except the last.
                    for (int i = 0; i <= 3; i++)
                    {
                        try
                        {
                            string dirpath = Path.Combine(Path.Combine(appdataDir, product), mainVersion, language);
                            bool appdataDirExists = Directory.Exists(dirpath);
                            if (appdataDirExists)
                            {
                                try
                                {
                                    // On Windows, the "\\?\" prefix marks the path as
                                    // extended-length, so Directory.Delete can handle paths longer
                                    // than the classic limit. The error message shows the prefixed
                                    // path.
                                    dirpath = Path.DirectorySeparatorChar == '\\' ? "\\\\?\\" + dirpath : dirpath;
                                    Directory.Delete(dirpath, true);
                                }
                                catch (Exception ex)
                                {
                                    string errorItem = "Unable to delete directory: " + dirpath + ", " + ex.Message;
                                    if (!errorList.Contains(errorItem))
                                    {
                                        errorList.Add(errorItem);
                                    }
                                }
                            }
                            dirpath = Path.Combine(Path.Combine(programdataDir, product), mainVersion, language);
                            bool programdataDirExists = Directory.Exists(dirpath);
                            if (programdataDirExists)
                            {
                                try
                                {
                                    dirpath = Path.DirectorySeparatorChar == '\\' ? "\\\\?\\" + dirpath : dirpath;
                                    Directory.Delete(dirpath, true);
                                }
                                catch (Exception ex2)
                                {
                                    string errorItem = "Unable to delete directory: " + dirpath + ", " + ex2.Message;
                                    if (!errorList.Contains(errorItem))
                                    {
                                        errorList.Add(errorItem);
                                    }
                                }
                            }
                            // The registry deletions come after both directory attempts in every
                            // pass. Any exception that escapes RegistryBase falls into the same
                            // retry catch as the collected directory errors.
                            string regpath = "Software\\EVNOTEC\\" + product + "\\" + mainVersion + "\\" + language;
                            RegistryBase.DeleteRegByPath("HKCU", regpath, null);
                            string hklmRegpath = "SOFTWARE\\EVNOTEC\\" + product + "\\" + mainVersion + "\\" + language;
                            RegistryBase.DeleteRegByPath("HKLM", hklmRegpath, null);
                            // This profile key sits under a fixed product key and ends in the
                            // product name joined directly with the version, for example product
                            // "X" and version "2024" giving "...\\Profiles\\X2024".
                            string profilesRegpath = "SOFTWARE\\EVNOTEC\\ZALDELIX\\" + mainVersion + "\\" + language + "\\Profiles\\" + product + mainVersion;
                            RegistryBase.DeleteRegByPath("HKCU", profilesRegpath, null);
                            bool noErrors = errorList.Count == 0;
                            if (noErrors)
                            {
                                break;
                            }
                            // Throwing turns the collected directory errors into one exception, so
                            // the catch below handles them and any registry failure through the
                            // same retry path.
                            throw new Exception(string.Join("\n", errorList));
                        }
                        catch (Exception ex3)
                        {
                            bool lastAttempt = i == 3;
                            if (lastAttempt)
                            {
                                LogBase.Log.Error("Deleting user data for product " + product + " failed. Reason for failure:\n" + ex3.Message);
                                if (!quiet)
                                {
                                    MessageBox.Show("Deleting user data for product " + product + " failed. Reason for failure:\n" + ex3.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }
                                // The check keeps an earlier nonzero code, so a second failing
                                // product does not overwrite it.
                                returnCode = ((returnCode > 0) ? returnCode : 1732);
                            }
                            else
                            {
                                // The count printed is i + 1 over 3 retries, so the messages read
                                // 1/3 to 3/3 before the fourth and last attempt.
                                LogBase.Log.Info(string.Format("Deleting user data for product {0} failed, starting to retry...({1}/3)", product, i + 1));
                                Thread.Sleep(500);
                            }
                        }
                    }
                }
                LogBase.Log.Info("User data deletion complete.");
            }
            // This pass runs whether or not cleanAppData is set. For any product other than the
            // one named below, the error list stays empty and the first attempt breaks at once.
            LogBase.Log.Info("Start forcibly deleting user data.");
            foreach (string product2 in checkedProductList)
            {
                List<string> errorList2 = new List<string>();
                for (int j = 0; j <= 3; j++)
                {
                    try
                    {
                        // The ZWARCH reset fix: only these files of its profile are removed.
                        if (product2 == "ZWARCH")
                        {
                            // Only the roaming-folder copy is touched, and no extended-length
                            // prefix is added here, unlike the deletions above.
                            string localePath = Path.Combine(Path.Combine(appdataDir, product2), mainVersion, language);
                            List<string> deleteItemPaths = new List<string>
                            {
                                Path.Combine(localePath, "libcrypto-1_1-x64.dll"),
                                Path.Combine(localePath, "libssl-1_1-x64.dll"),
                                Path.Combine(localePath, "Support", "ZWARCHMenu.mnc"),
                                Path.Combine(localePath, "Support", "ZWARCHMenu.mnu"),
                                Path.Combine(localePath, "Support", "ZwAtkw.idx"),
                                Path.Combine(localePath, "Support", "ZALDELIX.CUIX"),
                                Path.Combine(localePath, "Support", "ZWARCH.cuix"),
                                Path.Combine(localePath, "Support", "ZWARCHToolbar.cuix"),
                                Path.Combine(localePath, "Support", "ZWARCHEarly.cuix"),
                                Path.Combine(localePath, "Database")
                            };
                            foreach (string deleteItemPath in deleteItemPaths)
                            {
                                try
                                {
                                    // A path that is neither a file nor a directory is silently
                                    // skipped. That is how the "Database" entry is handled when it
                                    // is absent, and it is removed recursively when it exists as a
                                    // directory.
                                    if (File.Exists(deleteItemPath))
                                    {
                                        File.Delete(deleteItemPath);
                                    }
                                    else if (Directory.Exists(deleteItemPath))
                                    {
                                        Directory.Delete(deleteItemPath, true);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    string message = "Unable to delete file: " + deleteItemPath + ", Reason for failure: " + ex.Message;
                                    if (!errorList2.Contains(message))
                                    {
                                        errorList2.Add(message);
                                    }
                                }
                            }
                        }
                        // Reaching this check with an empty list means every listed item is gone
                        // or was never present, so no retry is needed.
                        bool noForcedErrors = errorList2.Count == 0;
                        if (noForcedErrors)
                        {
                            break;
                        }
                        throw new Exception(string.Join("\n", errorList2));
                    }
                    catch (Exception ex4)
                    {
                        bool lastForcedAttempt = j == 3;
                        if (lastForcedAttempt)
                        {
                            LogBase.Log.Error("Forced deletion of user data for product " + product2 + " failed. Reason for failure:\n" + ex4.Message);
                            if (!quiet)
                            {
                                MessageBox.Show("Forced deletion of user data for product " + product2 + " failed. Reason for failure:\n" + ex4.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            // 1733 is set only when no earlier error code exists, so a failure
                            // from the first pass takes precedence.
                            returnCode = ((returnCode > 0) ? returnCode : 1733);
                        }
                        else
                        {
                            // Unlike the first pass, a retry here writes no info log, only the 500
                            // ms pause.
                            Thread.Sleep(500);
                        }
                    }
                }
            }
            LogBase.Log.Info("Forced deletion of user data completed.");
            LogBase.Log.Info("User data cleaning completed, with product name " + products + ", language name " + language + ", and main version " + mainVersion + ".");
            // Failed products have already been logged and, unless quiet is set, shown in a
            // message box. Callers get only this single code.
            return returnCode;
        }
    }
}
