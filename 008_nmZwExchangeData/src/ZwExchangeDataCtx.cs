namespace nmZwExchangeData
{
    /// <summary>
    /// zwcad界面交互数据上下文
    /// </summary>
    public class ZwExchangeDataCtx
    {
        /// <summary>
        /// 上下文类型
        /// </summary>
        public enum eCtxType
        {
            /// <summary>
            /// The values are positional; native code keeps the same numbers, so add new members
            /// only at the end.
            /// </summary>
            eDefault = 0,           //默认
            eLayerComboCtx,         //图层
            eColorComboCtx,         //颜色
            eLTypeComboCtx,         //线型
            eLWeightComboCtx,       //线宽
            eDimStyleComboCtx,      //标注样式
            eUCSComboCtx,           //坐标系
            eTextStyleComboCtx,     //文字样式
            eTableStyleComboCtx,    //表格样式
            eMLeaderStyleComboCtx,  //引线样式
            eLayerStateComboCtx,    //图层状态
            eTextSizeComboCtx,      //文字高度
            eViewListCtx,           //切换命名视图
            eUndoRedoCtx,           //撤销与重做操作记录
            eCircSidesCtx,          //光滑线段段数
            eShadeModeCtx           //阴影效果显示
        };

        /// <summary>
        /// 获取上下文类型
        /// </summary>
        public virtual eCtxType ctxType()
        {
            // Derived classes override this; eDefault marks a bare base instance.
            return eCtxType.eDefault;
        }
        /// <summary>
        /// 构造
        /// </summary>
        public ZwExchangeDataCtx()
        {

        }
    };

} // namespace nmZwExchangeData
