/*
 * Builds the quick access toolbar redo button: it hands the standard redo command id to the
 * history button base and sets the singular and plural stack messages from localized ribbon text.
 */
namespace EvnoTec.Windows.ToolBars
{
    /// <summary>
    /// 工具条上的重做按钮
    /// </summary>
    public class QuickAccessRedoButton : ToolBarHistoryButton
    {
        #region Constructor
        /// <summary>
        /// 构造函数
        /// </summary>
        public QuickAccessRedoButton()
            : base(QuickAccessToolBarSource.StandardCommandId(QuickAccessStandardCommands.Redo))
        {
            SingularStackMessage = Common.LocalizeRibbonText.Instance["ID_RB4992"];
            PluralStackMessage = Common.LocalizeRibbonText.Instance["ID_RB4993"];
        }
        #endregion
    }
}
