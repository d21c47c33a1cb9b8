/*
 * Groups the identity, contact and credential fields of one activation request into a single
 * object that can be set through setters or the full constructor.
 */
namespace Module.Wallet.Models
{
    /// <summary>
    /// Request body for activating a DorveNor Pay (Bank DKI) e-money account; it is passed to
    /// IWalletService.DorvenorActivation.
    /// </summary>
    public class BankDKIActivationCommand
    {
        public BankDKIActivationCommand()
        {
        }

        /// <summary>
        /// Parameters end with password, hash, sid, otp, while Sid is declared before Hash among
        /// the properties, so positional callers must follow this parameter order. DateOfBirth
        /// stays a string and is not parsed.
        /// </summary>
        public BankDKIActivationCommand(string userId, string email, string firstName, string lastName, string placeOfBirth, string dateOfBirth, string password, string hash, string sid, string otp) : this()
        {
            UserId = userId;
            Email = email;
            FirstName = firstName;
            LastName = lastName;
            PlaceOfBirth = placeOfBirth;
            DateOfBirth = dateOfBirth;
            Password = password;
            Hash = hash;
            Sid = sid;
            Otp = otp;
        }

        public string UserId { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PlaceOfBirth { get; set; }
        public string DateOfBirth { get; set; }
        public string Password { get; set; }
        public string Sid { get; set; }
        public string Hash { get; set; }
        public string Otp { get; set; }
    }
}
