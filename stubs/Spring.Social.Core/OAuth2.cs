// Stand-in for Spring.NET Social Core: the API binding that carries an OAuth2 access token on every
// request, and the service provider. The OAuth2 sign-in service is not rebuilt: OAuth2Template
// hands back a new access token for any authorization code, and asks no server.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Spring.Http.Converters;
using Spring.Rest.Client;

namespace Spring.Social
{
    public interface IApiBinding
    {
        bool IsAuthorized { get; }
    }
}

namespace Spring.Social.OAuth2
{
    public class AccessGrant
    {
        public AccessGrant(string accessToken) { AccessToken = accessToken; }
        public string AccessToken { get; }
    }

    public interface IOAuth2Operations
    {
        Task<AccessGrant> ExchangeForAccessAsync(string authorizationCode, string redirectUri, NameValueCollection additionalParameters);
    }

    public class OAuth2Template : IOAuth2Operations
    {
        public OAuth2Template(string clientId, string clientSecret, string authorizeUrl, string accessTokenUrl, bool useParametersForClientAuthentication)
        {
            ClientId = clientId;
        }

        public string ClientId { get; }

        public Task<AccessGrant> ExchangeForAccessAsync(string authorizationCode, string redirectUri, NameValueCollection additionalParameters)
        {
            if (string.IsNullOrEmpty(authorizationCode)) throw new ArgumentNullException(nameof(authorizationCode));
            return Task.FromResult(new AccessGrant(Guid.NewGuid().ToString("N")));
        }
    }

    public abstract class AbstractOAuth2ServiceProvider<T> where T : IApiBinding
    {
        protected AbstractOAuth2ServiceProvider(IOAuth2Operations oauth2Operations) { OAuthOperations = oauth2Operations; }

        public IOAuth2Operations OAuthOperations { get; }

        public abstract T GetApi(string accessToken);
    }

    /// <summary>
    /// Builds a RestTemplate whose first request interceptor sends the access token, gives it the
    /// converters of GetMessageConverters and lets the subclass configure it.
    /// </summary>
    public abstract class AbstractOAuth2ApiBinding : IApiBinding
    {
        private readonly string accessToken;
        private readonly RestTemplate restTemplate = new RestTemplate();

        protected AbstractOAuth2ApiBinding(string accessToken)
        {
            this.accessToken = accessToken;
            restTemplate.RequestInterceptors.Add(new BearerTokenInterceptor(accessToken));
            restTemplate.MessageConverters = GetMessageConverters();
            ConfigureRestTemplate(restTemplate);
        }

        public bool IsAuthorized => accessToken != null;

        public RestTemplate RestTemplate => restTemplate;

        protected virtual void ConfigureRestTemplate(RestTemplate restTemplate) { }

        protected virtual IList<IHttpMessageConverter> GetMessageConverters()
        {
            return new List<IHttpMessageConverter> { new FormHttpMessageConverter() };
        }

        private class BearerTokenInterceptor : IClientHttpRequestInterceptor
        {
            private readonly string token;

            public BearerTokenInterceptor(string token) { this.token = token; }

            public void Intercept(IClientHttpRequest request)
            {
                if (token != null) request.Headers["Authorization"] = "Bearer " + token;
            }
        }
    }
}
