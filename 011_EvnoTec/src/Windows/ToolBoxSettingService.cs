/*
 * Keeps one shared holder for the toolbar settings window, so view model commands can close it
 * without a direct reference. Init must receive the window before CloseWindow has anything to
 * close.
 */
using System;

namespace EvnoTec.Windows
{
    /// <summary>
    /// 管理工具栏设置窗口的服务类
    /// </summary>
    public class ToolBoxSettingService
    {
        private static Lazy<ToolBoxSettingService> _instance = new Lazy<ToolBoxSettingService>(() => { return new ToolBoxSettingService(); });

        private ToolBoxSettingWindow window;

        /// <summary>
        /// 单例属性
        /// </summary>
        public static ToolBoxSettingService Instance
        {
            get { return _instance.Value; }
        }

        /// <summary>
        /// 记录当前的设置窗口
        /// </summary>
        /// <param name="toolBoxSettingWindow">设置窗口</param>
        public void Init(ToolBoxSettingWindow toolBoxSettingWindow)
        {
            this.window = toolBoxSettingWindow;
        }

        /// <summary>
        /// 关闭设置窗口
        /// </summary>
        public void CloseWindow()
        {
            if (null != this.window)
            {
                // After closing, the data context and the reference are cleared, so a second call
                // does nothing until Init runs again.
                this.window.Close();
                this.window.DataContext = null;
                this.window = null;
            }
        }
    }
}
