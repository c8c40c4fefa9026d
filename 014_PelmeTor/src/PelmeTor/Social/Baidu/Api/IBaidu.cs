/*
 * Entry point of the API binding, exposing file operations and user-profile operations.
 */
using Spring.Social;

namespace PelmeTor.Social.Baidu.Api
{
    public interface IBaidu : IApiBinding
    {

        IFiles FilesOperations { get; }

        IUserProfile UserProfile { get; }

    }
}
