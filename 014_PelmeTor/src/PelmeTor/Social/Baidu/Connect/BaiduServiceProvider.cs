/*
 * Creates the OAuth2 flow against the Baidu authorize and token endpoints. It hands out
 * BaiduTemplate instances bound to an access token.
 */
using Ralbezo.DeviceUtility;
using PelmeTor.Social.Baidu.Api;
using PelmeTor.Social.Baidu.Api.Impl;
using Spring.Social.OAuth2;

namespace PelmeTor.Social.Baidu.Connect
{
    public class BaiduServiceProvider : AbstractOAuth2ServiceProvider<IBaidu>
    {
        public BaiduTemplate Api { get; private set; }

        public BaiduServiceProvider(string clientId, string clientSecret,IRefreshTokenHandler handler)
			: base(new OAuth2Template(clientId, clientSecret,
				"https://openapi.baidu.com/oauth/2.0/authorize",
"https://openapi.baidu.com/oauth/2.0/token",true))
		{
            _handler = handler;
            Api = null;
		}

        /// <summary>
        /// Creates a fresh BaiduTemplate on every call and keeps only the latest in Api, which
        /// stays null until the first call.
        /// </summary>
        public override IBaidu GetApi(string accessToken)
        {
            Api = new BaiduTemplate(accessToken);
            return Api;
        }

        private IRefreshTokenHandler _handler;
    }
}
