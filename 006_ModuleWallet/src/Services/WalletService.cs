/*
 * Wraps the wallet backend's HTTP API. Each method builds an absolute URL by combining a
 * configured endpoint from GlobalSetting with a path from UrlsConfig.WalletOperations, then calls
 * the injected request provider with the caller's access token. Reads go through GetAsync and
 * return the deserialized model. Writes serialize a command to JSON and POST it (PUT for removal),
 * passing the x-requestid header name. Only BadRequestException is caught, and each write method
 * maps it to its own result: null, false, an empty string, or a ValidationViewModel parsed from
 * the exception message.
 */
#region

using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Module.Core;
using Module.Core.Config;
using Module.Core.Exceptions;
using Module.Core.Helpers;
using Module.Core.Services.RequestProvider;
using Module.Wallet.Models;
using Newtonsoft.Json;

#endregion

namespace Module.Wallet.Services
{
    public class WalletService : IWalletService
    {

        /// <summary>
        /// The only collaborator: every method hands the HTTP call, token handling and response
        /// deserialization to it.
        /// </summary>
        private readonly IRequestProvider _requestProvider;


        public WalletService(IRequestProvider requestProvider)
        {
            _requestProvider = requestProvider;
        }

        /// <summary>
        /// Reads all wallets for a user. id and area are only forwarded to the UrlsConfig path
        /// builder, and any exception from the provider reaches the caller unchanged.
        /// </summary>
        public async Task<IEnumerable<WalletViewModel>> GetWalletsById(string id, string area,string token)
        {
            var uri = UriHelper.CombineUri(GlobalSetting.Instance.WalletEndpoint, UrlsConfig.WalletOperations.GetWalletsByUserId(id, area));

            return await _requestProvider.GetAsync<IEnumerable<WalletViewModel>>(uri, token);
        }

        /// <summary>
        /// Same lookup as GetWalletsById, but the path targets the user's main wallet and a single
        /// model is deserialized.
        /// </summary>
        public async Task<WalletViewModel> GetMainWallet(string id, string area, string token)
        {
            var uri = UriHelper.CombineUri(GlobalSetting.Instance.WalletEndpoint, UrlsConfig.WalletOperations.GetMainWalletByUserId(id, area));

            return await _requestProvider.GetAsync<WalletViewModel>(uri, token);
        }

        /// <summary>
        /// Returns the parsed response when the post succeeds and null when the provider throws
        /// BadRequestException; every other exception type propagates.
        /// </summary>
        public async Task<FinnetActivationResponse> FinnetActivation(FinnetActivationCommand cmd, string token)
        {

            string    url     = UriHelper.CombineUri(GlobalSetting.Instance.BaseWalletEndpoint, UrlsConfig.WalletOperations.FinnetActivation());
            // Only the header name is passed here; the request provider decides how its value is
            // filled.
            string    header  = "x-requestid";
            // The whole command object becomes the body, so every public property of cmd is sent.
            var       content = new StringContent(JsonConvert.SerializeObject(cmd));
            
            FinnetActivationResponse result = null;
            try
            {
                result = await _requestProvider.PostAsync<FinnetActivationResponse>(url, content, token, header);
            }
            catch (BadRequestException e)
            {
                return null;
            }


            return result;
        }
        /// <summary>
        /// Uses the opposite convention to FinnetActivation: null means the post succeeded, while a
        /// BadRequestException is turned into a ValidationViewModel describing the failure.
        /// </summary>
        public async Task<Core.Models.ValidationViewModel> DorvenorActivation(BankDKIActivationCommand cmd, string token)
        {

            string    url     = UriHelper.CombineUri(GlobalSetting.Instance.BaseWalletEndpoint, UrlsConfig.WalletOperations.DorvenorActivation());
            string    header  = "x-requestid";
            var       content = new StringContent(JsonConvert.SerializeObject(cmd));
            
            try
            {
               await _requestProvider.PostAsync(url, content, token, header);
            }
            catch (BadRequestException e)
            {
                // The exception message is read as the JSON error body; if it is not valid JSON,
                // Newtonsoft throws and that exception escapes this method.
                return JsonConvert.DeserializeObject<Core.Models.ValidationViewModel>(e.Message);
            }


            return null;
        }
        /// <summary>
        /// Returns true once the post completes and false only for BadRequestException; other
        /// failures still throw.
        /// </summary>
        public async Task<bool> FinnetConfirmation(FinnetConfirmationCommand cmd, string token)
        {

            string    url     = UriHelper.CombineUri(GlobalSetting.Instance.BaseWalletEndpoint, UrlsConfig.WalletOperations.FinnetConfirmation());
            string    header  = "x-requestid";
            var       content = new StringContent(JsonConvert.SerializeObject(cmd));
            
            try
            {
                await _requestProvider.PostAsync(url, content, token, header);
            }
            catch (BadRequestException e)
            {
                return false;
            }

            return true;
        }
        public async Task<Transaction> GetTransactionDetailsById(string id, string token)
        {
            
            string    url     = UriHelper.CombineUri(GlobalSetting.Instance.WalletEndpoint, UrlsConfig.WalletOperations.GetTransactionDetailsById(id));
            return await _requestProvider.GetAsync<Transaction>(url, token);
        }

        /// <summary>
        /// Returns the response body read as a string.
        /// </summary>
        public async Task<string> RequestTopup(WalletTopupCommand cmd, string token)
        {
            string    url     = UriHelper.CombineUri(GlobalSetting.Instance.BaseWalletEndpoint, UrlsConfig.WalletOperations.RequestTopup());
            string    header  = "x-requestid";
            var       content = new StringContent(JsonConvert.SerializeObject(cmd));
            // This initial value is what a rejected request yields: when PostAsync throws, the
            // assignment never happens, so the catch returns this empty string.
            string response = "";
            try
            {
               response = await _requestProvider.PostAsync<string>(url, content, token, header);
            }
            catch (BadRequestException e)
            {
                return response;
            }


            return response;
        }

