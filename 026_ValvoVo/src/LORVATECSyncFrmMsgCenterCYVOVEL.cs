/*
 * Runs a hidden, disabled form as a message sink that drives the commander either from a
 * five-minute timer pulse or, in manual debug mode, from explicit window messages. One message
 * stops the timer and opens a named mutex and a named shared memory that another process has
 * created. While in that mode, each compare, export or import result is written as one byte at
 * offset 0 of that memory, guarded by the mutex. A request that arrives while the commander is
 * busy is reposted to this window after a 100 ms sleep, so it keeps retrying until the commander
 * is idle.
 */
using System;
using System.Windows.Forms;
using System.IO.MemoryMappedFiles;
using System.IO;
using System.Threading;


namespace ValvoVo
{
    /// <summary>
    /// 举例:当某个用户请求导出或导入总图和分图时,
    /// 此界面从PlugIn 的Msg发送过程中收到一个特定的msg,
    /// 然后交由Commander处理。
    /// </summary>
    public partial class LORVATECSyncFrmMsgCenterCYVOVEL : Form
    {
        #region constant
        /// <summary>
        /// Both names must match those the companion process uses to create the mutex and the
        /// shared memory.
        /// </summary>
        private static readonly string sDBGMutexName = "LORVATECSyncDebuggerSharedMemoryMutex";
        private static readonly string sDBGSharedMemoryName = "LORVATECSyncDebuggerSharedMemory";
        
        /// <summary>
        /// Custom message numbers handled in WndProc; any other message goes to base.WndProc.
        /// </summary>
        public const int sMCExitProcess = 0x1000;
        public const int sMCResultReceived = 0x1001;

        public const int sMCDBGTriggerManually = 0x1020;
        public const int sMCDBGTriggerByTimer = 0x1021;
        public const int sMCDBGTriggerCompare = 0x1025;
        public const int sMCDBGTriggerExport = 0x1026;
        public const int sMCDBGTriggerImport = 0x1027;

        /// <summary>
        /// 5 × 60 × 1000 = 300000 ms.
        /// </summary>
        public const int ciPulseInterval = 300000; // 5分钟
        #endregion

        #region construction
        /// <summary>
        /// Same string as the Text set in InitializeComponent.
        /// </summary>
        public static string WindowName { get { return "LORVATECSyncFrmMsgCenterCYVOVEL"; } }

        public LORVATECSyncFrmMsgCenterCYVOVEL()
        {
            InitializeComponent();

            // The window is never shown or usable; it exists only to receive messages.
            ControlBox = false;
            WindowState = FormWindowState.Minimized;
            Visible = false;
            ShowInTaskbar = false;
            ShowIcon = true;
            Enabled = false;

            // The timer starts here, so the first pulse comes one full interval after
            // construction.
            InitializeTimer();
        }

        private void FrmMesCenter_Load(object sender, EventArgs e)
        {
            Hide();
            // Mono's Windows Forms shows the window after Load has run: hide it once more then.
            BeginInvoke(new MethodInvoker(Hide));
        }
        #endregion


        #region message processing
        protected override void WndProc(ref Message msg)
        {
            switch (msg.Msg)
            {
                case sMCExitProcess:
                    try
                    {
                        ExitProcessByMsg();
                        // 1 tells a SendMessage caller that closing succeeded; 0 means Close or
                        // Exit threw.
                        msg.Result = (IntPtr)1;
                    }
                    catch (Exception)
                    {
                        msg.Result = (IntPtr)0;
                    }
                    break;

                case sMCResultReceived:
                    // In debug mode the result goes to the handler for the current
                    // Commander.State, which resets the state to Idle and writes feedback; the
                    // return skips Commander.OnResult.
                    if (m_bIsInDebugMode)
                    {
                        switch (Commander.State)
                        {
                            case ValvoVo.eState.Comparing:
                                OnCompareResult( msg.WParam.ToInt32(), msg.LParam.ToInt32());
                                break;
                            case ValvoVo.eState.Exporting:
                                OnExportResult(msg.WParam.ToInt32(), msg.LParam.ToInt32());
                                break;
                            case ValvoVo.eState.Importing:
                                OnImportResult(msg.WParam.ToInt32(), msg.LParam.ToInt32());
                                break;
                            default:
                                break;
                        }
                        return;
                    }

                    try
                    {
                        // LParam is passed as the first argument and WParam as the second.
                        Commander.OnResult(msg.LParam.ToInt32(), msg.WParam.ToInt32());
                    }
                    catch (Exception)
                    {
                        // Any failure resets the commander instead of leaving WndProc by an
                        // exception.
                        Commander.ResetOnException();
                    }
                    break;

                case sMCDBGTriggerManually:
                    SwitchToManualMode();
                    break;

                case sMCDBGTriggerByTimer:
                    SwitchOffManualMode();
                    break;

                case sMCDBGTriggerCompare:
                    ExcuteCompare();
                    break;

                case sMCDBGTriggerExport:
                    ExcuteSilentExport();
                    break;

                case sMCDBGTriggerImport:
                    ExcuteSilentImport();
                    break;

                default:
                    base.WndProc(ref msg);
                    break;
            }
        }

