using System.Runtime.CompilerServices;


namespace ZwRalbezoContract
{
    /// <summary>
    /// Provide services via paradigm of "alone appdomain"
    /// </summary>
    public interface IDynamicAppDomainService
    {
        /// <summary>
        /// To obtain configuration manager's instance.
        /// </summary>
        /// <param name="cfgFilePath">
        /// native toml config file path to read predefined setttings from, if empty string passed,
        /// default ../user/ralbezo.toml will be used.
        /// </param>
        /// <param name="ctx">global context passed by invoker.</param>
        /// <returns>Created configuration manager.</returns>
        IConfigManager Create(string cfgFilePath, GlobalConfigerContext ctx, string LanguageString);

        /// <returns>Preset configuration manager instanced by `Create`.</returns>
        IConfigManager Instance();

        /// <summary>
        /// To release specified configuration manager.
        /// </summary>
        void Release();
    }
}
