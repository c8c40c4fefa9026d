using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace nmZwExchangeData
{
    /// <summary>
    /// 线型组合框记录结构体
    /// </summary>
    public struct ZwLtypeInfo
    {
        /// <summary>
        /// Marks a record that has changed since it was last exchanged; this struct never sets it
        /// itself.
        /// </summary>
        public bool bModified;
        /// <summary>
        /// A 64-bit object handle; it is stored exactly as given.
        /// </summary>
        public long nHandle;
        public string strName;
        public IntPtr hBitmap;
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
            bModified = bVal;
        }

        /// <summary>
        /// 获取线型名
        /// </summary>
        public string name()
        {
            return strName;
        }

        /// <summary>
        /// 设置线型名
        /// </summary>
        public void setName(string sVal)
        {
            strName = sVal;
        }

        /// <summary>
        /// 获取线型对象句柄
        /// </summary>
        public long handle()
        {
            return nHandle;
        }

        /// <summary>
        /// 设置线型对象句柄
        /// </summary>
        public void setHandle(long nVal)
        {
            nHandle = nVal;
        }

        /// <summary>
        /// 获取线型位图对象句柄
        /// </summary>
        public IntPtr bitmap()
        {
            return hBitmap;
        }

        /// <summary>
        /// 设置线型位图对象句柄
        /// </summary>
        public void setBitmap(IntPtr nVal)
        {
            hBitmap = nVal;
        }
    };


    /// <summary>
    /// 线型数据交互上下文
    /// </summary>
    public class ZwLtypeInfoCtx : ZwExchangeDataCtx
    {
        /// <summary>
        /// 操作枚举
        /// </summary>
        public enum EnumOper
        {
            OperDefault = 0,    //默认
            OperUpdCurSel,      //更新当前选项
            OperCreateLtypeCombo, //创建Ltype组合框对象
            OperDestoryLtypeCombo,  //销毁Ltype组合框对象
            OperDropClose,       //收起下拉框
            OperDropOPen,          //弹开下拉框
            /// <summary>
            /// Updates the item itself, where OperUpdCurSel updates only which item is selected.
            /// </summary>
            OperUpdCurItem,       //更新当前项
            OperEditLt              //编辑线型
        };

        /// <summary>
        /// 构造
        /// </summary>
        public ZwLtypeInfoCtx()
        {
            // The comment says this starts as an update, but the value is OperDefault.
            m_nOper = EnumOper.OperDefault;   //默认初始化是更新当前操作
            m_nCurSel = -1;                  //初始化当前选项为无效值
            m_recordList = new List<ZwLtypeInfo>(); //初始化候选记录值
            m_pExecCtx = new IntPtr(0);      //初始化上下文对象为空指针
            m_LtypeObject = new IntPtr(0);  //初始化线型组合框对象为空指针
        }

        /// <summary>
        /// 获取上下文类型
        /// </summary>
        public override eCtxType ctxType()
        {
            return eCtxType.eLTypeComboCtx;
        }
        /// <summary>
        /// 析构
        /// </summary>
        ~ZwLtypeInfoCtx()
        {

        }

        /// <summary>
        /// 设置组合框对象
        /// </summary>
        public void setLtypeObject(Object obj)
        {
            //使用GCHandle持有线型组合框对象，使C++代码通过它可以稳定的访问该对象
            GCHandle comboGCHandle = GCHandle.Alloc(obj, GCHandleType.Normal);
            // With no Free anywhere in this class, each handle allocated here stays rooted for as
            // long as the process runs.
            m_LtypeObject = (IntPtr)comboGCHandle;
        }

        /// <summary>
        /// 获取组合框对象
        /// </summary>
        public IntPtr ltypeObject()
        {
            return m_LtypeObject;
        }

        /// <summary>
        /// 初始化组合框获取数据
        /// </summary>
        public virtual void initComboBoxData()
        {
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
        /// 获取当前操作类型
        /// </summary>
        public EnumOper ltypeOper()
        {
            return m_nOper;
        }

        /// <summary>
        /// 设置当前操作类型
        /// </summary>
        public void setLtypeOper(EnumOper eOper)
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
        public List<ZwLtypeInfo> Records
        {
            get { return m_recordList; }
        }

        private EnumOper m_nOper;               // 操作类型

        private int m_nCurSel;                // 当前选项

        private List<ZwLtypeInfo> m_recordList;      // 记录列表

        private IntPtr m_pExecCtx;            // 执行上下文对象

        public IntPtr m_LtypeObject;           // 线型组合框对象指针

        /// <summary>
        /// Public and has no accessors; it defaults to false.
        /// </summary>
        public bool m_bEnable;                // 组合框是否可用
    };

} // namespace nmZwExchangeData
