/*
 * Asynchronous operations on the personal cloud storage, each resolving to the service's raw JSON
 * reply, or to bytes for a download. The string[] overloads send many paths in one batch request.
 * The NameValueCollection overloads treat each key as a source path and its value as the
 * destination.
 */
using Spring.Json;
using Spring.Social.Baidu.Api;
using System.Collections.Specialized;
using System.IO;
using System.Threading.Tasks;

namespace PelmeTor.Social.Baidu.Api
{
    public interface IFiles
    {
        Task<JsonObject> UploadAsync(Stream stream, string path, OverwriteOption overwrite);

        Task<byte[]> DownloadAsync(string path);

        Task<JsonObject> CreateAsync(string path);

        Task<JsonObject> GetQuotaInfo();

        Task<JsonObject> GetFileInfo(string path);

        Task<JsonObject> GetFileInfo(string[] path);

        Task<JsonObject> DeltaAsync(string cursor);

        Task<JsonObject> ListAsync(string path, string by, string order, string limit);

        Task<JsonObject> MoveAsync(string from, string to);

        Task<JsonObject> MoveAsync(NameValueCollection parameters);

        Task<JsonObject> CopyAsync(string from, string to);

        Task<JsonObject> CopyAsync(NameValueCollection parameters);

        Task<JsonObject> DeleteAsync(string path);

        Task<JsonObject> DeleteAsync(string[] path);

        Task<JsonObject> SearchAsync(string path, string keyword, bool searchAll = false);
    }
}
