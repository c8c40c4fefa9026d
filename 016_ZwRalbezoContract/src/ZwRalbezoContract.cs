using System;
using System.Collections.Generic;


namespace ZwRalbezoContract
{
    /// <summary>
    /// Receives one user-info string; GetUserInfoFieldSync takes its callback as a raw pointer
    /// instead of this delegate.
    /// </summary>
    public delegate void UserInfoCallback(string userinfo);

    /// <summary>
	/// The interface class to export settings for ralbezo pan.
	/// </summary>
	public interface IConfigManager
	{
        #region properties

        /// <summary>
        /// Get providers supported by current component.
        /// </summary>
        IList<string> Providers
        {
            // Names returned here are the values expected by ActiveProvider and
            // MakeSynchronizePair.
            get;
        }

        /// <summary>
        /// Get or set whether enable or disable Ralbezo supports.
        /// </summary>
        bool IsRalbezoEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Get or set whether sync system policies at login time for custom mode.
        /// </summary>
        bool SyncCustomSettings
        {
            get;
            set;
        }

        /// <summary>
        /// Get or set to activise a new provider or not.
        /// </summary>
        string ActiveProvider
        {
            // Assigning a value activates that provider; it should be one listed in Providers.
            get;
            set;
        }

        /// <summary>
        /// Tells whether user is required to input custom information to authorize.
        /// </summary>
        bool IsAuthorizationRequired
        {
            // When true, RequireAuthorization must be called with key text before user info is
            // available.
            get;
        }

        /// <summary>
        /// User information extracted from Authorization.
        /// </summary>
        Dictionary<string, string> AuthorizedUserInfo
        {
            // Filled from the authorization result; GetUserInfoField reads single entries from it.
            get;
        }

        /// <summary>
        /// Get interface to global context.
        /// </summary>
        GlobalConfigerContext GlobalContext
        {
            // The context the invoker passed to Create, carrying the install and
            // authorization-file paths.
            get;
        }

        /// <summary>
        /// Get or set the root path of sync list.
        /// </summary>
        string SyncRootPath
        {
            // Local folder that acts as the root of the sync list.
            get;
            set;
        }

        #endregion



        #region methods
        /// <summary>
        /// Set the extensions to ignore among sync list.
        /// </summary>
        /// <param name="bIgnore">specify if extensions specified will be ingored or not.</param>
        /// <param name="exts">ignored extensions in form as "*1;*2;*3" semicolon-splited.</param>
        void SetExtensions(bool bIgnore, string exts);

        /// <summary>
        /// Get a field from UserInfo dictionary using specified key.
        /// </summary>
        /// <param name="fieldName">key to the field value.</param>
        /// <returns></returns>
        string GetUserInfoField(string fieldName);

        /// <summary>
        /// Get a field from UserInfo dictionary using specified key.
        /// </summary>
        /// <param name="fieldName">key to the field value.</param>
        /// <param name="callback">pfn to retrieve result.</param>
        /// <returns></returns>
        void GetUserInfoFieldSync(string fieldName, IntPtr callback);

        /// <summary>
        /// Sweep all ralbezo-favored auto-runs.
        /// </summary>
        void SweepAutoRun();

        /// <summary>
        /// To give simple and clear instructions in prior that authorization is required.
        /// </summary>
        /// <param name="pub">public key in text format.</param>
        /// <param name="priv">private key in text format.</param>
        /// <returns>indicates if authorization's done.</returns>
        bool RequireAuthorization(string pub, string priv);

        /// <summary>
        /// To sync files between two providers.
        /// </summary>
        /// <param name="provider1">mounted spot at local computer.</param>
        /// <param name="provider2">mounted spot of even provider object.</param>
        void MakeSynchronizePair(string provider1, string provider2);

        /// <summary>
        /// Validates whether parent component is able to seal the settings or not.
        /// </summary>
        /// <returns>yes to ensure data consistent to local configuration.</returns>
		bool ValidateSettings();

        /// <summary>
        /// Save all applied modifications at local level.
        /// </summary>
        void SaveSettings();

        /// <summary>
        /// Revert recent applied configuration. If configuration states modified, may incur unsuccessful
        /// returning-back.
        /// </summary>
        void DiscardSettings();

        /// <summary>
        /// Get winapi error code decided by this instance.
        /// </summary>
        /// <returns></returns>
        int GetLastErrorCode();

        /// <summary>
        /// Log off current session.
        /// </summary>
        void Logoff();

        /// <summary>
        /// Takes the owner window as a 32-bit handle and returns the chosen cloud path as a string.
        /// </summary>
        string ShowCloudFolderBrowser(Int32 parentWnd, String rootPath, String rootName);
        #endregion
	}
}
