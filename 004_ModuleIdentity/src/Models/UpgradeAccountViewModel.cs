/*
 * Collects the inputs for IIdentityService.UpgradeAccount: the target role, email and phone, an
 * inviter referral code, IC and TIN numbers with their image attachments, and a labelled address
 * with coordinates and a vehicle number.
 */
using Module.Core.Models;

namespace Module.Identity.Models
{
    public class UpgradeAccountViewModel
    {
        public string Role { get; set; }
        public string Email { get; set; }
        public string InviterReferralCode { get; set; }

        public string ICNumber { get; set; }
        public ImageBase ICAttachment { get; set; }
        public string TIN { get; set; }
        public ImageBase TINAttachment { get; set; }
        public string Phone { get; set; }
        public string LabelLocation { get; set; }
        public string Address { get; set; }
        /// <summary>
        /// Longitude and Latitude are plain doubles, not nullable, so a coordinate that is never
        /// set reads as 0 and cannot be told apart from a real zero.
        /// </summary>
        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public string VehicleNo { get; set; }
    }
}
