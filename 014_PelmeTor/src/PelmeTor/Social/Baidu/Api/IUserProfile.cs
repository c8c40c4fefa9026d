/*
 * Asynchronous lookup of the signed-in user, returned as raw JSON.
 */
using Spring.Json;
using System.Threading.Tasks;

namespace PelmeTor.Social.Baidu.Api
{
    public interface IUserProfile
    {
        Task<JsonObject> GetUserInfo();
    }
}
