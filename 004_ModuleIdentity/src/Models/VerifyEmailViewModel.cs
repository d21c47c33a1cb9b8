/*
 * Holds the single email address passed to IIdentityService.VerifyEmail.
 */
namespace Module.Identity.Models
{
    public class VerifyEmailViewModel
    {
        public string Email { get; set; }
    }
}
