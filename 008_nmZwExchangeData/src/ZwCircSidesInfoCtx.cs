/*
 * Holds the state passed back and forth for one combo box that edits a short-valued segment count:
 * the pending operation, the count itself, enabled and focused flags, and three pointers.
 * setComboObject pins a managed object behind a Normal GCHandle and stores that handle as an
 * IntPtr, which comboObject hands out and the finalizer later frees. The proxy and
 * execution-context pointers are only stored and returned here, never dereferenced. ctxType
 * reports eCircSidesCtx, so callers holding the ZwExchangeDataCtx base type can tell which context
 * they have.
 */
using System;
using System.Runtime.InteropServices;

namespace nmZwExchangeData
{
    /// <summary>
    /// 光滑线段数据交互上下文
    /// </summary>
    public class ZwCircSidesInfoCtx : ZwExchangeDataCtx
    {
        /// <summary>
        /// 操作类型枚举
        /// </summary>
        public enum EnumOper
        {
            /// <summary>
            /// Members take consecutive values from 0, so OperSetCircSides is 3. Inserting or
            /// reordering a member changes the number of every member after it.
            /// </summary>
            OperDefault = 0,        //默认
            OperCreate,             //创建
            OperDestory,            //销毁
            OperSetCircSides        //设置值
        };

        /// <summary>
        /// 构造
        /// </summary>
        public ZwCircSidesInfoCtx()
        {
            m_nOper = EnumOper.OperDefault;             //初始化操作类型
            // The count is a short, so it is limited to -32768..32767, and setCircSides stores any
            // value in that range without checking that it is positive.
            m_nCircSides = 1000;                        //初始化光滑线段段数为1000
            m_pExecCtx = new IntPtr(0);                 //初始化执行上下文对象为空指针
            m_comboObject = new IntPtr(0);              //初始化组合框对象指针为空指针
            m_comboProxy = new IntPtr(0);               //初始化组合框代理对象为空指针
            m_bEnabled = false;                         //初始化控件为不可用
            m_bFocused = false;                         //初始化控件为没焦点
        }

        /// <summary>
        /// 析构
        /// </summary>
        ~ZwCircSidesInfoCtx()
        {
            // Only a nonzero pointer is freed, so a context whose setComboObject was never called
            // keeps IntPtr.Zero and skips both the Free and the forced collection. Casting the
            // stored IntPtr back to GCHandle recovers the handle made in setComboObject.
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
        /// 设置图形输出光滑线段是否可用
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
            return eCtxType.eCircSidesCtx;
        }

        /// <summary>
        /// 设置组合框对象
        /// </summary>
        public void setComboObject(Object obj)
        {
            // A Normal handle keeps obj reachable for as long as the handle stays allocated, so
            // the combo object cannot be collected while this context holds it. The IntPtr form
            // can be passed outside managed code and cast back to GCHandle to reach the object
            // again.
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
        /// 获取光滑线段段数值
        /// </summary>
        public short getCircSides()
        {
            return m_nCircSides;
        }

        /// <summary>
        /// 设置光滑线段段数值
        /// </summary>
        public void setCircSides(short str)
        {
            m_nCircSides = str;
        }

        /// <summary>
        /// This field and the other public fields below can be read or written directly, bypassing
        /// the accessor methods.
        /// </summary>
        public bool m_bEnabled;               // 控件可用状态

        public bool m_bFocused;               // 焦点状态

        public short m_nCircSides;            // 光滑线段段数

        private EnumOper m_nOper;               // 操作类型

        /// <summary>
        /// Public, so code can replace it without going through setComboObject. The finalizer frees
        /// whatever nonzero value it holds at that time.
        /// </summary>
        public IntPtr m_comboObject;           // 光滑线段组合框对象

        public IntPtr m_comboProxy;            // 光滑线段组合框代理对象

        private IntPtr m_pExecCtx;            // 执行上下文对象
    };
} // namespace nmZwExchangeData
