using System.Threading.Tasks;

namespace Ralbezo.DeviceUtility
{
    /*
     * OnTokenExpired callback invoked if token expired, user can do something to refresh token
     * 
     */
    public interface IRefreshTokenHandler
    {
        /// <summary>
        /// Called when the token has expired so the implementer can refresh it.
        /// </summary>
        Task OnTokenExpired();
    }
}
