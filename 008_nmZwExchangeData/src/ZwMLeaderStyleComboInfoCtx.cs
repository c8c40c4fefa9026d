/*
 * Carries the state of the multileader style combo box. ZwMLeaderStyleComboInfo is one row with a
 * style name and an image handle. ZwMLeaderStyleComboInfoCtx holds the row list, the selected
 * index, the pending operation, focus and enable flags, a display-text and index pair for
 * refreshing an entry, and three pointers. setComboObject pins the control object behind a Normal
 * GCHandle that the finalizer frees, while the proxy and execution-context pointers are only
 * stored and returned. ctxType reports eMLeaderStyleComboCtx for callers holding the base type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace nmZwExchangeData
{
    /// <summary>
    /// 引线样式组合框记录结构体
    /// </summary>
    public struct ZwMLeaderStyleComboInfo
    {
        public string m_styleName;
        /// <summary>
        /// The image handle is stored only as an IntPtr. Nothing in this struct creates or releases
        /// the image it refers to.
        /// </summary>
        public IntPtr m_bmpHandle;
        /// <summary>
        /// 获取样式名称
        /// </summary>
        public string styleName()
        {
            return m_styleName;
        }

        /// <summary>
        /// 设置样式名称
        /// </summary>
        public void setStyleName(string sVal)
        {
            // Changes only this struct instance. A row taken from Records must be written back for
            // the change to stay in the list.
            m_styleName = sVal;
        }

        /// <summary>
        /// 获取引线样式图片句柄
        /// </summary>
        public IntPtr bmpHandle()
        {
            return m_bmpHandle;
        }

        /// <summary>
        /// 设置引线样式图片句柄
        /// </summary>
        public void setBmpHandle(IntPtr pHandle)
        {
            m_bmpHandle = pHandle;
        }
    }

    /// <summary>
    /// 引线样式数据交互上下文
    /// </summary>
    public class ZwMLeaderStyleComboInfoCtx : ZwExchangeDataCtx
    {
        /// <summary>
        /// 操作枚举
        /// </summary>
        public enum EnumOper
        {
            /// <summary>
            /// Values run from 0 to 4 in declaration order, so adding a member before OperDropOPen
            /// changes its number.
            /// </summary>
            OperDefault = 0,    //默认
            OperCreateCombo,    //创建引线样式组合框对象
            OperDestoryCombo,   //销毁引线样式组合框对象
            OperDropClose,       //收起下拉框
            OperDropOPen          //弹开下拉框
        };

        /// <summary>
        /// 构造
        /// </summary>
        public ZwMLeaderStyleComboInfoCtx()
        {
            m_nOper = EnumOper.OperDefault;   //默认初始化是更新当前操作
            // -1 marks that nothing is selected. setCurSel stores any int without checking it.
            m_nCurSel = -1;                  //初始化当前选项为无效值
            m_recordList = new List<ZwMLeaderStyleComboInfo>(); //初始化候选记录值
            m_pExecCtx = new IntPtr(0);      //初始化上下文对象为空指针
            m_comboObject = new IntPtr(0);  //初始化组合框对象为空指针
            m_comboProxy = new IntPtr(0);   //初始化组合框代理对象为空指针
            // m_nIndex starts at -1 and is paired with m_strLBText, which the constructor leaves
            // null.
            m_nIndex = -1;                  //初始化每行高度为-1
            m_bEnabled = false;             //初始化控件为不可用
            m_bFocused = false;             //初始化控件为没焦点
        }

        /// <summary>
        /// 析构
        /// </summary>
        ~ZwMLeaderStyleComboInfoCtx()
        {
            //释放组合框对象
            if (m_comboObject != IntPtr.Zero)
            {
                ((GCHandle)m_comboObject).Free();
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
        /// 设置组合框是否可用
        /// </summary>
        public void setEnabled(bool bEnable)
        {
            m_bEnabled = bEnable;
        }

        /// <summary>
        /// 获取上下文类型
        /// </summary>
        public override eCtxType ctxType()
        {
            return eCtxType.eMLeaderStyleComboCtx;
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
        public void setComboObject(Object obj)
        {
            // Each call allocates a Normal handle that keeps obj from being collected while it is
            // allocated. The handle is stored as an IntPtr that can be cast back to GCHandle.
            GCHandle comboObjGCHandle = GCHandle.Alloc(obj, GCHandleType.Normal);
            m_comboObject = (IntPtr)comboObjGCHandle;
        }

        /// <summary>
        /// 获取组合框控件对象
        /// </summary>
        public IntPtr comboObject()
        {
            return m_comboObject;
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
        public IntPtr comboProxy()
        {
            return m_comboProxy;
        }

        /// <summary>
        /// 设置组合框代理对象
        /// </summary>
        public void setComboProxy(IntPtr pProxy)
        {
            m_comboProxy = pProxy;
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
        public EnumOper getOper()
        {
            return m_nOper;
        }

        /// <summary>
        /// 设置操作类型
        /// </summary>
        public void setOper(EnumOper eOper)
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
            // Counts the list that Records returns, so changes made through Records show here at
            // once.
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
        public List<ZwMLeaderStyleComboInfo> Records
        {
            // Returns the live list, not a copy.
            get { return m_recordList; }
        }

        /// <summary>
        /// 获取LBText字段的值
        /// </summary>
        public string getLBText()
        {
            return m_strLBText;
        }

        /// <summary>
        /// 设置LBText字段的值
        /// </summary>
        public void setLBText(string str)
        {
            m_strLBText = str;
        }
        private EnumOper m_nOper;               // 操作类型

        /// <summary>
        /// Public, so it can be read or replaced without the accessors. The finalizer frees
        /// whatever nonzero value it holds at that time.
        /// </summary>
        public IntPtr m_comboObject;           // 组合框对象指针

        public IntPtr m_comboProxy;            // 组合框代理对象

        private IntPtr m_pExecCtx;            // 执行上下文对象

        public int m_nIndex;                 // ComboBox的索引与m_LBText字段一起用作刷新使用

        private int m_nCurSel;                // 当前选项

        public bool m_bEnabled;               // 组合框是否可用

        public bool m_bFocused;               // 组合框是否有焦点

        public string m_strLBText;            // 表栏中用于显示的文本内容刷新用

        private List<ZwMLeaderStyleComboInfo> m_recordList;      // 记录列表

    };
}
