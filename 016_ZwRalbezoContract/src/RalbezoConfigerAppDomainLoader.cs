/*
 * Runs the configuration manager in a separate AppDomain. On the first Load it creates the domain,
 * locates ZwRalbezoConfiger.dll next to this assembly, instantiates its DynamicAppDomainService
 * there and keeps the result as IDynamicAppDomainService. Later Load calls reuse that domain and
 * service and only call Create. Any failure or exception yields null. Unload releases the service,
 * unloads the domain and clears both fields, so the next Load starts over.
 */
using System;
using System.Reflection;
using System.IO;

namespace ZwRalbezoContract
{
    public class RalbezoConfigerAppDomainLoader
    {
        public IConfigManager Load(string cfgFilePath, GlobalConfigerContext ctx, string LanguageString)
        {
            IConfigManager retVal = null;
            try
            {  
                if (null == m_appDomain)
                {
                    // create domain
                    m_appDomain = AppDomain.CreateDomain("RalbezoConfigerApp", AppDomain.CurrentDomain.Evidence);
                    if (null == m_appDomain)
                    {
                        return null;
                    }

                    string dllLocation = Assembly.GetExecutingAssembly().Location;
                    if ( String.IsNullOrEmpty(dllLocation) )
                    {
                        return null;
                    }
                    // The directory's trailing backslashes are trimmed before one separator and
                    // the file name are added, e.g. "C:\lib" becomes
                    // "C:\lib\ZwRalbezoConfiger.dll".
                    dllLocation = Path.GetDirectoryName(dllLocation).Trim(new char[] {'\\'});
                    dllLocation += Path.DirectorySeparatorChar + "ZwRalbezoConfiger.dll";

                    if (!File.Exists(dllLocation))
                    {
                        return null;
                    }

                    // create the domain service object
                    object pService = m_appDomain.CreateInstanceFromAndUnwrap(
                        dllLocation,
                        "ZwRalbezoConfiger.DynamicAppDomainService");

                    if (null == pService)
                    {
                        m_appDomain = null;
                        return null;
                    }

                    // Yields null if the returned object does not implement the interface, in
                    // which case the new domain is unloaded.
                    m_service = pService as IDynamicAppDomainService;
                    if (null == m_service)
                    {
                        pService = null;
                        AppDomain.Unload(m_appDomain);
                        m_appDomain = null;
                        return null;
                    }
                }
                

                // validate
                if (null == m_service)
                {
                    // Reached when a domain exists from an earlier call but no service was
                    // obtained for it.
                    return null;
                }

                // create
                
                retVal = m_service.Create(cfgFilePath, ctx, LanguageString);
            }
            catch (Exception)
            {
                // Any exception, including one thrown by Create, is reported only as a null
                // result.
                return null;
            }

            return retVal;
        }

        public void Unload()
        {
            try
            {
            // Release is called before the domain is unloaded, while the service is still
            // reachable.
            m_service?.Release();
            m_service = null;

            if (m_appDomain != null)
                AppDomain.Unload(m_appDomain);
            m_appDomain = null;

            System.GC.Collect();
            }
            catch(Exception)
            {
                // If any step throws, both references are still dropped so that Load creates
                // everything again.
                m_service = null;
                m_appDomain = null;
            }
        }

        public RalbezoConfigerAppDomainLoader()
        {
            
        }

        private AppDomain m_appDomain;
        private IDynamicAppDomainService m_service;
    }
}
