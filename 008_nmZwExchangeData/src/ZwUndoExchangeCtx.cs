/*
 * Carries the data exchanged for an undo or redo drop-down: a list of action names as strings, the
 * last selection, the pending operation, an enabled flag and a flag saying whether the list is the
 * redo list. It only stores these values for callers to set and read.
 */
using System.Collections.Generic;

namespace nmZwExchangeData	
{
	//增加数据控制类对象
	public class ZwUndoExchangeCtx: ZwExchangeDataCtx
	{
        //数据交换执行对象
		public enum EnumOper
		{
			//公共执行方法
			OperDefault=0x00,		//缺省什么事情都不做
			OperEnableStatusChanged,
			OperCreateUndoList,	//构建撤销下拉列表 数组加载
			OperDestoryUndoList,	//销毁撤销列表
			OperDropClose,			//下拉框被关闭
			OperDropOpen,			//下拉框被打开
			OperBtnClicked		//点击Undo按钮
		};
        
		//变量定义
		private EnumOper		m_nOper;				//当前操作
		
		private int				m_nCurSel;				//当前选择操作
		private List<string>	m_recordList;			//记录列表
		private bool			m_bEnable;				//是否被使能
		/// <summary>
		/// The constructor does not set this, so it is false until setIsRedo changes it, and being
		/// private nothing else can.
		/// </summary>
		private bool			m_bIsRedo;				//是否是Redo操作列表
		public override eCtxType ctxType()
        {
            return eCtxType.eUndoRedoCtx;
        }
		//构造函数
		public ZwUndoExchangeCtx()
        {
            m_nOper		= EnumOper.OperDefault;	
			// -1 means no entry has been selected yet.
			m_nCurSel	= -1;				
			m_recordList= new List<string>();
		}
		~ZwUndoExchangeCtx()
		{
		}
		//获得撤销记录操作
		public EnumOper undoOper()
		{
			return m_nOper;
		}
		public void setUndoOper(EnumOper eOper)
		{
			m_nOper	= eOper;			
		}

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
		public List<string> Records
		{
			get
			{
				return	m_recordList;
			}
		}
		//是否使能
		public bool isEnable()
		{
			return m_bEnable;
		}
		public void setEnable(bool bEnable)
		{
			m_bEnable = bEnable;
		}
		public bool isRedo()
		{
			return m_bIsRedo;
		}
		public void setIsRedo(bool bIsRedo)
		{
			m_bIsRedo = bIsRedo;
		}
	};
}
