/*
 * Implements the Baidu API binding over Spring.NET's REST client, building each request URL by
 * hand. Each public operation checks its arguments and fills a NameValueCollection with method,
 * path and access_token. BuildUri turns that collection into an escaped query string and resolves
 * it against the host for normal, upload or download calls. Batch operations first serialize their
 * paths into {"list":[...]} JSON through BuildJsonPath. Every request goes through the instance's
 * own RestTemplate, which ConfigureRestTemplate gives the error handler, the converters and the
 * first interceptor of the template it receives.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Spring.Http;
using Spring.Http.Converters;
using Spring.Rest.Client;
using Spring.Social.OAuth2;
using Spring.Social.Baidu.Api;
using Ralbezo.DeviceUtility;
using Spring.Json;

namespace PelmeTor.Social.Baidu.Api.Impl
{
    public class BaiduTemplate : AbstractOAuth2ApiBinding, IBaidu, IFiles ,IUserProfile
    {
        #region constructure

        /// <summary>
        /// The token is kept here as well, because every request puts it into the query string
        /// itself.
        /// </summary>
        public BaiduTemplate(string accessToken)
            :base(accessToken)
        {
            this.m_accessToken = accessToken;
        }

        #endregion

        public enum OperationType 
        {
            Normal,
            Upload,
            Download
        }

        /// <summary>
        /// Both views return this same object, because the class implements IFiles and IUserProfile
        /// itself.
        /// </summary>
        public IFiles FilesOperations
        {
            get { return this; }
        }

        public IUserProfile UserProfile
        {
            get { return this; }
        }

        private string AccessToken
        {
            get { return m_accessToken; }
        }

        private Uri BuildUri(string path , NameValueCollection parameters , OperationType opType)
        {
            if (parameters == null )
                throw new Exception("Invalidate Argument!");
            StringBuilder sb = new StringBuilder();
            sb.Append(path);
            sb.Append("?");
            foreach (string key in parameters)
            {
                sb.Append(key);
                sb.Append("=");
                sb.Append(Uri.EscapeDataString(parameters[key] ?? string.Empty));
                sb.Append("&");
            }
            sb.Remove(sb.Length - 1 , 1);
            Uri baseUri = GetBaseAddress(opType);
            return new Uri(baseUri , sb.ToString() );
        }
        /// <summary>
        /// Serializes non-empty paths as {"list":[{"path":"/a"},{"path":"/b"}]}, skipping null or
        /// empty entries. Callers treat an empty-string result as nothing to send.
        /// </summary>
        private string BuildJsonPath(string[] path)
        {
            JsonArray paths = new JsonArray();
            foreach (var v in path)
            {
                if (string.IsNullOrEmpty(v))
                    continue;
                JsonObject obj = new JsonObject();
                obj.AddValue(BaiduUtility.s_sFilePath, new JsonValue(v));
                paths.AddValue(obj);
            }
            if (paths.IsNull)
                return string.Empty;
            JsonObject result = new JsonObject();
            result.AddValue(BaiduUtility.s_sList , paths);
            return result.ToString();
        }
        /// <summary>
        /// Each key is a source and its value the destination. Pairs are skipped when either side
        /// is empty or when both are equal by case-sensitive comparison. For example, "/a/x"→"/b/x"
        /// becomes {"list":[{"from":"/a/x","to":"/b/x"}]}.
        /// </summary>
        private string BuildJsonPath(NameValueCollection param)
        {
            JsonArray paths = new JsonArray();
            foreach (string v in param)
            {
                if (string.IsNullOrEmpty(v))
                    continue;
                string to = param[v];
                if (string.IsNullOrEmpty(to))
                    continue;
                if (v == to)
                    continue;
                JsonObject obj = new JsonObject();
                obj.AddValue(BaiduUtility.s_sFrom, new JsonValue(v));
                obj.AddValue(BaiduUtility.s_sTo, new JsonValue(to));
                paths.AddValue(obj);
            }
            if (paths.IsNull)
                return string.Empty;
            JsonObject result = new JsonObject();
            result.AddValue(BaiduUtility.s_sList, paths);
            return result.ToString();
        }
        /// <summary>
        /// Chooses the host for BuildUri. Uploads go to a separate host, while downloads share the
        /// normal one.
        /// </summary>
        private static Uri GetBaseAddress(OperationType opType)
        {
            switch (opType)
            {
                case OperationType.Normal:
                   return  c_normalUriBase;
                case OperationType.Download:
                    return  c_downloadUriBase;
                case OperationType.Upload:
                    return  c_uploadUriBase;
                default:
                    throw new Exception("No support!");
            }
        }

        public RestTemplate RestTemplate
        {
            get { return _restTemplate; }
        }

        /// <summary>
        /// Sets the base address from the operation kind recorded last, which is Normal until some
        /// operation sets it, and attaches BaiduErrorHandler. When the given template is not this
        /// instance's own, the method calls itself on its own template; in that call the Equals
        /// check holds, so the recursion ends. It then gives its own template the converters and
        /// copies the given template's first request interceptor. That requires the given template
        /// to carry at least one interceptor, or the index throws.
        /// </summary>
        protected override void ConfigureRestTemplate(RestTemplate restTemplate)
        {
            switch (s_operationType)
            {
                case OperationType.Normal:
                    restTemplate.BaseAddress = c_normalUriBase;
                    break;
                case OperationType.Upload:
                    restTemplate.BaseAddress = c_uploadUriBase;
                    break;
                case OperationType.Download:
                    restTemplate.BaseAddress = c_downloadUriBase;
                    break;
                default:
                    throw new Exception("No support!");
            }
            restTemplate.ErrorHandler = new BaiduErrorHandler();
            if (!RestTemplate.Equals(restTemplate))
            {
                ConfigureRestTemplate(RestTemplate);
                RestTemplate.MessageConverters = GetMessageConverters();
                RestTemplate.RequestInterceptors.Add(restTemplate.RequestInterceptors[0]);
            }
        }

        /// <summary>
        /// Registers JsonObjectDeserializer so replies stay untyped JsonObject trees. It appends
        /// the resource, string, byte-array and Baidu JSON converters after the base list. The
        /// byte-array converter is what lets DownloadAsync read byte[].
        /// </summary>
        protected override IList<IHttpMessageConverter> GetMessageConverters()
        {
            JsonMapper mapper = new JsonMapper();
            mapper.RegisterDeserializer(typeof(JsonObject), new JsonObjectDeserializer());

            IList<IHttpMessageConverter> baseList = base.GetMessageConverters();
            baseList.Add(new ResourceHttpMessageConverter());
            baseList.Add(new StringHttpMessageConverter());
            baseList.Add(new ByteArrayHttpMessageConverter());
            baseList.Add(new BaiduSpringJsonHttpMessageConverter(mapper));
            return baseList;
        }

        #region IUserProfile

        /// <summary>
        /// Uses an absolute URL on the OpenAPI host, so the PCS base addresses play no part here.
        /// The token is appended without escaping.
        /// </summary>
        public Task<JsonObject> GetUserInfo()
        {
            return RestTemplate.GetForObjectAsync<JsonObject>(
                new Uri("https://openapi.baidu.com/rest/2.0/passport/users/getLoggedInUser?access_token=" + AccessToken));
        }
        #endregion

        #region IFiles
        /// <summary>
        /// Only a FileStream is accepted, and it is wrapped as a resource under the body entry
        /// "file". OverwriteOption.Rename sends ondup=newcopy, and any other value sends
        /// ondup=overwrite. The URL is built against the upload host.
        /// </summary>
        public Task<JsonObject> UploadAsync(Stream stream ,string path , OverwriteOption overwrite)
        {
            if (stream == null || string.IsNullOrEmpty(path))
                throw new ArgumentNullException("The stream or the path is not available");
            FileStream fs = stream as FileStream;
            if (fs == null)
                throw new ArgumentNullException("The stream must a file stream");
            // Each operation records its kind in this field, but only ConfigureRestTemplate reads
            // it. BuildUri takes the kind as an explicit argument instead.
            s_operationType = OperationType.Upload;
           
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add(BaiduUtility.s_sMethod, "upload");
            parameters.Add(BaiduUtility.s_sFilePath, path);
            parameters.Add(BaiduUtility.s_sAccessToken, AccessToken);
            parameters.Add(BaiduUtility.s_sOnDup, OverwriteOption.Rename == overwrite ? "newcopy" : "overwrite");
            IDictionary<string, object> args = new Dictionary<string, object>();
            args.Add("file", new CommonStreamResource(fs));
            return RestTemplate.PostForObjectAsync<JsonObject>(BuildUri(BaiduUtility.s_sScopeFile, parameters ,OperationType.Upload), args);
        }

        /// <summary>
        /// Returns the raw file bytes through a GET against the download host.
        /// </summary>
        public Task<byte[]> DownloadAsync(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException();
            s_operationType = OperationType.Download;
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add(BaiduUtility.s_sMethod, "download");
            parameters.Add(BaiduUtility.s_sFilePath, path);
            parameters.Add(BaiduUtility.s_sAccessToken , AccessToken);
            return RestTemplate.GetForObjectAsync<byte[]>(BuildUri(BaiduUtility.s_sScopeFile , parameters ,OperationType.Download));
        }

        /// <summary>
        /// Creates a directory at the path by posting "mkdir" with an empty body.
        /// </summary>
        public Task<JsonObject> CreateAsync(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException();
            s_operationType = OperationType.Normal;
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add(BaiduUtility.s_sMethod, "mkdir");
            parameters.Add(BaiduUtility.s_sFilePath, path);
            parameters.Add(BaiduUtility.s_sAccessToken, AccessToken);
            return RestTemplate.PostForObjectAsync<JsonObject>(BuildUri(BaiduUtility.s_sScopeFile, parameters, OperationType.Normal) , null);
        }

        /// <summary>
        /// Queries the "quota" resource instead of "file" and needs no path.
        /// </summary>
        public Task<JsonObject> GetQuotaInfo()
        {
            s_operationType = OperationType.Normal;
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add(BaiduUtility.s_sMethod, "info");
            parameters.Add(BaiduUtility.s_sAccessToken, AccessToken);
            return RestTemplate.PostForObjectAsync<JsonObject>(BuildUri(BaiduUtility.s_sScopeQuota, parameters , OperationType.Normal), null);
        }

        /// <summary>
        /// A single-path lookup, where the path travels as the "path" query value over GET.
        /// </summary>
        public Task<JsonObject> GetFileInfo(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException();
            s_operationType = OperationType.Normal;
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add(BaiduUtility.s_sMethod, "meta");
            parameters.Add(BaiduUtility.s_sFilePath, path);
            parameters.Add(BaiduUtility.s_sAccessToken, AccessToken);
            return RestTemplate.GetForObjectAsync<JsonObject>(BuildUri(BaiduUtility.s_sScopeFile, parameters , OperationType.Normal));
        }

        /// <summary>
        /// A batch lookup, where the JSON list travels in the "param" query value over POST. When
        /// BuildJsonPath returns an empty string, the method returns null and sends no request.
        /// </summary>
        public Task<JsonObject> GetFileInfo(string[] path)
        {
            if (path == null || path.Length == 0)
                throw new ArgumentNullException();
            string posts = BuildJsonPath(path);
            if (string.IsNullOrEmpty(posts))
                return null;
            s_operationType = OperationType.Normal;
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add(BaiduUtility.s_sMethod, "meta");
            parameters.Add(BaiduUtility.s_sParam, posts);
            parameters.Add(BaiduUtility.s_sAccessToken, AccessToken);
            return RestTemplate.PostForObjectAsync<JsonObject>(BuildUri(BaiduUtility.s_sScopeFile, parameters , OperationType.Normal) , null );
        }

        /// <summary>
        /// A missing or empty cursor is sent as the literal text "null"; any other cursor is passed
        /// through unchanged.
        /// </summary>
        public Task<JsonObject> DeltaAsync(string cursor)
        {
            s_operationType = OperationType.Normal;
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add(BaiduUtility.s_sMethod, "diff");
            parameters.Add(BaiduUtility.s_sCursor, string.IsNullOrEmpty(cursor)? "null" : cursor);
            parameters.Add(BaiduUtility.s_sAccessToken, AccessToken);
            return RestTemplate.GetForObjectAsync<JsonObject>(BuildUri(BaiduUtility.s_sScopeFile, parameters, OperationType.Normal));
        }

        /// <summary>
        /// The by, order and limit keys are left out entirely when empty, and limit is passed
        /// through as an unparsed string.
        /// </summary>
        public Task<JsonObject> ListAsync(string path, string by, string order, string limit)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException();
            s_operationType = OperationType.Normal;
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add(BaiduUtility.s_sMethod, "list");
            parameters.Add(BaiduUtility.s_sFilePath, path);
            parameters.Add(BaiduUtility.s_sAccessToken, AccessToken);
            if (!string.IsNullOrEmpty(by))
                parameters.Add(BaiduUtility.s_sBy, by);
            if (!string.IsNullOrEmpty(order))
                parameters.Add(BaiduUtility.s_sOrder , order);
            if (!string.IsNullOrEmpty(limit))
                parameters.Add(BaiduUtility.s_sLimit, limit);
            return RestTemplate.GetForObjectAsync<JsonObject>(BuildUri(BaiduUtility.s_sScopeFile, parameters, OperationType.Normal));
        }

        /// <summary>
        /// Equal paths, compared ignoring case under the current culture, return null without a
        /// request. Empty arguments throw a plain Exception, not ArgumentNullException.
        /// </summary>
        public Task<JsonObject> CopyAsync(string from, string to)
        {
            if (string.IsNullOrEmpty(from) || string.IsNullOrEmpty(to))
                throw new Exception();
            if (from.Equals(to,StringComparison.CurrentCultureIgnoreCase))
                return null;
            s_operationType = OperationType.Normal;
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add(BaiduUtility.s_sMethod, "copy");
            parameters.Add(BaiduUtility.s_sFrom, from);
            parameters.Add(BaiduUtility.s_sTo, to);
            parameters.Add(BaiduUtility.s_sAccessToken, AccessToken);
            return RestTemplate.PostForObjectAsync<JsonObject>(BuildUri(BaiduUtility.s_sScopeFile, parameters, OperationType.Normal) , null);
        }

        /// <summary>
        /// The query holds only method and token; the {"list":[{"from","to"}]} JSON from
        /// BuildJsonPath goes as the POST body. The method returns null when no pair survives
        /// filtering.
        /// </summary>
        public Task<JsonObject> CopyAsync(NameValueCollection parameters)
        {
            if (parameters == null || parameters.Count == 0)
                throw new Exception();
            string posts = BuildJsonPath(parameters);
            if (string.IsNullOrEmpty(posts))
                return null;
            s_operationType = OperationType.Normal;
            NameValueCollection pt = new NameValueCollection();
            pt.Add(BaiduUtility.s_sMethod, "copy");
            pt.Add(BaiduUtility.s_sAccessToken, AccessToken);
            return this.RestTemplate.PostForObjectAsync<JsonObject>(BuildUri(BaiduUtility.s_sScopeFile, pt, OperationType.Normal), posts );
        }

        /// <summary>
        /// Follows the same rules as the single-pair CopyAsync, but with method "move".
        /// </summary>
        public Task<JsonObject> MoveAsync(string from, string to)
        {
            if (string.IsNullOrEmpty(from) || string.IsNullOrEmpty(to))
                throw new Exception();
            if (from.Equals(to, StringComparison.CurrentCultureIgnoreCase))
                return null;
            s_operationType = OperationType.Normal;
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add(BaiduUtility.s_sMethod, "move");
            parameters.Add(BaiduUtility.s_sFrom, from);
            parameters.Add(BaiduUtility.s_sTo, to);
            parameters.Add(BaiduUtility.s_sAccessToken, AccessToken);
            return RestTemplate.PostForObjectAsync<JsonObject>(BuildUri(BaiduUtility.s_sScopeFile, parameters, OperationType.Normal) , null);
        }

        /// <summary>
        /// Follows the same batch shape as CopyAsync(NameValueCollection): the JSON list goes in
        /// the body and null is returned when it is empty.
        /// </summary>
        public Task<JsonObject> MoveAsync(NameValueCollection parameters)
        {
            if (parameters == null || parameters.Count == 0)
                throw new Exception();
            string posts = BuildJsonPath(parameters);
            if (string.IsNullOrEmpty(posts))
                return null;
            s_operationType = OperationType.Normal;
            NameValueCollection pt = new NameValueCollection();
            pt.Add(BaiduUtility.s_sMethod, "move");
            pt.Add(BaiduUtility.s_sAccessToken, AccessToken);
            return this.RestTemplate.PostForObjectAsync<JsonObject>(BuildUri(BaiduUtility.s_sScopeFile, pt, OperationType.Normal), posts);
        }

        /// <summary>
        /// Deletes one path passed as a query value.
        /// </summary>
        public Task<JsonObject> DeleteAsync(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException();
            s_operationType = OperationType.Normal;
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add(BaiduUtility.s_sMethod, "delete");
            parameters.Add(BaiduUtility.s_sFilePath, path);
            parameters.Add(BaiduUtility.s_sAccessToken, AccessToken);
            return RestTemplate.PostForObjectAsync<JsonObject>(BuildUri(BaiduUtility.s_sScopeFile, parameters, OperationType.Normal), null );
        }

        /// <summary>
        /// Sends the JSON path list in the "param" query value, not the body. The method returns
        /// null when BuildJsonPath yields nothing.
        /// </summary>
        public Task<JsonObject> DeleteAsync(string[] path)
        {
            if (path == null || path.Length == 0)
                throw new ArgumentNullException();
            string posts = BuildJsonPath(path);
            if (string.IsNullOrEmpty(posts))
                return null;
            s_operationType = OperationType.Normal;
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add(BaiduUtility.s_sMethod, "delete");
            parameters.Add(BaiduUtility.s_sParam , posts);
            parameters.Add(BaiduUtility.s_sAccessToken, AccessToken);
            return this.RestTemplate.PostForObjectAsync<JsonObject>(BuildUri(BaiduUtility.s_sScopeFile, parameters, OperationType.Normal) , null );
        }
       
        /// <summary>
        /// The keyword goes under "wd" and the recursion flag under its own key, "re".
        /// </summary>
        public Task<JsonObject> SearchAsync(string path, string keyword, bool searchAll = false)
        {
            // Both the path and the keyword must be non-empty.
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(keyword))
                throw new ArgumentNullException();
            s_operationType = OperationType.Normal;
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add(BaiduUtility.s_sMethod, "search");
            parameters.Add(BaiduUtility.s_sFilePath, path);
            parameters.Add(BaiduUtility.s_sKeyword, keyword);
            parameters.Add("re", searchAll ? "0" : "1");
            parameters.Add(BaiduUtility.s_sAccessToken, AccessToken);
            return this.RestTemplate.PostForObjectAsync<JsonObject>(BuildUri(BaiduUtility.s_sScopeFile, parameters, OperationType.Normal), null );
        }
        #endregion

        #region fields

        /// <summary>
        /// Base addresses end in '/', so BuildUri's relative "file" or "quota" is appended instead
        /// of replacing the last segment.
        /// </summary>
        private static readonly Uri c_normalUriBase = new Uri("https://pcs.baidu.com/rest/2.0/pcs/");

        private static readonly Uri c_uploadUriBase = new Uri("https://c.pcs.baidu.com/rest/2.0/pcs/");

        private static readonly Uri c_downloadUriBase = new Uri("https://pcs.baidu.com/rest/2.0/pcs/");

        private string m_accessToken;

        private OperationType s_operationType;


        /// <summary>
        /// Initialized when the object is constructed and used by every request;
        /// ConfigureRestTemplate configures it.
        /// </summary>
        RestTemplate _restTemplate = new SyncRestTemplate();
        #endregion
    }
}
