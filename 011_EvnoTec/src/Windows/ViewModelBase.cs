/*
 * Base for the settings view models: NotifyPropertyChanged raises the usual per-instance
 * PropertyChanged event and also a static event shared by all instances, which the settings view
 * model uses to detect edits.
 */
using System.ComponentModel;

namespace EvnoTec.Windows
{
    /// <summary>
    /// 基于MVVM模式的ViewModel基类，实现属性改变通知
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        #region 构造函数

        /// <summary>
        /// 初始化ViewModelBase类的新实例
        /// </summary>
        public ViewModelBase()
        {
        }

        #endregion 构造函数

        #region 事件

        /// <summary>
        /// 实现INotifyPropertyChanged接口
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///  ToolBox属性的事件处理
        /// </summary>
        public static event PropertyChangedEventHandler ToolBoxPropertyChanged;

        #endregion 事件

        /// <summary>
        /// 通知属性改变
        /// </summary>
        /// <param name="propName">属性名字</param>
        public void NotifyPropertyChanged(string propName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }

            // SelectedPanel is excluded, so choosing a panel in the list does not count as a
            // settings change; propName must not be null, because Equals is called on it.
            if (null != ToolBoxPropertyChanged && false == propName.Equals("SelectedPanel"))
            {
                ToolBoxPropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
    }
}
