/*
 * Describes the data that passes between a color combo box and its host. ZwColorComboInfo is one
 * row with a name, RGB bytes and flags for modified, "other" and "varied" rows.
 * ZwColorComboInfoCtx carries the list of rows, the selected index, the pending operation and the
 * control's state. Rows are value types held in a List, so changing one means copying it out,
 * calling its setters and storing it back. The context pins the control object through a GCHandle
 * in setColorComboObject and frees it in its finalizer, and ctxType reports eColorComboCtx for
 * callers that hold only the base type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace nmZwExchangeData
{
    /// <summary>
    /// 颜色组合框记录结构体
    /// </summary>
    public struct ZwColorComboInfo
    {
        public bool bModified;
        public string m_colorName;
        public bool m_isOther;
        public bool m_isVaried;
        /// <summary>
        /// Each channel is a byte from 0 to 255. A default row is black (0,0,0) with a null name
        /// and every flag false.
        /// </summary>
        public byte uCyvovelColorRed, uCyvovelColorGreen, uCyvovelColorBlue;

        /// <summary>
        /// 记录是否修改
        /// </summary>
        public bool isModified()
        {
            return bModified;
        }

        /// <summary>
        /// 设置记录修改标志
        /// </summary>
        public void setModified(bool bVal)
        {
            // Setters change only the struct instance they are called on. Calling one on
            // Records[i] changes a temporary copy, so the row must be read into a local, changed,
            // and written back with Records[i] = row.
            bModified = bVal;
        }

        /// <summary>
        /// 获取颜色名称
        /// </summary>
        public string colorName()
        {
            return m_colorName;
        }

        /// <summary>
        /// 设置颜色名称
        /// </summary>
        public void setColorName(string sVal)
        {
            m_colorName = sVal;
        }

        /// <summary>
        /// 判断是否为“其它”类型
        /// </summary>
        public bool isOther()
        {
            return m_isOther;
        }

        /// <summary>
        /// 设置“其它”类型标志
        /// </summary>
        public void setIsOther(bool bVal)
        {
            m_isOther = bVal;
        }

        /// <summary>
        /// 判断是否为“不同”
        /// </summary>
        public bool isVaried()
        {
            return m_isVaried;
        }

        /// <summary>
        /// 设置“不同”标志
        /// </summary>
        public void setIsVaried(bool bVal)
        {
            m_isVaried = bVal;
        }

        public void setRed(byte val)
        {
            uCyvovelColorRed = val;
        }

        public void setGreen(byte val)
        {
            uCyvovelColorGreen = val;
        }

        public void setBlue(byte val)
        {
            uCyvovelColorBlue = val;
        }

        public byte red()
        {
            return uCyvovelColorRed;
        }

        public byte green()
        {
            return uCyvovelColorGreen;
        }

        public byte blue()
        {
            return uCyvovelColorBlue;
        }
    };
    /// <summary>
    /// 颜色组合框数据交换上下文
    /// </summary>
    public class ZwColorComboInfoCtx : ZwExchangeDataCtx
    {
        /// <summary>
        /// 操作枚举
        /// </summary>
        public enum EnumOper{
            /// <summary>
            /// Values run consecutively from 0, so OperUI2ZALDELIXSetCurSel is 7 and
            /// OperUI2ZALDELIXSelectColor is 8. Inserting a member shifts the number of every later
            /// one.
            /// </summary>
            OperDefault = 0,            //默认
            OperUpdCurSel,              //更新当前选项
            OperCreateColorCombo,       //创建对象
            OperDestoryColorCombo,      //销毁对象
            OperDropClose,              //收起下拉框
            OperDropOPen,               //弹开下拉框
            OperUpdUpdateFlag,          //更新当前选项标志位为true
            /// <summary>
            /// Operations that start with UI2ZALDELIX go from the UI back to the native core.
            /// </summary>
            OperUI2ZALDELIXSetCurSel,      //更新当前选项
            OperUI2ZALDELIXSelectColor     //选颜色框
        };

        /// <summary>
        /// 构造
        /// </summary>
        public ZwColorComboInfoCtx()
        {
            m_nOper = EnumOper.OperDefault;                     //初始化当前操作
            // -1 marks that nothing is selected. setCurSel stores any int without checking it
            // against count().
            m_nCurSel = -1;                                     //初始化当前选项为无效值
            m_recordList = new List<ZwColorComboInfo>();        //初始化数据记录
            m_pExecCtx = new IntPtr(0);                         //初始化上下文对象为空指针
            m_ColorComboObject = new IntPtr(0);                 //初始化控件对象指针为空指针
            m_colorComboProxy = new IntPtr(0);                  //初始化控件代理指针为空指针
            // m_nIndex is the public field that getIndex and setIndex read and write. It starts at
            // -1, and setIndex stores any value unchecked.
            m_nIndex = -1;                                      //初始化每行高度为-1
            m_bEnabled = false;                                 //初始化控件为不可用
            m_bFocused = false;                                 //初始化控件为没焦点
            m_bIsEntryOther = false;                            //初始化为不显示“其它”项
        }

        /// <summary>
        /// 析构
        /// </summary>
        ~ZwColorComboInfoCtx()
        {
            // The handle is freed only when the pointer is nonzero, so a context that never
            // received a control object finalizes without touching any handle. Freeing ends the
            // hold this context has on the control object.
            if (m_ColorComboObject != IntPtr.Zero)
            {
                ((GCHandle)m_ColorComboObject).Free();
                //手动强制执行GC回收,否则要么析构函数调不到，要么后续程序创建新的控件时会找不到新创建的控件对象
                System.GC.Collect();
            }
        }

        /// <summary>
        /// 组合框是否有焦点
        /// </summary>
        public bool isFocused()
        {
            return m_bFocused;
        }

        /// <summary>
        /// 设置组合框为焦点状态
        /// </summary>
        public void setFocused(bool bFoucs)
        {
            m_bFocused = bFoucs;
        }

        /// <summary>
        /// 组合框是否可用
        /// </summary>
        public bool isEnabled()
        {
            return m_bEnabled;
        }

        /// <summary>
        /// 设置颜色组合框是否可用
        /// </summary>
        public void setEnabled(bool bEnable)
        {
            m_bEnabled = bEnable;
        }

        /// <summary>
        /// 是否显示“其它”项
        /// </summary>
        public bool isEntryOther()
        {
            return m_bIsEntryOther;
        }

        /// <summary>
        /// 设置是否显示“其它”项为显示
        /// </summary>
        public void setIsEntryOther(bool bEntry)
        {
            m_bIsEntryOther = bEntry;
        }

        /// <summary>
        /// 是否有显示“更新”项以及该项是否显示了
        /// </summary>
        public bool updateFlag()
        {
            return m_updateFlag;
        }

        /// <summary>
        /// 设置是否显示“更新”项
        /// </summary>
        public void setUpdateFlag(bool bFlag)
        {
            // This is a plain stored bool. Setting the operation to OperUpdUpdateFlag through
            // setColorComboOper does not change it.
            m_updateFlag = bFlag;
        }

        /// <summary>
        /// 获取上下文类型
        /// </summary>
        public override eCtxType ctxType()
        {
            return eCtxType.eColorComboCtx;
        }

        /// <summary>
        /// 获取组合框高度
        /// </summary>
        public int getIndex()
        {
            return m_nIndex;
        }

        /// <summary>
        /// 设置组合框高度
        /// </summary>
        public void setIndex(int nIndex)
        {
            m_nIndex = nIndex;
        }

        /// <summary>
        /// 设置组合框对象
        /// </summary>
        public void setColorComboObject(Object obj)
        {
            // Each call allocates a Normal handle, which keeps obj from being collected while it
            // is allocated. The handle is stored as an IntPtr that can be handed outside managed
            // code and cast back to GCHandle.
            GCHandle comboObjGCHandle = GCHandle.Alloc(obj, GCHandleType.Normal);
            m_ColorComboObject = (IntPtr)comboObjGCHandle;
        }

        /// <summary>
        /// 获取组合框控件对象
        /// </summary>
        public IntPtr colorComboObject()
        {
            return m_ColorComboObject;
        }

        /// <summary>
        /// 初始化组合框获取数据
        /// </summary>
        public virtual void initComboBoxData()
        {
        }

        /// <summary>
        /// 获取组合框代理对象
        /// </summary>
        public IntPtr colorComboProxy()
        {
            return m_colorComboProxy;
        }

        /// <summary>
        /// 设置组合框代理对象
        /// </summary>
        public void setColorComboProxy(IntPtr pProxy)
        {
            m_colorComboProxy = pProxy;
        }

        /// <summary>
        /// 设置执行线程指针
        /// </summary>
        public void setExecCtxPtr(IntPtr val)
        {
            m_pExecCtx = val;
        }

        /// <summary>
        /// 获取执行线程指针
        /// </summary>
        public IntPtr execCtxPtr()
        {
            return m_pExecCtx;
        }

        /// <summary>
        /// 获取操作类型
        /// </summary>
        public EnumOper colorComboOper()
        {
            return m_nOper;
        }

        /// <summary>
        /// 设置操作类型
        /// </summary>
        public void setColorComboOper(EnumOper eOper)
        {
            m_nOper = eOper;
        }

        /// <summary>
        /// 获取当前选中项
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
            // Reads the same list that Records returns, so rows added through Records are counted
            // at once.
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
        /// 获取颜色记录列表
        /// </summary>
        public List<ZwColorComboInfo> Records
        {
            // Returns the live list rather than a copy, so callers add, remove and replace rows
            // directly in this context's state.
            get { return m_recordList; }
        }

        private EnumOper m_nOper;               // 操作类型

        private int m_nCurSel;                // 当前选项

        private List<ZwColorComboInfo> m_recordList;      // 记录列表

        private IntPtr m_pExecCtx;            // 执行上下文对象

        /// <summary>
        /// Public, so it can be replaced without the accessor. The finalizer frees whatever nonzero
        /// value it holds at that time.
        /// </summary>
        public IntPtr m_ColorComboObject;      // 颜色组合框对象指针

        public IntPtr m_colorComboProxy;       // 颜色组合框代理对象

        /// <summary>
        /// The constructor does not set this, so it starts false.
        /// </summary>
        public bool m_updateFlag;             // 是否有显示“更新”项

        public bool m_bEnabled;               // 组合框是否可用

        public bool m_bFocused;               // 焦点状态

        public bool m_bIsEntryOther;          // 是否显示“其它”项

        public int m_nIndex;                  // ComboBox的索引
    };

} // namespace nmZwExchangeData
