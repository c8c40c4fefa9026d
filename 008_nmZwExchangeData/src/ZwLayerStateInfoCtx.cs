using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace nmZwExchangeData
{
    /// <summary>
    /// 图层状态数据结构体
    /// </summary>
    public struct ZwLayerStateInfo
    {
        public string m_sName;
        /// <summary>
        /// 获取图层状态名
        /// </summary>
        public string getName()
        {
            return m_sName;
        }

        /// <summary>
        /// 设置图层状态名
        /// </summary>
        public void setName(string sVal)
        {
            m_sName = sVal;
        }
    };
    /// <summary>
    /// 图层状态数据交互上下文
    /// </summary>
    public class ZwLayerStateInfoCtx : ZwExchangeDataCtx
    {
        /// <summary>
        /// 操作枚举
        /// </summary>
        public enum EnumOper
        {
            OperDefault = 0,    //默认
            OperCreate,         //创建
            OperDestory,        //销毁
            OperDropClose,      //收起下拉框
            OperDropOPen        //弹开下拉框
        };

        /// <summary>
        /// 构造
        /// </summary>
        public ZwLayerStateInfoCtx()
        {
            m_nOper = EnumOper.OperDefault;   //初始化为默认操作
            m_nCurSel = -1;                  //初始化当前选项为无效值
            m_recordList = new List<ZwLayerStateInfo>(); //初始化候选记录值
            m_pExecCtx = new IntPtr(0);      //初始化上下文对象为空指针
            m_comboObject = new IntPtr(0);  //初始化组合框对象为空指针
            m_comboProxy = new IntPtr(0);   //初始化组合框代理对象为空指针
            // The comment says row height, while the field comment says index; the value is
            // returned unchanged, and -1 means not set.
            m_nIndex = -1;                  //初始化每行高度为-1
            m_bEnabled = false;             //初始化控件为不可用
            m_bFocused = false;             //初始化控件为没焦点
        }

        /// <summary>
        /// 析构
        /// </summary>
        ~ZwLayerStateInfoCtx()
        {
            // Frees only the last handle stored by setComboObject.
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
            return eCtxType.eLayerStateComboCtx;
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
            // A new Normal handle roots the control; the finalizer is the only place in this class
            // that frees it.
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
        /// 获取LBText字段的值
        /// </summary>
        public string getLBText()
        {
            // Null until setLBText is called, because the constructor does not set it.
            return m_strLBText;
        }

        /// <summary>
        /// 设置LBText字段的值
        /// </summary>
        public void setLBText(string str)
        {
            m_strLBText = str;
        }

        /// <summary>
        /// 获取记录
        /// </summary>
        public List<ZwLayerStateInfo> Records
        {
            get { return m_recordList; }
        }

        private EnumOper m_nOper;               // 操作类型

        public IntPtr m_comboObject;           // 图层状态组合框对象指针

        public IntPtr m_comboProxy;            // 图层状态组合框代理对象

        private IntPtr m_pExecCtx;            // 执行上下文对象

        public int m_nIndex;                 // ComboBox的索引与m_LBText字段一起用作刷新使用

        /// <summary>
        /// Public, so it can be changed directly without setCurSel.
        /// </summary>
        public int m_nCurSel;                // 当前选项

        public bool m_bEnabled;               // 组合框是否可用

        public bool m_bFocused;               // 组合框是否有焦点

        public string m_strLBText;            // 表栏中用于显示的文本内容刷新用

        private List<ZwLayerStateInfo> m_recordList;      // 记录列表
    };

} // namespace nmZwExchangeData