        protected void ExitProcessByMsg()
        {
            Close();
            // Close hides the form, and Application.Exit ends the message loop.
            Application.Exit();
        }
        #endregion

        #region commander
        internal LORVATECSyncCommander Commander
        {
            get
            {
                // Created lazily on first use, with this form passed in.
                if (null == m_commander)
                {
                    m_commander = new LORVATECSyncCommander(this);
                }
                return m_commander;
            }
        }
        #endregion

        #region timer 和 定时触发器
        protected void InitializeTimer()
        {
            // Disposing any previous timer keeps only one ticking.
            if (null != m_trigger)
            {
                m_trigger.Stop();
                m_trigger.Dispose();
            }
            m_trigger = new System.Windows.Forms.Timer();
            m_trigger.Interval = ciPulseInterval;
            m_trigger.Tick += OnTrigger;
            m_trigger.Start();
        }

        public void EnableTrigger()
        {
            // Stop followed by Start restarts the count, so the next tick comes a full interval
            // after this call.
            m_trigger.Stop();
            m_trigger.Start();
        }

        public void DisableTrigger()
        {
            m_trigger.Stop();
        }

        protected void OnTrigger(Object sender, EventArgs e)
        {
            // Marshals calls made from another thread onto the form's thread before Commander is
            // touched.
            if (this.InvokeRequired)
            {
                this.Invoke(new EventHandler(this.OnTrigger), new object[] { sender, e });
                return;
            }

            try
            {
                Commander.OnNewPulse();
            }
            catch (Exception)
            {
                Commander.ResetOnException();
            }
        }
        #endregion

        #region debug
        /// <summary>
        /// Returns true when the commander is idle. Otherwise it sleeps 100 ms on the UI thread and
        /// posts the same message and parameters back to this window, then returns false so the
        /// caller stops. For example, a compare request that arrives during an export repeats about
        /// every 100 ms until the export ends.
        /// </summary>
        protected bool WaitForIdle(int sMsgToPost, int wParam, int lParam)
        {
            if (false == Commander.IsOnIdle)
            {
                Thread.Sleep(100);
                LORVATECSyncFrmMsgCenterCYVOVEL.PostMessage((int)this.Handle, sMsgToPost, (IntPtr)wParam, (IntPtr)lParam);
                return false;
            }
            return true;
        }

        protected void WriteDebugFeedback(byte feedback)
        {
            // Does nothing unless both the mutex and the view were opened.
            if (null == m_dbgSharedMemStream || null == m_dbgMutex)
            {
                return;
            }

            // 写入到伴侣的共享内存
            m_dbgMutex.WaitOne();
            // Feedback always overwrites the single byte at offset 0.
            m_dbgSharedMemStream.Seek(0, SeekOrigin.Begin);
            m_dbgSharedMemStream.WriteByte(feedback);
            m_dbgMutex.ReleaseMutex();
        }

        protected void SwitchToManualMode()
        {
            // The timer is stopped before the idle check, so the reposted message just stops it
            // again.
            DisableTrigger();

            // 返回前必须完成所有的处理，不支持异步执行，因为伴侣等待信息从自已这里返回的
            if (false == WaitForIdle(sMCDBGTriggerManually, 0, 0))
            {
                return;
            }

            // Drops any mutex left from an earlier switch before it reopens the mutex.
            if (null != m_dbgMutex)
            {
                m_dbgMutex.Dispose();
                m_dbgMutex = null;
            }

            try
            {
                // 从伴侣那里创建的共享内存判断一下是否可以读写
                m_dbgMutex = Mutex.OpenExisting(sDBGMutexName);
            }
            catch (Exception)
            {
                // If the companion's mutex does not exist, debug mode is not entered and the timer
                // stays stopped.
                return;
            }

            if (null == m_dbgMutex)
            {
                return;
            }

            // The flag is set even when attaching fails; WriteDebugFeedback then returns early on
            // the null check.
            AttachGlobalMemory();
            m_bIsInDebugMode = true;
        }

