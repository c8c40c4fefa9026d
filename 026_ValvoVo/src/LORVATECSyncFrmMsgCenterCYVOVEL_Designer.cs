using System.Windows.Forms;

namespace ValvoVo
{
    /// <summary>
    /// Describes the data section of LORVATECSyncFrmMsgCenterCYVOVEL
    /// </summary>
    public partial class LORVATECSyncFrmMsgCenterCYVOVEL : Form
    {
        /// <summary>
        /// 界面类需要引用 Commander， 该类型不含界面元素
        /// </summary>
        private LORVATECSyncCommander m_commander = null;

        /// <summary>
        /// 当前由此应用程序引起的导入导出是接受SendMessage还是由定时器触发
        /// </summary>
        System.Windows.Forms.Timer m_trigger = null;

        /// <summary>
        /// 以下的几个变量用于调试
        /// 只有 sMCDBGTriggerManually 消息可以调用 SwitchToManualMode 把 m_bIsInDebugMode 设置为 TRUE
        /// 在此之后，定时器事件被无效掉，只有消息能触发 Import， Export， Compare
        /// 完成后的反馈是写共享内存。
        /// 调试完成后调用 SwitchOffManualMode() 恢复定时器触发
        /// 这个过程中定时器必须是处于关闭状态，可以收来自发送端的消息 
        /// </summary>
        bool m_bIsInDebugMode = false;
        /// <summary>
        /// Both are null outside debug mode. The mutex guards the single feedback byte that the
        /// helper reads from the shared view.
        /// </summary>
        System.Threading.Mutex m_dbgMutex = null;
        System.IO.Stream m_dbgSharedMemStream = null;
    }
}
