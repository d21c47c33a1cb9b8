/*
 * Carries the array of user ids that IIdentityService.QueryUsers looks up.
 */
namespace Module.Identity.Models
{
    public class UsersQueryViewModel
    {
        public string[] UserIds { get; set; }
    }
}
