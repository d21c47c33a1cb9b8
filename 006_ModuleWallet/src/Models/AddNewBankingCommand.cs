/*
 * Request body for registering a user's bank account: the add-banking view model fills it, puts
 * the entered PIN in Key, and the wallet service posts it as JSON.
 */
#region

using Module.Core.Models.Base;
using Module.Core.Models.User;
using Module.Core.Validations;
using Module.Core.ViewModels;
using Newtonsoft.Json;

#endregion

namespace Module.Wallet.Models
{
    public class AddNewBankingCommand
    {
        public string Vendor { get; set; }
        public string UserId { get; set; }
        public string AccountNumber { get; set; }
        public string OwnerName { get; set; }
        public string Key { get; set; }
    }
}
