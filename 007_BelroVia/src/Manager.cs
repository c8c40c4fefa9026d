/*
 * Wraps a ResourceManager over the embedded resource base "BelroVia.Properties.BelroVia" and keeps
 * one shared Manager. Callers get that instance from LoadResource or, after it, from Instance.
 * Instance stays null until LoadResource is given a non-null culture. String and object lookups
 * read a ResourceSet cached for the current culture. Icon lookups go through the ResourceManager
 * directly. After ReleaseAllResources, call SwitchCulture or set CurrentCulture before the next
 * string or object lookup.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Drawing;
using System.Reflection;

namespace BelroVia
{
    /// <summary>
    /// BelroVia资源管理器
    /// </summary>
    public class Manager
    {
        #region 静态字段
        /// <summary>
        /// 默认语言
        /// </summary>
        readonly static CultureInfo sDefaultCulture = CultureInfo.CurrentUICulture;

        /// <summary>
        /// 语言资源管理器单例
        /// </summary>
        static Manager sResManager = null;
        #endregion

        #region 实例字段
        /// <summary>
        /// 资源管理器
        /// </summary>
        ResourceManager m_resMgr;

        /// <summary>
        /// 当前语言
        /// </summary>
        CultureInfo m_usedCul;

        /// <summary>
        /// 当前语言资源集
        /// </summary>
        ResourceSet m_curResSet;
        #endregion

        #region 单例接口
        /// <summary>
        /// 返回资源管理器单例
        /// </summary>
        public static Manager Instance()
        {
            return sResManager;
        }

        /// <summary>
        /// 获取资源管理器单例
        /// </summary>
        /// <param name="destCul">目标语言 如果目标语言为<see langword="null" />，返回原有资源管理器或者如果原有资源管理器为空，返回 <see langword="null" /></param>
        /// <returns>读取后新的资源管理器,失败返回<see langword="null" />,如果新的资源管理器构造失败，返回原有资源管理器</returns>
        public static Manager LoadResource(CultureInfo destCul)
        {
            // A null culture leaves the singleton unchanged, so this returns null if nothing has
            // been built yet.
            if (null == destCul)
                return sResManager;

            // Example: a first call with zh-CN constructs the manager. A repeat with zh-CN reuses
            // the cached set. A call with en-US closes that set and loads en-US through
            // SwitchCulture.
            if (null == sResManager)
                sResManager = new Manager(destCul);
            else if (!sResManager.CurrentCulture.Equals(destCul))
                sResManager.SwitchCulture(destCul);

            return sResManager;
        }

        /// <summary>
        /// 构造一个resource
        /// </summary>
        /// <param name="reqCul">资源语言，默认系统语言</param>
        protected Manager(CultureInfo reqCul)
        {
            // GetType() is the runtime type, so a subclass defined elsewhere looks up the resource
            // base in its own assembly.
            Assembly assem = Assembly.GetAssembly(GetType());
            if (null == assem)
                throw new Exception("Assembly error!");
            // 资源管理器
            m_resMgr = new ResourceManager("BelroVia.Properties.BelroVia", assem);
            if (null == m_resMgr)
                throw new Exception("Fail to construct resource manager");

            // 处理为空情况下的默认语言
            if (null == reqCul)
                reqCul = sDefaultCulture;
            if (null == reqCul)
                throw new Exception("null CultureInfo");

            // 使用请求资源语言
            m_usedCul = reqCul;
            // With tryParents true, a culture without its own resources falls back through its
            // parent cultures.
            m_curResSet = m_resMgr.GetResourceSet(m_usedCul, true, true);
            if (null == m_curResSet)
                throw new Exception(string.Format("Language of culture \"{0}\" was not found!", m_usedCul.Name));
        }
        #endregion

        #region 属性
        /// <summary>
        /// 获取资源库/资源文件Key域名
        /// </summary>
        public string BaseName
        {
            get { return m_resMgr.BaseName; }
        }

        /// <summary>
        /// 当前使用的语言
        /// </summary>
        public CultureInfo CurrentCulture
        {
            get { return m_usedCul; }
            // Unlike LoadResource, this reloads even when the culture is unchanged, and a null
            // value selects the default culture.
            set { SwitchCulture(value); }
        }
        #endregion

        #region 方法

        /// <summary>
        /// 切换语言
        /// <para>此语言必须是资源集包含的语言</para>
        /// </summary>
        /// <param name="newCul">目标语言,默认系统语言</param>
        public void SwitchCulture(CultureInfo newCul)
        {
            // The default is the UI culture captured when the type was first initialized, not the
            // thread's culture at call time.
            if (null == newCul)
                newCul = sDefaultCulture;

            // The old set is closed before the reference is replaced, so its resources are
            // released.
            if (null != m_curResSet)
                m_curResSet.Close();
            // The culture is stored before the lookup, so the exception message names the culture
            // that was requested.
            m_usedCul = newCul;
            m_curResSet = m_resMgr.GetResourceSet(m_usedCul, true, true);
            if (null == m_curResSet)
                throw new Exception(string.Format("Language of culture \"{0}\" was not found!", m_usedCul.Name));
        }

        /// <summary>
        /// 获取字符串资源
        /// </summary>
        public string GetString(string resName)
        {
            // A null or empty name gives an empty string here, while GetObject gives null for the
            // same input.
            if (string.IsNullOrEmpty(resName))
                return string.Empty;
            return m_curResSet.GetString(resName);
        }

        /// <summary>
        /// 获取资源
        /// </summary>
        /// <param name="resName">资源ID/Name</param>
        /// <returns> 成功返回Resource,失败，返回null</returns>
        public object this[string resName]
        {
            get { return GetObject(resName); }
        }

        /// <summary>
        /// 获取资源
        /// </summary>
        /// <param name="resName">资源ID/Name</param>
        /// <returns> 成功返回Resource,失败，返回null</returns>
        public object GetObject(string resName)
        {
            if (string.IsNullOrEmpty(resName))
                return null;
            return m_curResSet.GetObject(resName);
        }
            
        /// <summary>
        /// 获取图标资源
        /// </summary>
        public Icon GetIco(string icoName)
        {
            if (string.IsNullOrEmpty(icoName))
                return null;

            // ResourceManager.GetObject(name) uses the thread's current UI culture, so icons don't
            // follow SwitchCulture.
            object tmp = m_resMgr.GetObject(icoName);
            if (null == tmp)
                return null;
            
            // The 'as' cast yields null when the named resource exists but is not an Icon, for
            // example a Bitmap.
            return tmp as Icon;
        }
        
        /// <summary>
        /// 释放所有资源
        /// </summary>
        public void ReleaseAllResources()
        {
            m_resMgr.ReleaseAllResources();
            // Clearing the cached set means string and object lookups depend on a later
            // SwitchCulture to load a set again.
            m_curResSet = null;
        }
        #endregion
    }
}
