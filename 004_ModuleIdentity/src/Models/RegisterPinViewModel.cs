/*
 * Groups the inputs for PIN registration: phone, PIN, first name and surname, an invitee referral
 * code, and the sid, hash and otp strings. IIdentityService.RegisterByPin accepts this model.
 */
using Module.Core.Models;

namespace Module.Identity.Models
{
    public class RegisterPinViewModel
    {
        public string Phone { get; set; }
        public string Pin { get; set; }
        public string InviteeReferralCode { get; set; }

        public string FirstName { get; set; }
        public string Surname { get; set; }

        public string Sid { get; set; }

        public string Hash { get; set; }
        public string Otp { get; set; }
    }
}
