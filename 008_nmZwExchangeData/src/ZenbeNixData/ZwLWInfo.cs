using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ZenbeNixData
{
    /// <summary>
    /// 线宽信息结构体
    /// </summary>
    public struct ZwLWInfo
    {
        /// <summary>
        /// Plain struct with public fields, so copies taken from Records are independent; changing
        /// a copy does not change the list entry until it is written back.
        /// </summary>
        public string strName;
        /// <summary>
        /// Bitmap handle for the row image; this struct only stores it and never creates or frees
        /// it.
        /// </summary>
        public IntPtr hBitmap;

        /// <summary>
        /// 获取线宽名
        /// </summary>
        public string name()
        {
            return strName;
        }

        /// <summary>
        /// 设置线宽名
        /// </summary>
        public void setName(string sVal)
        {
            strName = sVal;
        }

        /// <summary>
        /// 获取线宽位图句柄
        /// </summary>
        public IntPtr bitmap()
        {
            return hBitmap;
        }

        /// <summary>
        /// 设置线宽位图句柄
        /// </summary>
        public void setBitmap(IntPtr nVal)
        {
            hBitmap = nVal;
        }
    }

    /// <summary>
    /// 线宽数据交互上下文
    /// </summary>
    public class ZwLWInfoCtx : nmZwExchangeData.ZwExchangeDataCtx
    {
        /// <summary>
        /// 操作枚举
        /// </summary>
        public enum EnumOper
        {
            /// <summary>
            /// The numeric values are implied by declaration order starting at 0, so inserting a
            /// member in the middle renumbers every later one.
            /// </summary>
            OperDefault = 0,            //默认
            OperEnableStatusChanged,    //组合框使能状态发生了变化
            OperUpdCurSel,              //更新当前选项
            OperCurSelChanged,          //当前选项发生了变化
            OperCreateLWCombo,          //创建线宽组合框
            OperDestoryLWCombo,         //销毁线宽组合框
            OperDropClose,              //组合框下拉框关闭
            OperDropOPen,               //组合框下拉框弹开
            OperEditLwt                 //编辑线宽样式
        };

        /// <summary>
        /// 获取上下文类型
        /// </summary>
        public override nmZwExchangeData.ZwExchangeDataCtx.eCtxType ctxType()
        {
            // The base class uses this value to tell which derived context it holds; it must stay
            // unique to this class.
            return nmZwExchangeData.ZwExchangeDataCtx.eCtxType.eLWeightComboCtx;
        }

        /// <summary>
        /// 构造
        /// </summary>
        public ZwLWInfoCtx()
        {
            m_nOper = EnumOper.OperDefault;   //默认操作类型
            // -1 means no selection has been made yet; callers must check for it before indexing
            // Records.
            m_nCurSel = -1;                   //设置组合框记录当前选项为无效值-1,表示没有初始化
            m_recordList = new List<ZwLWInfo>(); //创建组合框的记录列表
            // A zero pointer means no proxy has been set; the native side is expected to supply
            // one through setComboDataPtr.
            m_pComboBoxData = new IntPtr(0);    //初始化控件客户端代理对象地址为空指针
            m_lwObject = new IntPtr(0);       //初始化组合框对象地址为空指针
        }

        /// <summary>
        /// 析构
        /// </summary>
        ~ZwLWInfoCtx()
        {

        }

        /// <summary>
        /// 设置组合框对象
        /// </summary>
        /// <param name="obj">组合框对象</param>
        public void setLWObject(Object obj)
        {
            //使用GCHandle持有线宽组合框对象，使C++代码通过它可以稳定的访问该对象
            GCHandle comboGCHandle = GCHandle.Alloc(obj, GCHandleType.Normal);
            // Every call allocates a new Normal handle, which keeps obj alive until it is freed.
            // Calling this again overwrites the previous handle without freeing it, so that object
            // stays rooted.
            m_lwObject = (IntPtr)comboGCHandle;
        }

        /// <summary>
        /// 获取组合框对象
        /// </summary>
        public IntPtr lwObject()
        {
            // Returns the GCHandle converted to IntPtr, not the object's address; native code
            // hands it back to managed code, which converts it to a GCHandle to reach the object.
            return m_lwObject;
        }

        /// <summary>
        /// 初始化组合框获取数据
        /// </summary>
        public virtual void initComboBoxData()
        {
        }

        /// <summary>
        /// 释放组合框数据及对象
        /// </summary>
        public virtual void releaseComboBoxData()
        {
            //释放控件对象相关数据
            if (m_lwObject != IntPtr.Zero)
            {
                ((GCHandle)m_lwObject).Free();
                //手动强制执行GC回收,否则要么析构函数调不到，要么后续程序创建新的控件时会找不到新创建的组合框对象
                System.GC.Collect();
            }
        }

        /// <summary>
        /// 设置组合框代理对象
        /// </summary>
        public void setComboDataPtr(IntPtr val)
        {
            m_pComboBoxData = val;
        }

        /// <summary>
        /// 获取组合框代理对象指针
        /// </summary>
        public IntPtr comboDataPtr()
        {
            return m_pComboBoxData;
        }

        /// <summary>
        /// 获取当前操作类型
        /// </summary>
        public EnumOper lwOper()
        {
            return m_nOper;
        }

        /// <summary>
        /// 设置当前操作类型
        /// </summary>
        public void setLWOper(EnumOper eOper)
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
            // Counts the list entries; it has nothing to do with curSel, which may be -1 or beyond
            // the last index.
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
        public List<ZwLWInfo> Records
        {
            // Returns the live list, so callers can add or remove records directly without going
            // through this class.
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

        private ZwLWInfoCtx.EnumOper m_nOper;               // 操作类型

        private int m_nCurSel;                              // 当前选项

        /// <summary>
        /// Never set in the constructor, so it starts false until setEnable is called.
        /// </summary>
        private bool m_bEnable;                             // 组合框是否可用

        private List<ZwLWInfo> m_recordList;              // 记录列表

        private IntPtr m_pComboBoxData;                    // 控件对象地址

        /// <summary>
        /// Public so it can be read as a field as well as through lwObject().
        /// </summary>
        public IntPtr m_lwObject;                          // 线宽组合对象指针
    };

} // namespace ZenbeNixData
