/*
 * Holds the state exchanged for a shading-mode combo box: the pending operation, the last
 * selection, enabled and focus flags, native pointers set from outside, and a list of records.
 * Callers set the operation with setOper and fill or read the list through Records, and the class
 * only stores these values. setComboObject keeps a managed object reachable through a GCHandle
 * stored as an IntPtr, and the finalizer releases that handle.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace nmZwExchangeData	
{
	//////////////////////////////////////////////////////////////////////////
	//增加数据控制类对象
	public class ZwShadeModeComboInfoCtx: ZwExchangeDataCtx
	{
		//数据交换执行对象
		public enum EnumOper
		{
			//公共执行方法
			OperDefault=0x00,
			OperCreate,			//构建着色模式COMBOX
			OperDestory,			//销毁着色模式COMBOX
			OperDropDown,			//点击下拉框
			OperDropClose			//下拉框关闭
		};
        
		//变量定义
		private EnumOper		m_nOper;				//当前操作
		/// <summary>
		/// -1 means no selection has been recorded; setCurSel stores any value without checking it
		/// against count().
		/// </summary>
		private int				m_nCurSel;				//当前选择操作
		public int				m_nIndex;				//对象引用
		private IntPtr			m_pExecCtx;				//命令Action[this] 指向
		
		public IntPtr			m_comboObject;			//combox对象句柄
		public IntPtr			m_comboProxy;			//combox代理对象
		public IntPtr			m_hBitmap;				//handle Bitmap	
		public bool				m_bEnabled;				//是否被使能
		public bool				m_bFocused;				//是否被选中	

		private List<ZwShadeModeComboInfo>	m_recordList;

		//构造函数
		public ZwShadeModeComboInfoCtx()
        {
            m_nOper			= EnumOper.OperDefault;	
			m_nCurSel		= -1;				
			m_recordList	= new List<ZwShadeModeComboInfo>();
			m_pExecCtx		= IntPtr.Zero;
			m_comboObject	= IntPtr.Zero;
			m_comboProxy	= IntPtr.Zero;
			m_nIndex		= -1;
			m_bEnabled		= false;
			m_bFocused		= false;
		}
		/// <summary>
		/// Frees the handle made by setComboObject only when one was stored; the nonzero IntPtr is
		/// cast back to the GCHandle it came from.
		/// </summary>
		~ZwShadeModeComboInfoCtx()
		{
			if(m_comboObject != (IntPtr)0)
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
            return eCtxType.eShadeModeCtx;
        }
		public int getIndex()
		{
			return		m_nIndex;
		}
		public void setIndex(int nIndex)
		{
			m_nIndex	= nIndex;
		}

		//2018年3月21日添加用于C#调用
		public void setComboObject(object obj)
		{
			// A Normal handle keeps obj reachable until Free is called, without pinning it. Each
			// call makes a new handle and overwrites m_comboObject, so the finalizer frees only
			// the one stored last.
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
			m_nOper	= eOper;			
		}

		//选择记录
		public int curSel()				//上次选择值
		{
			return m_nCurSel;
		}
		public int count()
		{
			return m_recordList.Count;
		}
		public void setCurSel(int nSel)
		{
			m_nCurSel = nSel;
		}

		//记录列表对象
		public List<ZwShadeModeComboInfo> Records
		{
			get
			{
				// Returns the live list rather than a copy, so changes made through it show up in
				// count().
				return	m_recordList;
			}
		}
	};
}
