/*
 * Declares async lookups that take a token string: one MobileCollector by user id, and every
 * coverage subscription pickup view model.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using Module.Ordering.Models;

namespace Module.Ordering.Services
{
    public interface IMCService
    {
        Task<MobileCollector> GetMCInfoByUserIdAsync(string userId, string token);
        Task<IEnumerable<CoverageSubscriptionPickupViewModel>> GetCoverageSubscriptionPickupAsync(string token);
    }
}
