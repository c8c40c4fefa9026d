/*
 * Describes the table-style combo box exchange. ZwTblStyleComboInfo carries one style name with a
 * preview bitmap handle. ZwTblStyleComboInfoCtx holds a list of those entries together with the
 * pending operation, the last selection, the current list-box text, enabled and focus flags and
 * native pointers. A caller sets the operation and reads or fills Records, and the context only
 * stores values. It ties a managed combo object to an IntPtr through a GCHandle that its finalizer
 * frees.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace nmZwExchangeData	
{
	//////////////////////////////////////////////////////////////////////////
	// 数据对象类
	public struct ZwTblStyleComboInfo
	{
        /// <summary>
        /// Because this is a struct, an element read from Records is a copy. Setters called on that
        /// copy do not change the list unless the value is stored back with Records[i] = item.
        /// </summary>
        public string           m_tblStyleName;
		public IntPtr			m_bmpHandle;		//模型预览的句柄

		public string tblStyleName()
		{
			return m_tblStyleName;
		}
		public void setTblStyleName(string sVal)
		{
			m_tblStyleName	= sVal;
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
	public class ZwTblStyleComboInfoCtx: ZwExchangeDataCtx
	{
        //数据交换执行对象
		public enum EnumOper
		{
			//公共执行方法
			OperDefault=0x00,
			OperCreateCombo,	//构建表格样式COMBOX
			OperDestoryCombo,	//销毁表格样式COMBOX
			OperDropClose,		
			OperDropOPen		
		};
        
		//变量定义
		private EnumOper		m_nOper;				//当前操作
		
		private int				m_nCurSel;				//当前选择操作
        private List<ZwTblStyleComboInfo> m_recordList;					//记录列表
		private IntPtr			m_pExecCtx;				//命令Action[this] 指向
		public  IntPtr			m_comboObject;			//combox对象句柄
		public  IntPtr			m_comboProxy;			//combox代理对象
		public bool				m_bEnabled;				//是否被使能
		public bool				m_bFocused;				//是否被选中
		public int				m_nIndex;				//对象引用
		/// <summary>
		/// The constructor does not set this, so it stays null until setLBText is called or the
		/// field is assigned directly.
		/// </summary>
		public string			m_strLBText;			//当前文本列表内容

		//构造函数
		public ZwTblStyleComboInfoCtx()
        {
            m_nOper         = EnumOper.OperDefault;	
			m_nCurSel       = -1;				
			m_recordList    = new List<ZwTblStyleComboInfo>();
			m_pExecCtx      = IntPtr.Zero;
			m_comboObject	= IntPtr.Zero;
			m_comboProxy	= IntPtr.Zero;
			m_nIndex		= -1;
			m_bEnabled		= false;
			m_bFocused		= false;
		}
		/// <summary>
		/// Runs only when a handle was stored. The IntPtr is converted back to its GCHandle and
		/// freed, which lets the combo object be collected.
		/// </summary>
		~ZwTblStyleComboInfoCtx()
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
            return eCtxType.eTableStyleComboCtx;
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
			// Each call allocates a fresh Normal handle and replaces m_comboObject, and the
			// finalizer frees only the last one stored.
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
		public List<ZwTblStyleComboInfo> Records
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
