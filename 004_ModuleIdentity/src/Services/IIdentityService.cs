/*
 * Declares the identity operations: PIN registration, change and reset, account upgrade, and
 * email, phone and device checks. It also covers looking up users, building authorization and
 * logout requests, and exchanging a code for a token. Six methods return only a
 * ValidationViewModel. VerifyDevice, VerifyIsNotRegisteredDevice and ForgetPin return a named
 * tuple that pairs that result with OTP request data.
 */
using IdentityModel.Client;
using Module.Core.Models;
using Module.Core.Models.Security;
using Module.Core.Models.Token;
using Module.Identity.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Module.Identity.Services
{
    public interface IIdentityService
    {
        Task<ValidationViewModel> RegisterByPin(RegisterPinViewModel viewmodel);
        Task<ValidationViewModel> UpgradeAccount(UpgradeAccountViewModel viewmodel);
        Task<ValidationViewModel> VerifyEmail(VerifyEmailViewModel viewmodel);
        Task<ValidationViewModel> VerifyPhone(VerifyPhoneViewModel viewmodel);
        Task<ValidationViewModel> VerifyLoginPhone(VerifyDeviceViewModel viewmodel);
        /// <summary>
        /// Callers read the tuple's Error and Data fields separately, so both must be checked
        /// rather than one return value.
        /// </summary>
        Task<(ValidationViewModel Error, OTPRequestViewModel Data)> VerifyDevice(VerifyDeviceViewModel viewmodel);
        Task<(ValidationViewModel Error, OTPRequestViewModel Data)> VerifyIsNotRegisteredDevice(VerifyDeviceViewModel viewmodel);
        /// <summary>
        /// ChangePin is the only validation method that takes a token string alongside its model.
        /// </summary>
        Task<ValidationViewModel> ChangePin(ChangePinViewModel model, string token);
        Task<(ValidationViewModel Error, OTPRequestViewModel Data)> ForgetPin(IssueResetPinViewModel model);
        /// <summary>
        /// QueryUsers returns a plain list of users, not a validation result, so it has no error
        /// channel of its own.
        /// </summary>
        Task<List<Models.User>> QueryUsers(UsersQueryViewModel vm);

        /// <summary>
        /// CreateAuthorizationRequest and CreateLogoutRequest are synchronous and return a string.
        /// GetTokenAsync is asynchronous and turns a code into a UserToken.
        /// </summary>
        string CreateAuthorizationRequest();
        Task<UserToken> GetTokenAsync(string code);
        string CreateLogoutRequest(string token);
    }
}
