using System.Collections.Generic;

namespace nmZwExchangeData
{
    /// <summary>
    /// 标注样式数据结构体
    /// </summary>
    public struct DimStyleInfo
    {
        public string strName;
        /// <summary>
        /// 获取标注样式名
        /// </summary>
        public string name()
        {
            return strName;
        }

        /// <summary>
        /// 设置标注样式名
        /// </summary>
        public void setName(string sVal)
        {
            strName = sVal;
        }
    }

    /// <summary>
    /// 标注数据交互上下文
    /// </summary>
    public class ZwDimStyleInfoCtx : nmZwExchangeData.ZwExchangeDataCtx
    {
        /// <summary>
        /// 操作枚举
        /// </summary>
        public enum EnumOper
        {
            OperDefault = 0,            //默认
            /// <summary>
            /// The numbering matches ZwLWInfoCtx up to OperDropOPen; keep the order if both are
            /// handled by shared code.
            /// </summary>
            OperEnableStatusChanged,    //组合框使能状态发生了变化
            OperUpdCurSel,              //更新当前选项
            OperCurSelChanged,          //当前选项发生了变化
            OperCreateDSCombo,          //创建标注样式组合框
            OperDestoryDSCombo,         //销毁标注样式组合框
            OperDropClose,              //组合框下拉框关闭
            OperDropOPen               //组合框下拉框弹开

        };

        /// <summary>
        /// 获取上下文类型
        /// </summary>
        public override nmZwExchangeData.ZwExchangeDataCtx.eCtxType ctxType()
        {
            return nmZwExchangeData.ZwExchangeDataCtx.eCtxType.eDimStyleComboCtx;
        }

        /// <summary>
        /// 构造
        /// </summary>
        public ZwDimStyleInfoCtx()
        {
            m_nOper = EnumOper.OperDefault;   //默认操作类型
            // -1 means nothing has been selected; check for it before reading Records[curSel()].
            m_nCurSel = -1;                   //设置组合框记录当前选项为无效值-1,表示没有初始化
            m_recordList = new List<DimStyleInfo>(); //创建组合框的记录列表
        }

        /// <summary>
        /// 析构
        /// </summary>
        ~ZwDimStyleInfoCtx()
        {

        }

        /// <summary>
        /// 获取当前操作类型
        /// </summary>
        public EnumOper dsOper()
        {
            return m_nOper;
        }

        /// <summary>
        /// 设置当前操作类型
        /// </summary>
        public void setDSOper(EnumOper eOper)
        {
            m_nOper = eOper;
        }

        /// <summary>
        /// 获取当前选项
        /// </summary>
        public int curSel()
        {
            return m_nCurSel;
        }

        /// <summary>
        /// 获取记录数
        /// </summary>
        public int count()
        {
            // Only the number of records; it does not check m_nCurSel against it.
            return m_recordList.Count;
        }

        /// <summary>
        /// 设置当前选项
        /// </summary>
        public void setCurSel(int nSel)
        {
            m_nCurSel = nSel;
        }

        /// <summary>
        /// 获取记录
        /// </summary>
        public List<DimStyleInfo> Records
        {
            // Callers change the list in place.
            get { return m_recordList; }
        }

        /// <summary>
        /// 是否有效
        /// </summary>
        public bool isEnable()
        {
            return m_bEnable;
        }

        /// <summary>
        /// 设置组合框是否可用
        /// </summary>
        public void setEnable(bool bEnable)
        {
            m_bEnable = bEnable;
        }

        private EnumOper m_nOper;               // 操作类型

        private int m_nCurSel;                // 当前选项

        /// <summary>
        /// Starts false because the constructor does not set it.
        /// </summary>
        private bool m_bEnable;                // 组合框是否可用

        private List<DimStyleInfo> m_recordList;     // 记录列表
    };

} // namespace nmZwExchangeData