        protected void SwitchOffManualMode()
        {
            // 返回前必须完成所有的处理，不支持异步执行，因为伴侣等待信息从自已这里返回的
            if (false == WaitForIdle(sMCDBGTriggerByTimer, 0, 0))
            {
                return;
            }

            // Detach first, because it still needs the mutex.
            DettachGlobalMemory();
            if (null != m_dbgMutex)
            {
                m_dbgMutex.Close();
                m_dbgMutex = null;
            }

            // Once the flag is cleared, results go back through Commander.OnResult.
            EnableTrigger();
            m_bIsInDebugMode = false;
        }

        protected void AttachGlobalMemory()
        {
            if (null == m_dbgMutex)
            {
                return;
            }

            if (null != m_dbgSharedMemStream)
            {
                m_dbgSharedMemStream.Close();
                m_dbgSharedMemStream = null;
            }

            try
            {
                // Opens a view over the mapping the companion created.
                m_dbgSharedMemStream = MemoryMappedFile.OpenExisting(sDBGSharedMemoryName).CreateViewStream();
            }
            catch (Exception)
            {
                return;
            }

            // Feedback needs a writable, seekable view. Otherwise the mutex is dropped as well, so
            // later feedback writes do nothing.
            if (null == m_dbgSharedMemStream || false == m_dbgSharedMemStream.CanWrite || false == m_dbgSharedMemStream.CanSeek)
            {
                m_dbgMutex.Dispose();
                m_dbgMutex = null;
                return;
            }

            // 从调试模式切换到手工模式
            WriteDebugFeedback(1);
        }

        protected void DettachGlobalMemory()
        {
            if (null != m_dbgSharedMemStream)
            {
                // The mutex is held while the final byte is written and the view is closed.
                m_dbgMutex.WaitOne();
                m_dbgSharedMemStream.WriteByte(1);
                m_dbgSharedMemStream.Close();
                m_dbgSharedMemStream = null;
                m_dbgMutex.ReleaseMutex();
            }
        }

        protected void ExcuteSilentExport()
        {
            // These triggers are ignored outside debug mode. The result comes back later as
            // sMCResultReceived.
            if (false == m_bIsInDebugMode)
            {
                return;
            }

            if (false == WaitForIdle(sMCDBGTriggerExport, 0, 0))
            {
                return;
            }
            Commander.DoCommand(eCommand.SilentExport);
        }

        protected void OnExportResult(int wResult, int lResult)
        {
            // Setting Idle lets WaitForIdle pass the next request. The cast keeps the low byte of
            // lParam, so 0x102 becomes 0x02.
            Commander.State = ValvoVo.eState.Idle; // 结束上一轮
            WriteDebugFeedback((byte)lResult);
        }

        protected void ExcuteSilentImport()
        {
            if (false == m_bIsInDebugMode)
            {
                return;
            }

            if (false == WaitForIdle(sMCDBGTriggerImport, 0, 0))
            {
                return;
            }
            Commander.DoCommand(eCommand.SilentImport);
        }

        protected void OnImportResult(int wResult, int lResult)
        {
            // Same as the export result: end the round, then report the low byte of lParam.
            Commander.State = ValvoVo.eState.Idle; // 结束上一轮
            WriteDebugFeedback((byte)lResult);
        }

        protected void ExcuteCompare()
        {
            if (false == m_bIsInDebugMode)
            {
                return;
            }

            if (false == WaitForIdle(sMCDBGTriggerCompare, 0, 0))
            {
                return;
            }
            Commander.DoCommand(eCommand.Compare);
        }

        protected void OnCompareResult(int wResult, int lResult)
        {
            // Same as the export result: end the round, then report the low byte of lParam.
            Commander.State = ValvoVo.eState.Idle; // 结束上一轮
            WriteDebugFeedback((byte)lResult);
        }
        #endregion
    }
}
