/*
 * Carries the data exchanged for a text-size combo box. ZwTextSizeInfo wraps one double size as a
 * list entry. ZwTextSizeInfoCtx holds a list of those entries plus the pending operation, the last
 * selection, a separate current text size, enabled and focus flags and native pointers. Callers
 * set the operation and read or fill Records and the size; no code here links the current size to
 * the list or to the selection index. A managed combo object can be tied to an IntPtr through a
 * GCHandle, which the finalizer frees.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace nmZwExchangeData
{
    //////////////////////////////////////////////////////////////////////////
    // 数据对象类
    public struct ZwTextSizeInfo
    {
        /// <summary>
        /// As a struct, an entry taken from Records is copied, so setTextSize on it leaves the list
        /// unchanged until the copy is assigned back.
        /// </summary>
        public double m_textSize;

        public double getTextSize()
        {
            return m_textSize;
        }
        public void setTextSize(double sVal)
        {
            m_textSize = sVal;
        }
    };

    //////////////////////////////////////////////////////////////////////////
    //增加数据控制类对象
    public class ZwTextSizeInfoCtx : ZwExchangeDataCtx
    {
        //数据交换执行对象
        public enum EnumOper
        {
            //公共执行方法
            OperDefault = 0x00,
            OperCreate,			//构建文字大小COMBOX
            OperDestory,			//销毁文字大小COMBOX
            OperDropClose,			//下拉框关闭
            OperDropOPen          //下拉框开启
        };
        //变量定义
        private EnumOper m_nOper;				//当前操作
        public IntPtr m_comboObject;			//combox对象句柄
        public IntPtr m_comboProxy;			//combox代理对象

        private IntPtr m_pExecCtx;				//命令Action[this] 指向
        public int m_nIndex;				//对象引用
        /// <summary>
        /// This field is public, so it can be changed directly as well as through setCurSel; -1
        /// marks no selection.
        /// </summary>
        public int m_nCurSel;				//当前选择操作
        public bool m_bEnabled;				//是否被使能
        public bool m_bFocused;				//是否被选中	
        /// <summary>
        /// The constructor does not assign this, so it starts at 0.0 until setTextSize is called.
        /// </summary>
        public double m_textSize;

        private List<ZwTextSizeInfo> m_recordList;

        //构造函数
        public ZwTextSizeInfoCtx()
        {
            m_nOper = EnumOper.OperDefault;
            m_nCurSel = -1;
            m_recordList = new List<ZwTextSizeInfo>();
            m_pExecCtx = IntPtr.Zero;
            m_comboObject = IntPtr.Zero;
            m_comboProxy = IntPtr.Zero;
            m_nIndex = -1;
            m_bEnabled = false;
            m_bFocused = false;
        }
        /// <summary>
        /// Frees the handle only when setComboObject has stored one.
        /// </summary>
        ~ZwTextSizeInfoCtx()
        {
            if (m_comboObject != (IntPtr)0)
            {
                GCHandle gchCombo = (GCHandle)m_comboObject;
                gchCombo.Free();
                GC.Collect();
            }
        }
        //操作状态
        public bool isFocused()
        {
            return m_bFocused;
        }
        public void setFocused(bool bFoucs)
        {
            m_bFocused = bFoucs;
        }
        //使能状态
        public bool isEnabled()
        {
            return m_bEnabled;
        }
        public void setEnabled(bool bEnable)
        {
            m_bEnabled = bEnable;
        }

        public override eCtxType ctxType()
        {
            return eCtxType.eTextSizeComboCtx;
        }
        public int getIndex()
        {
            return m_nIndex;
        }
        public void setIndex(int nIndex)
        {
            m_nIndex = nIndex;
        }

        //2018年3月21日添加用于C#调用
        public void setComboObject(object obj)
        {
            // Each call replaces m_comboObject with a new Normal handle, which keeps obj alive
            // without pinning it. The finalizer frees only the last one.
            GCHandle gchCombo = GCHandle.Alloc(obj, GCHandleType.Normal);
            m_comboObject = (IntPtr)gchCombo;
        }
        public IntPtr comboObject()
        {
            return m_comboObject;
        }
        //数据操作 
        public IntPtr comboProxy()
        {
            return m_comboProxy;
        }
        public void setComboProxy(IntPtr pProxy)
        {
            m_comboProxy = pProxy;
        }
      
        //执行指针
        public void setExecCtxPtr(IntPtr val)
        {
            m_pExecCtx = val;
        }
        public IntPtr execCtxPtr()
        {
            return m_pExecCtx;
        }

        //对象操作状态
        public EnumOper getOper()
        {
            return m_nOper;
        }
        public void setOper(EnumOper eOper)
        {
            m_nOper = eOper;
        }

        //选择记录
        public int curSel()				//上次选择值
        {
            return m_nCurSel;
        }
        public void setCurSel(int nSel)
        {
            m_nCurSel = nSel;
        }
        public double getTextSize()
        {
            return m_textSize;
        }
        public void setTextSize(double str)
        {
            m_textSize = str;
        }

        //记录列表对象
        public List<ZwTextSizeInfo> Records
        {
            // This context has no count() method; Records.Count gives the number of entries.
            get
            {
                return m_recordList;
            }
        }
    };
}
