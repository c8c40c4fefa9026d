/*
 * Defines one shade-mode row made of a display name, a command string and an index, along with
 * shadeModeType, whose seven members carry fixed values from 0 to 6. ToString returns the name, so
 * code that formats a row gets that name, or null if it was never set.
 */
namespace nmZwExchangeData
{
    /// <summary>
    /// 阴影模式记录结构体
    /// </summary>
    public struct ZwShadeModeComboInfo
    {
        /// <summary>
        /// 阴影模式类型
        /// </summary>
        public enum shadeModeType
        {
            /// <summary>
            /// Values are explicit, so reordering the members does not change their numbers.
            /// </summary>
            e2dWireframe = 0,
            e3dWireframe = 1,
            eHide = 2,
            eFlat = 3,
            eGouraud = 4,
            eFlatEdges =5,
            eGouraudEdges=6
        };

        public string m_nameShadeMode;
        public string m_cmdShadeMode;
        /// <summary>
        /// This index is a plain int, separate from shadeModeType. Nothing in this struct ties the
        /// two together.
        /// </summary>
        public int m_nIndex;

        /// <summary>
        /// 获取阴影模式名
        /// </summary>
        public string shadeModeName()
        {
            return m_nameShadeMode;
        }

        /// <summary>
        /// 设置阴影模式名
        /// </summary>
        public void setShadeModeName(string sVal)
        {
            m_nameShadeMode = sVal;
        }

        /// <summary>
        /// 获取阴影模式的命令行
        /// </summary>
        public string cmdShadeMode()
        {
            return m_cmdShadeMode;
        }

        /// <summary>
        /// 设置阴影模式的命令行
        /// </summary>
        public void setCmdShadeMode(string sVal)
        {
            m_cmdShadeMode = sVal;
        }

        /// <summary>
        /// 获取当前索引
        /// </summary>
        public int index()
        {
            return m_nIndex;
        }

        /// <summary>
        /// 设置当前索引
        /// </summary>
        public void setIndex(int nIndex)
        {
            m_nIndex = nIndex;
        }

        /// <summary>
        /// 重写ToString函数
        /// </summary>
        public override string ToString()
        {
            return m_nameShadeMode;
        }

    }
}
