/*
 * Supplies the data exchanged for a text-style combo box. ZwTxtStyleComboInfo pairs a style name
 * with a preview bitmap handle. ZwTxtStyleComboInfoCtx keeps the list of those entries with the
 * pending operation, the last selection, the current list-box text, a context-level preview
 * bitmap, a flag marking entries passed in from an Entry, and enabled and focus flags. The context
 * stores values only, and a caller sets the operation and fills or reads Records. setComboObject
 * wraps a managed object in a GCHandle kept as an IntPtr, which the finalizer frees.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace nmZwExchangeData	
{
	//////////////////////////////////////////////////////////////////////////
	// 数据对象类
	public struct ZwTxtStyleComboInfo
	{
		/// <summary>
		/// Entries are structs, so one fetched from Records is a copy. After calling its setters,
		/// write it back with Records[i] = item for the list to change.
		/// </summary>
		public string			m_txtStyleName;
		public IntPtr			m_bmpHandle;		//模型预览的句柄

		public string txtStyleName()
		{
			return m_txtStyleName;
		}
		public void setTxtStyleName(string sVal)
		{
			m_txtStyleName	= sVal;
		}
		public IntPtr bmpHandle()
		{
			return m_bmpHandle;
		}
		public void setBmpHandle(IntPtr pHandle)
		{
			m_bmpHandle	= pHandle;
		}
	};
	//////////////////////////////////////////////////////////////////////////
	//增加数据控制类对象
	public class ZwTxtStyleComboInfoCtx: ZwExchangeDataCtx
	{
        //数据交换执行对象
		public enum EnumOper
		{
			//公共执行方法
			OperDefault=0x00,
			OperCreateCombo,	//构建文字样式COMBOX
			OperDestoryCombo,	//销毁文字样式COMBOX
			OperDropClose,		
			OperDropOPen		
		};
        
		//变量定义
		private EnumOper m_nOper;				//当前操作
		
		private int				m_nCurSel;				//当前选择操作
		private List<ZwTxtStyleComboInfo> m_recordList;					//记录列表
		private IntPtr			m_pExecCtx;				//命令Action[this] 指向
		public  IntPtr			m_comboObject;			//combox对象句柄
		public  IntPtr			m_comboProxy;			//combox代理对象
		/// <summary>
		/// This is independent of the m_bmpHandle of each entry; nothing here copies one into the
		/// other.
		/// </summary>
		public  IntPtr			m_hBitmap;				//预览图像
		public bool				m_bEnabled;				//是否被使能
		public bool				m_bFocused;				//是否被选中
		/// <summary>
		/// The constructor does not set this, so it is false until assigned.
		/// </summary>
		public bool				m_bIsEntryOther;		// 表示是从Entry里面传过来的所有字体对象
		public int				m_nIndex;				//对象引用
		/// <summary>
		/// Starts null; only setLBText or direct assignment changes it.
		/// </summary>
		public string			m_strLBText;			//当前文本列表内容

		//构造函数
		public ZwTxtStyleComboInfoCtx()
        {
            m_nOper			= EnumOper.OperDefault;	
			m_nCurSel		= -1;				
			m_recordList	= new List<ZwTxtStyleComboInfo>();
			m_pExecCtx		= IntPtr.Zero;
			m_comboObject	= IntPtr.Zero;
			m_comboProxy	= IntPtr.Zero;
			m_nIndex		= -1;
			m_bEnabled		= false;
			m_bFocused		= false;
		}
		/// <summary>
		/// Frees the stored handle when there is one; a zero pointer means setComboObject was never
		/// called.
		/// </summary>
		~ZwTxtStyleComboInfoCtx()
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
            return eCtxType.eTextStyleComboCtx;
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
			// Each call creates a new handle that replaces the previous value of m_comboObject,
			// and the finalizer frees only the last one.
			GCHandle gchCombo = GCHandle.Alloc(obj, GCHandleType.Normal);
			m_comboObject = (IntPtr)gchCombo;
		}
		public IntPtr comboObject()
		{
			return m_comboObject;
		}
		//重新返回ComboBox初始化数据
		public virtual void initComboBoxData()
		{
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
		public IntPtr getHBitmap()
		{
			return m_hBitmap;
		}
		public void setHBitmap(IntPtr pBmp)
		{
			m_hBitmap = pBmp;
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
			m_nCurSel	= nSel;
		}

		//记录列表对象
		public List<ZwTxtStyleComboInfo> Records
		{
			get
			{
				return	m_recordList;
			}
		}
		//成员函数和变量
		public string getLBText()
		{
			return m_strLBText;
		}
		public void setLBText(string str)
		{
			m_strLBText = str;
		}
	};
}