        public async Task<bool> RequestAuditTopup(WalletRequestTopupAuditCommand cmd, string token)
        {
            string    url     = UriHelper.CombineUri(GlobalSetting.Instance.BaseWalletEndpoint, UrlsConfig.WalletOperations.RequestAuditTopup());
            string    header  = "x-requestid";
            var       content = new StringContent(JsonConvert.SerializeObject(cmd));

            bool response = false;
            try
            {
                await _requestProvider.PostAsync(url, content, token, header);
                // Set only after the post has returned, so a BadRequestException leaves it false.
                response = true;
            }
            catch (BadRequestException e)
            {
                return response;
            }

            return response;
        }
        /// <summary>
        /// Null means success here, because result is never assigned. A BadRequestException is
        /// parsed into the returned validation model, the same way as in DorvenorActivation.
        /// </summary>
        public async Task<Core.Models.ValidationViewModel> RequestWithdrawal(WalletWithdrawalCommand cmd, string token)
        {
            string    url     = UriHelper.CombineUri(GlobalSetting.Instance.BaseWalletEndpoint, UrlsConfig.WalletOperations.RequestWithdrawal());
            string    header  = "x-requestid";
            var       content = new StringContent(JsonConvert.SerializeObject(cmd));
            
            Core.Models.ValidationViewModel result = null;
            try
            {
               await _requestProvider.PostAsync(url, content, token, header);
            }
            catch (BadRequestException e)
            {
                return JsonConvert.DeserializeObject<Core.Models.ValidationViewModel>(e.Message);
            }

            return result;
        }

        /// <summary>
        /// Lists the banks a user can choose from. AddBankingViewModel shows an alert and keeps no
        /// vendors when this returns an empty sequence.
        /// </summary>
        public async Task<IEnumerable<Vendor>> GetAllBankingVendors(string token)
        {
            
            string    url     = UriHelper.CombineUri(GlobalSetting.Instance.WalletEndpoint, UrlsConfig.WalletOperations.GetAllBankingVendors());
            return await _requestProvider.GetAsync<IEnumerable<Vendor>>(url, token);
        }

        /// <summary>
        /// Lists the accounts already saved for the user id; both banking list view models call
        /// this on every refresh.
        /// </summary>
        public async Task<IEnumerable<UserBanking>> GetAllUserBanking(string id, string token)
        {
            
            string    url     = UriHelper.CombineUri(GlobalSetting.Instance.WalletEndpoint, UrlsConfig.WalletOperations.GetAllUserBankingById(id));
            return await _requestProvider.GetAsync<IEnumerable<UserBanking>>(url, token);
        }
        /// <summary>
        /// Posts the new account, including the PIN that AddBankingViewModel stores in Key just
        /// before this call. On success the parsed response body is returned. The caller treats
        /// only a null result as success and otherwise shows its Message.
        /// </summary>
        public async Task<Core.Models.ValidationViewModel> AddNewUserBanking(AddNewBankingCommand cmd, string token)
        {
            string    url     = UriHelper.CombineUri(GlobalSetting.Instance.BaseWalletEndpoint, UrlsConfig.WalletOperations.AddNewUserBanking());
            string    header  = "x-requestid";
            var       content = new StringContent(JsonConvert.SerializeObject(cmd));
            
            Core.Models.ValidationViewModel result = null;
            try
            {
               result = await _requestProvider.PostAsync<Core.Models.ValidationViewModel>(url, content, token, header);
            }
            catch (BadRequestException e)
            {
               return JsonConvert.DeserializeObject<Core.Models.ValidationViewModel>(e.Message);
            }

            return result;
        }


        /// <summary>
        /// Removal is sent with PUT instead of POST, with the same error handling as
        /// AddNewUserBanking. BankingListViewModel counts a null result as success.
        /// </summary>
        public async Task<Core.Models.ValidationViewModel> RemoveUserBanking(RemoveBankingCommand cmd, string token)
        {
            string    url     = UriHelper.CombineUri(GlobalSetting.Instance.BaseWalletEndpoint, UrlsConfig.WalletOperations.RemoveUserBanking());
            string    header  = "x-requestid";
            var       content = new StringContent(JsonConvert.SerializeObject(cmd));
            
            Core.Models.ValidationViewModel result = null;
            try
            {
               result = await _requestProvider.PutAsync<Core.Models.ValidationViewModel>(url, content, token, header);
            }
            catch (BadRequestException e)
            {
               return JsonConvert.DeserializeObject<Core.Models.ValidationViewModel>(e.Message);
            }

            return result;
        }

        /// <summary>
        /// Unlike the other reads, this path is combined with BaseWalletEndpoint rather than
        /// WalletEndpoint.
        /// </summary>
        public async Task<IEnumerable<Transaction>> GetWalletHistory(string id, string token)
        {
            string    url     = UriHelper.CombineUri(GlobalSetting.Instance.BaseWalletEndpoint, UrlsConfig.WalletOperations.GetWalletHistory(id));
            return await _requestProvider.GetAsync<IEnumerable<Transaction>>(url, token);
        }

        public async Task<WalletViewModel> GetCompanyWallet(string id, string token)
        {
            string    url     = UriHelper.CombineUri(GlobalSetting.Instance.WalletEndpoint, UrlsConfig.WalletOperations.GetCompanyWalletByUserId(id));
            return await _requestProvider.GetAsync<WalletViewModel>(url, token);
        }
    }
}
