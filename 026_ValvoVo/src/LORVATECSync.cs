using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;
using System.IO;

namespace ValvoVo
{
    /// <summary>
    /// The names are sent to the migrator through cmd.ToString() as the /operation value, so
    /// renaming a member changes the command line.
    /// </summary>
    enum eCommand
    { SilentExport = 3, SilentImport = 4, Compare = 5, None = 6 };
    enum eState { Idle = 0, Comparing, Exporting, Importing };

    /// <summary>
    /// LORVATEC Sync App in one instance
    /// </summary>

    class LORVATECSyncApp
    {
        public static readonly string sMigratorName = @"WelroVex";
        public static readonly string sMigratorFileName = sMigratorName + @".exe";

        private string m_productName = @"ZALDELIX";
        private string m_yearVersion = string.Empty;

        private string m_migratorExePath;

        private static LORVATECSyncApp sInstance = null;

        private string m_languageDesc;
        private string m_syncLocalRoot;
        private string m_lorvatecFilePathOnCloud;

        // for SendMessage to call 
        public const int sMCExitProcess = 4096;
        /// <summary>
        /// The value is 4097. sMCExitProcess (4096) is sent to an earlier instance to ask it to
        /// exit.
        /// </summary>
        public const int sMCResultReceived = (sMCExitProcess + 1);

        [DllImport("User32.dll")]
        static extern IntPtr SendMessage(Int32 hWnd, Int32 msg, IntPtr wParam, IntPtr lParam);
        [DllImport("User32.dll")]
        static extern Int32 FindWindow(String lpClassName, String lpWindowName);

        protected LORVATECSyncApp()
        {
        }

        ///<summary>
        /// Get the only one instance of the sync application
        ///</summary>
        public static LORVATECSyncApp Instance
        {
            get
            {
                if (sInstance == null)
                    sInstance = new LORVATECSyncApp();
                return sInstance;
            }
        }

        public static string MyWindowName { get { return LORVATECSyncFrmMsgCenterCYVOVEL.WindowName; } }

