/*
 * Pairs an email address with an ApplicationUser object; both properties are settable.
 */
using Module.Core.Models;

namespace Module.Identity.Models
{
    public class RegisterViewModel
    {
        public string Email { get; set; }
        public ApplicationUser User { get; set; }
    }
}
