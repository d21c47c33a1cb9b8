using System.Threading.Tasks;
using Module.Core.Models.Token;

namespace Module.Core.Services.Infrastructure
{
    public interface IInfrastructureService
    {
        /// <summary>
        /// Reads an access token. Error is null and Claims holds its validity window when the token
        /// can be used; otherwise Error tells why not.
        /// </summary>
        Task<(string Error, AccessTokenClaims Claims)> GetIdentity(string accessToken);
    }
}
