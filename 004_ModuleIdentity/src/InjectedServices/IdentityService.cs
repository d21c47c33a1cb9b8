/*
 * Each command joins BaseIdentityEndpoint with a path from UrlsConfig and serializes the view
 * model to JSON. It then posts through PostCommand or RequestOtp with an "x-requestid" header. In
 * both, a 400's body is parsed as a ValidationViewModel, while other failures, such as
 * authentication errors or server errors, propagate to the caller. The sign-in flow is separate.
 * CreateAuthorizationRequest builds the authorize address, GetTokenAsync exchanges the returned
 * code for tokens using the client credentials from settings, and CreateLogoutRequest builds the
 * logout address.
 */
using Module.Core;
using Module.Core.Config;
using Module.Core.Exceptions;
using Module.Core.Helpers;
using Module.Core.Models;
using Module.Core.Models.Security;
using Module.Core.Models.Token;
using Module.Core.Services.RequestProvider;
using Module.Core.Services.Settings;
using Module.Identity.Models;
using Module.Identity.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Module.Identity.InjectedServices
{
    /// <summary>
    /// Calls the identity server. Phone checks, SMS codes, registration and PIN reset are made
    /// signed out; ChangePin, UpgradeAccount, VerifyEmail and QueryUsers send the user's token.
    /// Commands return null on success and the server's validation on a bad request.
    /// </summary>
    public class IdentityService : IIdentityService
    {
        private readonly IRequestProvider _requestProvider;
        private readonly ISettingsService _settingsService;

        public IdentityService(IRequestProvider requestProvider, ISettingsService settingsService)
        {
            _requestProvider = requestProvider;
            _settingsService = settingsService;
        }

        public async Task<ValidationViewModel> RegisterByPin(RegisterPinViewModel viewmodel)
        {
            // An empty token means the request goes out with no Authorization header.
            return await PostCommand(UrlsConfig.IdentityOperations.RegisterByPin(), viewmodel, string.Empty);
        }

        public async Task<ValidationViewModel> UpgradeAccount(UpgradeAccountViewModel viewmodel)
        {
            // The token is read from settings at call time, so a refreshed token is picked up.
            return await PostCommand(UrlsConfig.IdentityOperations.UpgradeAccount(), viewmodel, _settingsService.AuthAccessToken);
        }

        public async Task<ValidationViewModel> VerifyEmail(VerifyEmailViewModel viewmodel)
        {
            return await PostCommand(UrlsConfig.IdentityOperations.VerifyEmail(), viewmodel, _settingsService.AuthAccessToken);
        }

        public async Task<ValidationViewModel> VerifyPhone(VerifyPhoneViewModel viewmodel)
        {
            return await PostCommand(UrlsConfig.IdentityOperations.VerifyPhone(), viewmodel, string.Empty);
        }

        public async Task<ValidationViewModel> VerifyLoginPhone(VerifyDeviceViewModel viewmodel)
        {
            // Verifying the login phone is done signed out, so no Authorization header is sent.
            return await PostCommand(UrlsConfig.IdentityOperations.VerifyLoginPhone(), viewmodel, string.Empty);
        }

        public async Task<(ValidationViewModel Error, OTPRequestViewModel Data)> VerifyDevice(VerifyDeviceViewModel viewmodel)
        {
            return await RequestOtp(UrlsConfig.IdentityOperations.VerifyDevice(), viewmodel);
        }

        public async Task<(ValidationViewModel Error, OTPRequestViewModel Data)> VerifyIsNotRegisteredDevice(VerifyDeviceViewModel viewmodel)
        {
            return await RequestOtp(UrlsConfig.IdentityOperations.VerifyIsNotRegisteredDevice(), viewmodel);
        }

        /// <summary>
        /// Unlike the other signed-in commands, the token comes from the caller, not from settings.
        /// </summary>
        public async Task<ValidationViewModel> ChangePin(ChangePinViewModel model, string token)
        {
            return await PostCommand(UrlsConfig.IdentityOperations.ChangePin(), model, token);
        }

        public async Task<(ValidationViewModel Error, OTPRequestViewModel Data)> ForgetPin(IssueResetPinViewModel model)
        {
            // This posts as a command, so the Data half of the result is always null. Only Error
            // tells failure from success.
            return (await PostCommand(UrlsConfig.IdentityOperations.ForgetPin(), model, string.Empty), null);
        }

        public async Task<List<User>> QueryUsers(UsersQueryViewModel vm)
        {
            string url = UriHelper.CombineUri(GlobalSetting.Instance.BaseIdentityEndpoint, UrlsConfig.IdentityOperations.QueryUsers());
            var content = new StringContent(JsonConvert.SerializeObject(vm));

            // There is no BadRequestException catch here, so a 400 throws to the caller. A new
            // request id is sent even for this query.
            return await _requestProvider.PostAsync<List<User>>(url, content, _settingsService.AuthAccessToken, "x-requestid");
        }

        /// <summary>
        /// The server answers with a code and an id token at the Callback address; the nonce
        /// binds that id token to this request.
        /// </summary>
        public string CreateAuthorizationRequest()
        {
            var authorizeRequest = new AuthorizeRequest(GlobalSetting.Instance.AuthorizeEndpoint);

            // The "N" format gives 32 hex digits with no hyphens, and a new nonce is made for each
            // request.
            var values = new Dictionary<string, string>
            {
                { "client_id", _settingsService.ClientId },
                { "response_type", "code id_token" },
                { "scope", "openid profile phone offline_access" },
                { "redirect_uri", GlobalSetting.Instance.Callback },
                { "nonce", Guid.NewGuid().ToString("N") }
            };

            return authorizeRequest.Create(values);
        }

        public async Task<UserToken> GetTokenAsync(string code)
        {
            // The code and callback are URL-encoded because the request provider sends this form
            // body unchanged. For example, "a+b/c" becomes "a%2Bb%2Fc".
            var data = $"grant_type=authorization_code&" +
                       $"code={WebUtility.UrlEncode(code)}&" +
                       $"redirect_uri={WebUtility.UrlEncode(GlobalSetting.Instance.Callback)}";

            // This uses the Basic-auth overload. A blank id or secret sends the token request with
            // no Authorization header.
            return await _requestProvider.PostAsync<UserToken>(GlobalSetting.Instance.TokenEndpoint, data,
                                                               _settingsService.ClientId, _settingsService.ClientSecret);
        }

        public string CreateLogoutRequest(string token)
        {
            // A null token gives an empty id_token_hint rather than throwing.
            return $"{GlobalSetting.Instance.LogoutEndpoint}?" +
                   $"id_token_hint={WebUtility.UrlEncode(token ?? string.Empty)}&" +
                   $"post_logout_redirect_uri={WebUtility.UrlEncode(GlobalSetting.Instance.LogoutCallback)}";
        }

        /// <summary>
        /// Asks the server to send an SMS code; the reply names the request (Sid) and the hash the
        /// code is checked against later.
        /// </summary>
        private async Task<(ValidationViewModel Error, OTPRequestViewModel Data)> RequestOtp(string path, VerifyDeviceViewModel viewmodel)
        {
            string url = UriHelper.CombineUri(GlobalSetting.Instance.BaseIdentityEndpoint, path);
            var content = new StringContent(JsonConvert.SerializeObject(viewmodel));

            // result stays null when the catch runs, so Data is null whenever Error is set.
            OTPRequestViewModel result = null;
            try
            {
                result = await _requestProvider.PostAsync<OTPRequestViewModel>(url, content, string.Empty, "x-requestid");
            }
            catch (BadRequestException e)
            {
                // e.Message is the 400 response body. If that body is not valid JSON,
                // DeserializeObject throws to the caller.
                return (JsonConvert.DeserializeObject<ValidationViewModel>(e.Message), result);
            }

            // On success, Error is null, and Data is null too if the server sent an empty body.
            return (null, result);
        }

        private async Task<ValidationViewModel> PostCommand(string path, object cmd, string token)
        {
            string url = UriHelper.CombineUri(GlobalSetting.Instance.BaseIdentityEndpoint, path);
            var content = new StringContent(JsonConvert.SerializeObject(cmd));

            try
            {
                // Any response body is discarded, because a command only needs the status.
                await _requestProvider.PostAsync(url, content, token, "x-requestid");
            }
            catch (BadRequestException e)
            {
                return JsonConvert.DeserializeObject<ValidationViewModel>(e.Message);
            }

            // Null means the command succeeded; callers test Error against null.
            return null;
        }
    }
}
