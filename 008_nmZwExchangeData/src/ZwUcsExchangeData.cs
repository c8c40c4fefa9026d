/*
 * Holds the data exchanged for a UCS combo box: a list of UCSInfo entries, the last selection, the
 * pending operation and an enabled flag, with no logic beyond getters and setters. UCSInfo and
 * ViewCoordInfo keep their style flags as plain ints, to be cast to or from the UCSFlag and
 * ViewFlag enums.
 */
using System.Collections.Generic;

namespace nmZwExchangeData	
{
	//////////////////////////////////////////////////////////////////////////
	public struct	UCSInfo
	{
		public string		szUcsName;			//默认名称
		public int			ucsFlag;				//风格
		/// <summary>
		/// Returning the name makes any list that displays items through ToString show the UCS
		/// name.
		/// </summary>
		public override  string ToString() 
		{ 
			return szUcsName; 
		} 
	}
    
	//////////////////////////////////////////////////////////////////////////
	public struct	ViewCoordInfo
	{
		public string	szViewCoordName;			//默认名称
		public int	viewFlag;						//风格
		public override  string ToString() 
		{ 
			return szViewCoordName; 
		} 
	}
	//增加数据控制类对象
	public class ZwUCSExchangeCtx: ZwExchangeDataCtx
	{
        //数据交换执行对象
		public enum EnumOper
		{
			//公共执行方法
			OperDefault=0x00,		//缺省什么事情都不做
			OperEnableStatusChanged,
			OperCreateUCSCombo,	//构建UCS下拉列表 数组加载
			OperDestoryUCSCombo,	//销毁UCS列表
			OperDropClose,			//下拉框被关闭
			OperDropOpen,			//下拉框被打开
			OperUpdateCurrent		//更新数据
		};
		public enum UCSFlag : int
		{
			/// <summary>
			/// kWorld starts at 0, so kTop is 1 and kPrevious is 9; -1 marks no defined UCS.
			/// </summary>
			kUndefine = -1,
            kWorld =0,
            kTop,
            kBottom,
            kFront,
            kBack,
            kLeft,
            kRight,
			kUnamed,
			kNamed,
			kPrevious
		};
		public enum ViewFlag : int
		{
			kUndefine = -1,
			kTop =0,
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
		private List<UCSInfo>	m_recordList;			//记录列表
		/// <summary>
		/// The constructor does not set this, so it is false until setEnable is called.
		/// </summary>
		private bool			m_bEnable;				//是否被使能
		public override eCtxType ctxType()
        {
            return eCtxType.eUCSComboCtx;
        }
		//构造函数
		public ZwUCSExchangeCtx()
        {
            m_nOper		= EnumOper.OperDefault;	
			m_nCurSel	= -1;				
			// The list starts empty, so count() returns 0 until entries are added through Records.
			m_recordList= new List<UCSInfo>();
		}
		~ZwUCSExchangeCtx()
		{
		}
		//获得UCS最新状态
		public EnumOper ucsOper()
		{
			return m_nOper;
		}
		public void setUCSOper(EnumOper eOper)
		{
			m_nOper	= eOper;			
		}
		//获得记录和选择信息
		public int curSel()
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
		public List<UCSInfo> Records
		{
			get
			{
				return	m_recordList;
			}
		}
		//Enable
		public bool isEnable()
		{
			return m_bEnable;
		}
		public void setEnable(bool bEnable)
		{
			m_bEnable = bEnable;
		}
	};
}
