using System;
using System.IO;
using System.Net;
using System.Text;
using Spring.Http;
using Spring.Json;
using Spring.Rest.Client;

namespace PelmeTor.Social.Baidu.Api.Impl
{
    /// <summary>
    /// Turns an error reply of the drive service (HTTP status 400 or more, with a JSON body such as
    /// {"error_code":31066,"error_msg":"file does not exist"}) into a BaiduApiException.
    /// </summary>
    public class BaiduErrorHandler : IResponseErrorHandler
    {
        public bool HasError(Uri requestUri, HttpMethod requestMethod, IClientHttpResponse response)
        {
            return (int)response.StatusCode >= 400;
        }

        public void HandleError(Uri requestUri, HttpMethod requestMethod, IClientHttpResponse response)
        {
            string body = new StreamReader(response.Body, Encoding.UTF8).ReadToEnd();
            long code = 0;
            string message = response.StatusDescription;
            try
            {
                var error = JsonValue.Parse(body) as JsonObject;
                code = error?.GetValue("error_code")?.GetValue<long>() ?? 0;
                message = error?.GetValue("error_msg")?.GetValue<string>() ?? message;
            }
            catch (Exception)
            {
                // A body that is not JSON keeps the HTTP status text as the message.
            }
            throw new BaiduApiException(response.StatusCode, code, message);
        }
    }

    /// <summary>An error answered by the drive service.</summary>
    public class BaiduApiException : RestClientException
    {
        public BaiduApiException(HttpStatusCode statusCode, long errorCode, string errorMessage)
            : base(string.Format("Baidu error {0} (HTTP {1}): {2}", errorCode, (int)statusCode, errorMessage))
        {
            StatusCode = statusCode;
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }

        public HttpStatusCode StatusCode { get; }
        public long ErrorCode { get; }
        public string ErrorMessage { get; }
    }
}