        /*--------------------------------------------------------------------------------------*/
        /// <summary>
        /// 写自动运行
        /// </summary>
        protected void WriteAutoRun()
        {
            try
            {
                string strExeFile = System.Windows.Forms.Application.ExecutablePath;
                if (string.IsNullOrEmpty(strExeFile))
                    return;

                // The bare file name after the last separator becomes the Run value name, so each
                // executable name owns one entry.
                string strRunFile = strExeFile.Substring(strExeFile.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                if (string.IsNullOrEmpty(strRunFile))
                    return;

                // All options are wrapped in one pair of quotes so that Program reads them as
                // args[0]. A path containing spaces still fits, because Program splits on '/' and
                // not on spaces.
                strExeFile = strExeFile + " \"/language " + LanguageDesc + " /path " + SyncLocalRootPath + " /product " + ProductName + " /version " + YearVersion + "\"";

                Microsoft.Win32.RegistryKey reg = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                if (null == reg)
                {
                    reg = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run");
                    if (null == reg)
                        return;
                }

                // already written, nothing to do
                object objRet = reg.GetValue(strRunFile);
                // An entry is kept only when it matches the full command, ignoring case. A change
                // to any parameter rewrites it.
                if (null != objRet)
                {
                    string strRet = objRet as string;
                    if (string.IsNullOrEmpty(strRet) == false && strRet.Equals(strExeFile, StringComparison.CurrentCultureIgnoreCase))
                    {
                        reg.Close();
                        return;
                    }
                }

                reg.SetValue(strRunFile, strExeFile, Microsoft.Win32.RegistryValueKind.String);
                reg.Close();
            }
            catch (System.Exception)
            {
                ;
            }
        }

        protected bool StopRunningInstance()
        {
            // if there's an existing instance, ask it to exit
            int objPage = FindWindow(null, MyWindowName);
            // A zero reply from the window holding this title is taken as a refusal, and startup
            // stops.
            if (objPage != 0)
            {
                IntPtr hResult = SendMessage(objPage, sMCExitProcess, IntPtr.Zero, IntPtr.Zero);
                if ((int)hResult == 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 初始化Application
        /// </summary>
        /// <returns>true：成功</returns>
        public bool IntializeApp()
        {
            // These checks throw instead of returning false, and Main catches them.
            if (string.IsNullOrEmpty(LanguageDesc) ||
                string.IsNullOrEmpty(SyncLocalRootPath) ||
                string.IsNullOrEmpty(ProductName))
                throw new System.Exception("Wrong parameter - missing language, product name or sync local root path");

            if (string.IsNullOrEmpty(MigratorPath) ||
                false == File.Exists(MigratorPath))
                throw new System.Exception(string.Format("Cannot find {0}", sMigratorFileName));

            // This runs after the checks, so a badly configured launch never stops an instance
            // that is already running.
            if (!StopRunningInstance())
                return false;
            WriteAutoRun();
            return true;
        }

        public void Run()
        {
            Application.Run(new LORVATECSyncFrmMsgCenterCYVOVEL());
        }

        public void FinalizeApp()
        {
        }

        #region GetPath
        protected string GetLORVATECFileRefPath()
        {
            // For product ZALDELIX, an empty version and language en, the result is
            // \CustomSettings\ZALDELIX\\en\CSSyncPack.lorvatec.
            char sep = Path.DirectorySeparatorChar;
            return sep + "CustomSettings" + sep + ProductName + sep + YearVersion + sep + LanguageDesc + sep + "CSSyncPack.lorvatec";
        }
        #endregion

        #region properties
        public string LanguageDesc { get { return m_languageDesc; } set { m_languageDesc = value; } }
        public string SyncLocalRootPath { get { return m_syncLocalRoot; } set { m_syncLocalRoot = value; } }
        public string ProductName { get { return m_productName; } set { m_productName = value; } }
        public string YearVersion { get { return m_yearVersion; } set { m_yearVersion = value; } }

        public string MigratorPath
        {
            get
            {
                // Only a successful lookup is cached, so a failed lookup throws again on every
                // read.
                if (string.IsNullOrEmpty(m_migratorExePath))
                {
                    string zcSyncUIPath = Assembly.GetExecutingAssembly().Location;
                    if (string.IsNullOrEmpty(zcSyncUIPath))
                        throw new System.Exception(string.Format("Wrong parameter - missing {0} path", sMigratorFileName));

                    int pos = zcSyncUIPath.LastIndexOf(Path.DirectorySeparatorChar);
                    if (pos <= 1)
                        throw new System.InvalidOperationException(string.Format("Wrong parameter - missing {0} path", sMigratorFileName));

                    // The migrator is expected in the same folder as this assembly.
                    string migratorExePath = zcSyncUIPath.Substring(0, pos + 1);
                    migratorExePath += sMigratorFileName;
                    if (!File.Exists(migratorExePath))
                        throw new System.InvalidOperationException(string.Format("Wrong parameter - missing {0} path", sMigratorFileName));

                    m_migratorExePath = migratorExePath;
                }
                return m_migratorExePath;
            }
        }

        public string LORVATECFilePathOnCloud
        {
            get
            {
                // The path is cached on first read, so later changes to the root, product, version
                // or language are not picked up. TrimEnd avoids a doubled backslash before the
                // relative part.
                if (null == m_lorvatecFilePathOnCloud)
                    m_lorvatecFilePathOnCloud = SyncLocalRootPath.TrimEnd('\\') + GetLORVATECFileRefPath();
                return m_lorvatecFilePathOnCloud;
            }
        }

        public bool IsMigratorRunning
        {
            get
            {
                Process[] arrProcessList = Process.GetProcesses();
                if (null == arrProcessList)
                    return false;

                foreach (Process progItem in arrProcessList)
                {
                    try
                    {
                        if (null == progItem)
                            continue;
                        if (string.IsNullOrEmpty(progItem.ProcessName))
                            continue;
                        // A process counts only when both its name and its full path match, so a
                        // WelroVex from another folder is ignored.
                        if (progItem.ProcessName.Equals(sMigratorName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            ProcessModule mainModule = progItem.MainModule;
                            if (null == mainModule)
                                continue;
                            if (string.IsNullOrEmpty(mainModule.FileName))
                                continue;

                            if (mainModule.FileName.Equals(MigratorPath, StringComparison.CurrentCultureIgnoreCase))
                                return true;
                        }
                    }
                    catch (System.InvalidOperationException)
                    {
                        // the process ended during the scan (Mono reads its name only now)
                        continue;
                    }
                    catch (System.Exception)
                    {
                        // no access right
                        // may be system process, return true
                        return true;
                    }
                }
                return false;
            }
        }
        #endregion // properties
    }

    /// <summary>
    /// The order sets the values: sException 0 up to sSwitchIsOff 5, then sCloudFileBroken 6 up to
    /// sJobDone 11. CommonResultHandler treats every value up to sSwitchIsOff as a failure, so a
    /// new code inserted earlier shifts every later value.
    /// </summary>
    public static class SilentCallResult
    {
        /*
         * In parameters
         */
        public static readonly int sUnused = -111;

        /*
         * OutParameters, to indicate the outcome of this silent calling 
         */
        public static readonly int sException = 0;
        public static readonly int sProcessRunning = sException + 1;
        public static readonly int sParamError = sProcessRunning + 1;
        public static readonly int sResourceError = sParamError + 1;
        public static readonly int sInsufficientDiskSpace = sResourceError + 1;
        public static readonly int sSwitchIsOff = sInsufficientDiskSpace + 1;
        public static readonly int sCloudFileBroken = sSwitchIsOff + 1;

        public static readonly int sLocalIsNewer = sCloudFileBroken + 1;
        public static readonly int sCloudIsNewer = sLocalIsNewer + 1;
        public static readonly int sEqual = sCloudIsNewer + 1;
        public static readonly int sNotSure = sEqual + 1;

        public static readonly int sJobDone = sNotSure + 1;
    }

    /// <summary>
    /// The cycle runs Idle, then Comparing, then Exporting or Importing, then Idle again. Only one
    /// migrator job is outstanding at a time.
    /// </summary>
    class LORVATECSyncCommander
    {
        // state
        private eState m_state;

        // message center
        private LORVATECSyncFrmMsgCenterCYVOVEL m_msgCenter;

        // for delayed resume synchronization, currently unused
        private eCommand m_cachedCmd = eCommand.None;

        public LORVATECSyncCommander(LORVATECSyncFrmMsgCenterCYVOVEL msgCenter)
        {
            m_msgCenter = msgCenter;
        }

        public void OnNewPulse()
        {
            m_msgCenter.DisableTrigger(); // avoid further pulses util it's done with WelroVex
            // The trigger is disabled before the state check, so a throw here also leaves the
            // trigger off until ResetOnException.
            if (eState.Idle != m_state)
                throw new System.Exception("Wrong state");

            if (LORVATECSyncApp.Instance.IsMigratorRunning)
                return;

            DoCommand(eCommand.Compare);
        }

        public void OnResult(int lResult, int wResult)
        {
            switch (m_state)
            {
                case eState.Comparing:
                    OnCompareResult(lResult, wResult);
                    break;
                case eState.Exporting:
                    OnExportResult(lResult, wResult);
                    break;
                case eState.Importing:
                    OnImportResult(lResult, wResult);
                    break;
                // A result that arrives while idle belongs to no pending job and is dropped.
                case eState.Idle: // posted msg
                    return;
                default:
                    throw new System.Exception(string.Format("unrecognized state {0}", m_state.ToString()));
            }
        }

        protected void ThrowResetException()
        {
            throw new System.Exception("reset exception");
        }

        protected void CommonResultHandler(int lResult, int wResult)
        {
            // wResult is checked as well, so a busy migrator or a full disk also resets the cycle.
            if (lResult <= SilentCallResult.sSwitchIsOff ||
                wResult == SilentCallResult.sProcessRunning ||
                wResult == SilentCallResult.sInsufficientDiskSpace)
                ThrowResetException();
        }

        protected void OnCompareResult(int lResult, int wResult)
        {
            CommonResultHandler(lResult, wResult);

            if (SilentCallResult.sLocalIsNewer == lResult)
            {
                DoCommand(eCommand.SilentExport);
            }
            else if (SilentCallResult.sCloudIsNewer == lResult)
            {
                DoCommand(eCommand.SilentImport);
            }
            else if (SilentCallResult.sEqual == lResult)
            {
                m_state = eState.Idle;
                m_msgCenter.EnableTrigger();
            }
            else if (SilentCallResult.sNotSure == lResult)
            {
                // When the comparison is unsure, the local package is exported over the cloud
                // copy.
                DoCommand(eCommand.SilentExport);
            }
            else if (SilentCallResult.sCloudFileBroken == lResult)
            {
                // A broken cloud file is replaced by exporting the local package.
                DoCommand(eCommand.SilentExport);
            }
            else
            {
                ThrowResetException();
            }
        }

        protected void OnExportResult(int lResult, int wResult)
        {
            CommonResultHandler(lResult, wResult);
            if (SilentCallResult.sJobDone == lResult)
            {
                m_state = eState.Idle;
                m_msgCenter.EnableTrigger();
            }
            else
            {
                ThrowResetException();
            }
        }

        protected void OnImportResult(int lResult, int wResult)
        {
            CommonResultHandler(lResult, wResult);
            if (SilentCallResult.sJobDone == lResult)
            {
                m_state = eState.Idle;
                m_msgCenter.EnableTrigger();
            }
            else
            {
                ThrowResetException();
            }
        }

        public void ResetOnException()
        {
            m_state = eState.Idle;
            m_msgCenter.EnableTrigger();
        }

        #region delayed resume synchronization

        protected void CacheCommand(eCommand cmd, bool bForceCache)
        {
            if (bForceCache)
                m_cachedCmd = cmd;
            else
            {
                if (eCommand.None != m_cachedCmd)
                    m_cachedCmd = cmd;
            }
        }

        protected void ClearCacheCommand()
        {
            CacheCommand(eCommand.None, true);
        }
        #endregion

        #region do the command
        protected string GetCommandParamString(eCommand cmd)
        {
            string strLanguageDesc = LORVATECSyncApp.Instance.LanguageDesc;
            if (string.IsNullOrEmpty(strLanguageDesc))
                throw new System.Exception("missing language description");

            string strLorvatecFilePath = LORVATECSyncApp.Instance.LORVATECFilePathOnCloud;
            if (string.IsNullOrEmpty(strLorvatecFilePath))
                throw new System.Exception("missing lorvatec file path");

            string strProductName = LORVATECSyncApp.Instance.ProductName;
            if (string.IsNullOrEmpty(strProductName))
                throw new System.Exception("missing product name");

            // The window handle is passed as /feedback so the migrator can post its result back to
            // this window.
            string strThisWndHandle = m_msgCenter.Handle.ToString();
            if (string.IsNullOrEmpty(strThisWndHandle))
                throw new System.Exception("fail to get the id of message center");

            string strCommand = null;
            if (eCommand.Compare == cmd || eCommand.SilentExport == cmd || eCommand.SilentImport == cmd)
            {
                // For Compare this gives, for example, /product "ZALDELIX" /language "en" /operation
                // "Compare" /filepath "D:\Sync\CustomSettings\ZALDELIX\\en\CSSyncPack.lorvatec" /feedback
                // "1234".
                strCommand = @"/product """ + strProductName + @""" /language """ + strLanguageDesc + @""" /operation """ + cmd.ToString() + @""" /filepath """ + strLorvatecFilePath + @""" /feedback """ + strThisWndHandle + @"""";
            }
            else
            {
                throw new System.Exception(string.Format("unrecognized command {0}", cmd.ToString()));
            }

            return strCommand;
        }

        public void DoCommand(eCommand cmd)
        {
            /*
             * check WelroVex if in use, to set as (only?) the preliminary condition for start a new instance of migrator
             * - to make sure that we only have one instance of WelroVex
             */
            while (LORVATECSyncApp.Instance.IsMigratorRunning)
            {
                System.Threading.Thread.Sleep(1000);
            }

            if (!File.Exists(LORVATECSyncApp.Instance.MigratorPath))
                throw new System.Exception(string.Format("missing file {0}", LORVATECSyncApp.sMigratorFileName));

            Process objPr = new Process();

            string strCommand = GetCommandParamString(cmd);
            System.Diagnostics.ProcessStartInfo objInfo = new ProcessStartInfo(LORVATECSyncApp.Instance.MigratorPath, strCommand);
            objPr.StartInfo = objInfo;
            bool b = objPr.Start();
            if (!b)
                throw new System.Exception(string.Format("unable to start process {0}", LORVATECSyncApp.sMigratorFileName));

            // The state changes only after a successful start. If building the command or starting
            // the process throws, the earlier state remains.
            switch (cmd)
            {
                case eCommand.Compare:
                    m_state = eState.Comparing;
                    break;
                case eCommand.SilentExport:
                    m_state = eState.Exporting;
                    break;
                case eCommand.SilentImport:
                    m_state = eState.Importing;
                    break;
                default:
                    throw new System.Exception(string.Format("unrecognized command {0}", cmd.ToString()));
            }
        }
        #endregion

        /*
         * Property
         */
        public bool IsOnIdle
        {
            get
            {
                return eState.Idle == m_state;
            }
        }

        public eState State
        {
            get
            {
                return m_state;
            }

            internal set
            {
                m_state = value;
            }
        }

        protected void SafeSleep(int ms)
        {
            Thread.Sleep(ms);
        }
    }
}
