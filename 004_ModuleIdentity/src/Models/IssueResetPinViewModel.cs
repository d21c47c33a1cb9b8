/*
 * Holds the phone, new PIN, hash, sid and token values that IIdentityService.ForgetPin takes to
 * start a PIN reset.
 */
using Module.Core.Models;

namespace Module.Identity.Models
{
    public class IssueResetPinViewModel
    {
        public string Phone { get; set; }
        public string NewPin { get; set; }
        public string Hash { get; set; }
        public string Sid { get; set; }
        public string Token { get; set; }
    }
}
