/*
 * Carries the data exchanged for a view-list combo box. ZwViewListInfo pairs a view name with a
 * 16-bit flag and shows its name through ToString. ZwViewListInfoCtx keeps the list of those
 * entries with the pending operation, the last selection, a current flag, list-box text, enabled
 * and focus flags and native pointers. Callers set the operation, including OperSelectChg, and
 * read or fill Records, while the context only stores values. A managed combo object can be tied
 * to an IntPtr through a GCHandle that the finalizer frees.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace nmZwExchangeData	
{
	public struct ZwViewListInfo
	{
		public string			m_strViewName;			//视图名称
		/// <summary>
		/// This is stored as Int16 while ViewFlag is int-based, so values are cast both ways;
		/// kLayoutNamed is 11, well within range.
		/// </summary>
		public Int16			m_nFlag;				//视图标志

		public string viewName()
		{
			return m_strViewName;
		}
		public void setViewName(string sVal)
		{
			m_strViewName	= sVal;
		}
		public Int16 getFlag()
		{
			return m_nFlag;
		}
		public void setFlag(Int16 nVal)
		{
			m_nFlag	= nVal;
		}
		//从父对象继承
		public override  string ToString() 
		{ 
			return m_strViewName; 
		} 
	}
	//////////////////////////////////////////////////////////////////////////
	//增加数据控制类对象
	public class ZwViewListInfoCtx: ZwExchangeDataCtx
	{
        //数据交换执行对象
		public enum EnumOper
		{
			//公共执行方法
			OperDefault=0x00,
			OperCreate,			//构建视图列表COMBOX
			OperDestory,		//销毁视图列表COMBOX
			OperDropClose,		
			OperDropOPen,
			OperSelectChg
		};
		public enum ViewFlag : int
		{
			kUndefine = -1,
			/// <summary>
			/// Following kUndefine = -1, kTop takes 0, so the numbers match
			/// ZwUCSExchangeCtx.ViewFlag from kTop 0 through kLayoutNamed 11.
			/// </summary>
			kTop,
			kBottom,
			kFront,
			kBack,
			kLeft,
			kRight,
			kWS,
			kES,
			kEN,
			kWN,
			kModelNamed,
			kLayoutNamed
		};
		//变量定义
		private EnumOper		m_nOper;				//当前操作
		
		private int				m_nCurSel;				//当前选择操作
		private List<ZwViewListInfo> m_recordList;				//记录列表
		private IntPtr			m_pExecCtx;				//命令Action[this] 指向
		public  IntPtr			m_comboObject;			//combox对象句柄
		public  IntPtr			m_comboProxy;			//combox代理对象
		/// <summary>
		/// This is separate from the m_nFlag of each list entry, and setFlag does not look it up in
		/// Records.
		/// </summary>
		public  Int16			m_nFlag;				//对应实体对象flag
		public bool				m_bEnabled;				//是否被使能
		public bool				m_bFocused;				//是否被选中
		public int				m_nIndex;				//对象引用
		public string			m_strLBText;			//当前文本列表内容

		//构造函数
		public ZwViewListInfoCtx()
        {
            m_nOper			= EnumOper.OperDefault;	
			m_nCurSel		= -1;				
			m_recordList	= new List<ZwViewListInfo>();
			m_pExecCtx		= IntPtr.Zero;
			m_comboObject	= IntPtr.Zero;
			m_comboProxy	= IntPtr.Zero;
			m_nIndex		= -1;
			m_bEnabled		= false;
			m_bFocused		= false;
		}
		/// <summary>
		/// Frees the handle only when setComboObject stored one.
		/// </summary>
		~ZwViewListInfoCtx()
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
            return eCtxType.eViewListCtx;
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
			// Each call allocates a new Normal handle and overwrites m_comboObject, so the
			// finalizer frees only the last handle.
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

		//2018年3月27日添加 返回ComboBox值
		public Int16 getFlag()
		{
			return m_nFlag;
		}
		public void setFlag(Int16 nVal)
		{
			m_nFlag = nVal;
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
		public List<ZwViewListInfo> Records
		{
			// Entries are structs, so an item read here is a copy; assign it back with Records[i]
			// = item after changing it.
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
