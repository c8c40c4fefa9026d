/*
 * Models the data exchanged with the layer combo box. ZwLayerInfo is one layer row: its on,
 * frozen, viewport-frozen and locked states are stored as four short flags, alongside a name, RGB
 * bytes and a modified mark. ZwLayerInfoCtx holds the list of rows with the selected index, the
 * pending operation, a display-text and index pair used for refresh, and the focus, enable and
 * drop-down states. Flag readers treat any value above zero as set, while the bool setters write
 * exactly 1 or 0. Rows are structs, so an edit goes through a copy that must be stored back into
 * Records, and the context pins the combo object with a GCHandle that its finalizer frees.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace nmZwExchangeData
{
    /// <summary>
    /// 图层记录数据结构体
    /// </summary>
    public struct ZwLayerInfo
    {
        /// <summary>
        /// Flags are shorts, so raw values can be stored through setLayerFlagN. A default row has
        /// every flag at 0, so all four state tests return false.
        /// </summary>
        public short nLayerFlag1, nLayerFlag2, nLayerFlag3, nLayerFlag4, nStringField;
        public bool bModified;
        public byte uCyvovelColorRed, uCyvovelColorGreen, uCyvovelColorBlue;
        public string sStringField;
        /// <summary>
        /// 图层状态是on还是off
        /// </summary>
        public bool isOn()
        {
            // Any positive value counts as set; 0 and negative values do not. For example,
            // setLayerFlag1(-1) makes isOn return false.
            return nLayerFlag1 > 0;
        }

        /// <summary>
        /// 图层状态是forzen还是thaw
        /// </summary>
        public bool isFrozen()
        {
            return nLayerFlag2 > 0;
        }

        /// <summary>
        /// 图层状态是当前视口forzen还是thaw
        /// </summary>
        public bool isCurVpForzen()
        {
            return nLayerFlag3 > 0;
        }

        /// <summary>
        /// 图层状态是locked还是unlocked
        /// </summary>
        public bool isLocked()
        {
            return nLayerFlag4 > 0;
        }

        /// <summary>
        /// 设置图层on or off状态
        /// </summary>
        public void setIsOff(bool bVal)
        {
            if (bVal)
                nLayerFlag1 = 1;
            else
                nLayerFlag1 = 0;
        }

        /// <summary>
        /// 设置图层forzen or thaw状态
        /// </summary>
        public void setIsFrozen(bool bVal)
        {
            // Writes exactly 1 or 0, so a raw 5 stored earlier through setLayerFlag2 is replaced
            // by 1. isFrozen gives the same answer for both values.
            if (bVal)
                nLayerFlag2 = 1;
            else
                nLayerFlag2 = 0;
        }

        /// <summary>
        /// 设置当前视口状态为forzen or thaw
        /// </summary>
        public void setIsCurVpFrozen(bool bVal)
        {
            if (bVal)
                nLayerFlag3 = 1;
            else
                nLayerFlag3 = 0;
        }

        /// <summary>
        /// 设置图层locked or unlocked状态
        /// </summary>
        public void setIsLocked(bool bVal)
        {
            if (bVal)
                nLayerFlag4 = 1;
            else
                nLayerFlag4 = 0;
        }

        /// <summary>
        /// 获取图层名
        /// </summary>
        public string name()
        {
            // The name is kept in sStringField. nStringField is a separate short with its own
            // accessors.
            return sStringField;
        }

        /// <summary>
        /// 设置图层名
        /// </summary>
        public void setName(string name)
        {
            sStringField = name;
        }

        /// <summary>
        /// 获取图层表标志位1
        /// </summary>
        public short layerFlag1()
        {
            // The raw accessors bypass the 1/0 normalisation of the bool setters, so any short can
            // be stored and read back unchanged.
            return nLayerFlag1;
        }

        /// <summary>
        /// 设置图层表标志位1
        /// </summary>
        public void setLayerFlag1(short nVal)
        {
            nLayerFlag1 = nVal;
        }

        /// <summary>
        /// 获取图层表标志位2
        /// </summary>
        public short layerFlag2()
        {
            return nLayerFlag2;
        }

        /// <summary>
        /// 设置图层表标志位2
        /// </summary>
        public void setLayerFlag2(short nVal)
        {
            nLayerFlag2 = nVal;
        }

        /// <summary>
        /// 获取图层表标志位3
        /// </summary>
        public short layerFlag3()
        {
            return nLayerFlag3;
        }

        /// <summary>
        /// 设置图层表标志位3
        /// </summary>
        public void setLayerFlag3(short nVal)
        {
            nLayerFlag3 = nVal;
        }

        /// <summary>
        /// 获取图层表标志位4
        /// </summary>
        public short layerFlag4()
        {
            return nLayerFlag4;
        }

        /// <summary>
        /// 设置图层表标志位4
        /// </summary>
        public void setLayerFlag4(short nVal)
        {
            nLayerFlag4 = nVal;
        }

        /// <summary>
        /// 是否为修改记录
        /// </summary>
        public bool isModified()
        {
            return bModified;
        }

        /// <summary>
        /// 设置修改记录
        /// </summary>
        public void setModified(bool isMod)
        {
            // Like every setter in this struct, this changes only the instance it is called on. A
            // row read from Records must be assigned back for the change to stay in the list.
            bModified = isMod;
        }

        public void setnStringField(short nVal)
        {
            nStringField = nVal;
        }

        public short getnStringField()
        {
            return nStringField;
        }
    };
    /// <summary>
    /// 图层数据交互上下文
    /// </summary>
    public class ZwLayerInfoCtx : ZwExchangeDataCtx
    {
        /// <summary>
        /// 操作类型
        /// </summary>
        public enum EnumOper
        {
            /// <summary>
            /// Values run from 0 to 5 in declaration order, so OperEscapeKeyDown is 5. Inserting a
            /// member shifts the number of every later one.
            /// </summary>
            OperDefault = 0,            //默认
            OperCreate,                 //创建
            OperDestory,                //销毁
            OperDropClose,              //收起下拉框
            OperDropOPen,               //弹开下拉框
            OperEscapeKeyDown           //键盘ESC键按下
        };

        /// <summary>
        /// m_LBText and m_nIndex are public, and the constructor does not set them. They therefore
        /// start as null and 0, not -1 as the selection does.
        /// </summary>
        public string m_LBText;              // 表栏中用于显示的文本内容刷新用

        public int m_nIndex;                 // ComboBox的索引与m_LBText字段一起用作刷新使用


       public string LBText()
        {
            return m_LBText;
        }

        public void setLBText(string str)
        {
            m_LBText = str;
        }

        public int getIndex()
        {
            return m_nIndex;
        }

        public void setIndex(int nIndex)
        {
            m_nIndex = nIndex;
        }

        public bool isEnable()
        {
            return m_isEnable;
        }

        public void setEnable(bool bEnable)
        {
            m_isEnable = bEnable;
        }        

        /// <summary>
        /// Tracks the drop-down state separately from the OperDropOPen/OperDropClose operation
        /// value. Setting the operation does not update this flag.
        /// </summary>
        public bool isDroped()
        {
            return m_bIsDroped;
        }

        public void setIsDropped(bool bDroped)
        {
            m_bIsDroped = bDroped;
        }

        /// <summary>
        /// 获取上下文类型
        /// </summary>
        public override eCtxType ctxType()
        {
            return eCtxType.eLayerComboCtx;
        }

        /// <summary>
        /// 构造
        /// </summary>
        public ZwLayerInfoCtx()
        {
            // The focus, enable and drop-down flags are left at their default value of false.
            m_nOper = EnumOper.OperDefault;     //初始化当前操作
            // -1 marks that nothing is selected. setCurSel stores any int without checking it
            // against count().
            m_nCurSel = -1;                     //初始化当前选项为无效值
            _recordList = new List<ZwLayerInfo>(); //初始化候选记录值
            m_pComboProxy = new IntPtr(0);      //初始化图层组合框代理对象为空指针
            m_LayerObject = new IntPtr(0);      //初始化图层组合框对象为空指针
        }

        /// <summary>
        /// 设置图层组合框对象
        /// </summary>
        public void setLayerObject(Object obj)
        {
            //使用GCHandle持有图层组合框对象，使C++代码通过它可以稳定的访问该对象
            GCHandle comboGCHandle = GCHandle.Alloc(obj, GCHandleType.Normal);
            // The Normal handle keeps obj alive until the finalizer frees it. The IntPtr form can
            // be passed outside managed code and cast back to GCHandle to reach the object.
            m_LayerObject = (IntPtr)comboGCHandle;
        }

        /// <summary>
        /// 获取图层组合框对象
        /// </summary>
        public IntPtr layerObject()
        {
            return m_LayerObject;
        }

        /// <summary>
        /// 析构
        /// </summary>
        ~ZwLayerInfoCtx()
        {
            // Only a nonzero pointer is freed, so a context that never received a layer object
            // finalizes without touching a handle.
            if (m_LayerObject != IntPtr.Zero)
            {
                ((GCHandle)m_LayerObject).Free();
                //手动强制执行GC回收,否则要么析构函数调不到，要么后续程序创建新的控件时会找不到新创建的控件对象
                System.GC.Collect();
            }
        }

        /// <summary>
        /// 设置组合框代理对象
        /// </summary>
        public void setComboProxy(IntPtr val)
        {
            m_pComboProxy = val;
        }

        /// <summary>
        /// 获取组合框代理对象指针
        /// </summary>
        public IntPtr comboProxy()
        {
            return m_pComboProxy;
        }

        /// <summary>
        /// 获取当前操作类型
        /// </summary>
        public EnumOper layerOper()
        {
            return m_nOper;
        }

        /// <summary>
        /// 设置当前操作类型
        /// </summary>
        public void setLayerOper(EnumOper eOper)
        {
            m_nOper = eOper;
        }

        /// <summary>
        /// 获取记录数
        /// </summary>
        public int count()
        {
            // Counts the same list that Records exposes, so additions made through Records show
            // here at once.
            return _recordList.Count;
        }

        /// <summary>
        /// 获取当前选项
        /// </summary>
        public int curSel()
        {
            return m_nCurSel;
        }

        /// <summary>
        /// 设置当前选项
        /// </summary>
        public void setCurSel(int nSel)
        {
            m_nCurSel = nSel;
        }

        /// <summary>
        /// 控件是否有焦点
        /// </summary>
        public bool isFocused()
        {
            return m_bFocus;
        }

        /// <summary>
        /// 设置控件焦点状态
        /// </summary>
        public void setFocused(bool bFoucs)
        {
            m_bFocus = bFoucs;
        }

        /// <summary>
        /// 获取记录
        /// </summary>
        public List<ZwLayerInfo> Records
        {
            // Returns the live list, not a copy, so callers change this context's rows directly.
            get { return _recordList; }
        }

        private EnumOper m_nOper;               // 操作类型

        private int m_nCurSel;                // 当前选项

        private List<ZwLayerInfo> _recordList;     // 记录列表

        private IntPtr m_pComboProxy;             // 控件对象地址

        public IntPtr m_LayerObject;           // 获取图层控件对象,注意用public修饰

        private bool m_bFocus;                // 控件焦点状态

        private bool m_isEnable;              // 控件的使能状态

        private bool m_bIsDroped;             // 下拉框收起或弹开
    };

} // namespace nmZwExchangeData
