/*
 * Input for IIdentityService's VerifyLoginPhone, VerifyDevice and VerifyIsNotRegisteredDevice: app
 * hash, phone and action type.
 */
namespace Module.Identity.Models
{
    public class VerifyDeviceViewModel
    {
        public string AppHash { get; set; }
        public string Phone { get; set; }
        public string ActionType { get; set; }
    }
}
