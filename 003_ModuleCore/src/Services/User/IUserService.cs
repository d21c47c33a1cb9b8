/*
 * Contract for user calls: fetching UserInfo for a given token, getting a refreshed UserToken, and
 * a yes/no access-token check.
 */
using System.Threading.Tasks;
using Module.Core.Models.Token;
using Module.Core.Models.User;

namespace Module.Core.Services.User
{
    public interface IUserService
    {
        Task<UserInfo> GetUserInfoAsync(string authToken);
        Task<UserToken> GetRefreshTokenAsync();
        Task<bool> CheckAccessToken();
    }
}
