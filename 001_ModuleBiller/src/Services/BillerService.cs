/*
 * Wraps the wallet backend's biller endpoints for prepaid and postpaid bills. Each method combines
 * a base address from GlobalSetting with a relative path from UrlsConfig.BillerOperations and
 * calls IRequestProvider with the caller's token. Lookups GET from WalletEndpoint. Payments, and
 * the prepaid electricity details call, POST a JSON-serialized command to BaseWalletEndpoint and
 * pass "x-requestid" as the last argument. Methods that catch BadRequestException parse its
 * Message into a ValidationViewModel and report null validation on success; the plain lookups
 * catch nothing, so their errors reach the caller.
 */
using Module.Biller.Models;
using Module.Core;
using Module.Core.Config;
using Module.Core.Exceptions;
using Module.Core.Helpers;
using Module.Core.Models;
using Module.Core.Services.RequestProvider;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Module.Biller.Services
{
    /// <summary>
    /// Holds no state beyond the injected request provider; each method makes exactly one request
    /// through it.
    /// </summary>
    public class BillerService : IBillerService
    {
        #region Components
        /// <summary>
        /// The constructor stores whatever it is given, and every method dereferences this field.
        /// </summary>
        private readonly IRequestProvider _requestProvider;
        #endregion //Components

        #region Constructors
        public BillerService(IRequestProvider requestProvider)
        {
            _requestProvider = requestProvider;
        }
        #endregion //Constructors

        #region Methods
        //Credit Mobile
        public async Task<BillerCompanyViewModel> GetPrepaidBillerByProduct(string product, string vendor, string token)
        {
            // Returns the prepaid credit company and its items for a product and vendor; nothing
            // is caught, so any exception from GetAsync reaches the caller.
            var uri = UriHelper.CombineUri(GlobalSetting.Instance.WalletEndpoint, UrlsConfig.BillerOperations.GetPrepaidCreditByProduct(product, vendor));
            return await _requestProvider.GetAsync<BillerCompanyViewModel>(uri, token);
        }
        //Internet Mobile
        public async Task<BillerCompanyViewModel> GetPrepaidInternetByProduct(string product, string vendor, string token)
        {
            // Same as GetPrepaidBillerByProduct, but the path comes from the internet builder in
            // UrlsConfig.
            var uri = UriHelper.CombineUri(GlobalSetting.Instance.WalletEndpoint, UrlsConfig.BillerOperations.GetPrepaidInternetByProduct(product, vendor));
            return await _requestProvider.GetAsync<BillerCompanyViewModel>(uri, token);
        }
        public async Task<ValidationViewModel> PayPrepaidMobileBill(RequestPrepaidMobilePaymentCommand cmd, string token)
        {
            // Payments use BaseWalletEndpoint while lookups use WalletEndpoint; a new endpoint has
            // to pick the matching base.
            var uri = UriHelper.CombineUri(GlobalSetting.Instance.BaseWalletEndpoint, UrlsConfig.BillerOperations.PayPrepaidMobile());
            // Newtonsoft's default settings write property names exactly as declared on the
            // command class.
            var content = new StringContent(JsonConvert.SerializeObject(cmd));
            try
            {
                // Any response body is ignored. Reaching the end of the try block without an
                // exception is what counts as success.
                await _requestProvider.PostAsync(uri, content, token, "x-requestid");
            }
            catch (BadRequestException ex)
            {
                // The exception Message is expected to hold the validation JSON; if it is not
                // valid JSON, the Newtonsoft exception escapes this method.
                return JsonConvert.DeserializeObject<ValidationViewModel>(ex.Message);
            }

            // Null means no validation errors, and callers have to treat it as success.
            return null;
        }
        /// <summary>
        /// Returns (items, validation). After a caught bad request, items is null and validation is
        /// set; on success, validation is null. This order is the reverse of the two electricity
        /// tuple methods below.
        /// </summary>
        public async Task<(IEnumerable<BillerItemViewModel>, ValidationViewModel)> GetPrepaidElectricity(string customerNo, string vendor, string token)
        {
            var uri = UriHelper.CombineUri(GlobalSetting.Instance.WalletEndpoint, UrlsConfig.BillerOperations.GetPrepaidElectricity(customerNo, vendor));
            // Declared before the try block so the catch block can return it, still null, beside
            // the validation.
            IEnumerable<BillerItemViewModel> result = null;
            try
            {
                // Exceptions other than BadRequestException are not caught and propagate.
                result = await _requestProvider.GetAsync<IEnumerable<BillerItemViewModel>>(uri, token);
            }
            catch (BadRequestException ex)
            {
                var validation = JsonConvert.DeserializeObject<ValidationViewModel>(ex.Message);
                return (result, validation);
            }

            return (result, null);
        }
        /// <summary>
        /// Returns (validation, receipt). After a caught bad request, the receipt is null; on
        /// success, validation is null and the receipt comes from the response.
        /// </summary>
        public async Task<(ValidationViewModel, PLNPrepaidResponseViewModel)> PayPrepaidElectricityBill(
            RequestPrepaidElectricityPaymentCommand cmd, string token)
        {
            var uri = UriHelper.CombineUri(GlobalSetting.Instance.BaseWalletEndpoint, UrlsConfig.BillerOperations.PayPrepaidElectricity());
            var content = new StringContent(JsonConvert.SerializeObject(cmd));

            PLNPrepaidResponseViewModel result = null;
            try
            {
                // Unlike the other payment calls, this one deserializes the response into a
                // PLNPrepaidResponseViewModel, which carries Token and KWh.
                result = await _requestProvider.PostAsync<PLNPrepaidResponseViewModel>(uri, content, token, "x-requestid");
            }
            catch (BadRequestException ex)
            {
                var validation = JsonConvert.DeserializeObject<ValidationViewModel>(ex.Message);
                return (validation, result);
            }

            return (null, result);
        }
        public async Task<(ValidationViewModel, PLNPrepaidResponseViewModel)> GetPrepaidElectricityDetails(
            RequestPrepaidElectricityDetailsCommand cmd, string token)
        {
            // A lookup by transaction id that still POSTs a command to BaseWalletEndpoint; it
            // returns the same receipt type and (validation, receipt) order as the payment.
            var uri = UriHelper.CombineUri(GlobalSetting.Instance.BaseWalletEndpoint, UrlsConfig.BillerOperations.GetPrepaidElectricityDetails());
            var content = new StringContent(JsonConvert.SerializeObject(cmd));
            PLNPrepaidResponseViewModel result = null;
            try
            {
                result = await _requestProvider.PostAsync<PLNPrepaidResponseViewModel>(uri, content, token, "x-requestid");
            }
            catch (BadRequestException ex)
            {
                var validation = JsonConvert.DeserializeObject<ValidationViewModel>(ex.Message);
                return (validation, result);
            }

            return (null, result);
        }
        public async Task<PostpaidViewModel> GetPostpaidElectricityBill(string customerNo, string vendor, string token)
        {
            // GET with customer number and vendor built into the URL; there is no
            // BadRequestException handling, so backend errors surface as exceptions.
            var uri = UriHelper.CombineUri(GlobalSetting.Instance.WalletEndpoint, UrlsConfig.BillerOperations.GetPostpaidElectricity(customerNo, vendor));
            return await _requestProvider.GetAsync<PostpaidViewModel>(uri, token);
        }
        public async Task<PostpaidViewModel> GetPostpaidTelkomBill(string customerNo, string vendor, string token)
        {
            // Same pattern as the electricity bill lookup, built from the Telkom path.
            var uri = UriHelper.CombineUri(GlobalSetting.Instance.WalletEndpoint,UrlsConfig.BillerOperations.GetPostpaidTelkom(customerNo, vendor));
            return await _requestProvider.GetAsync<PostpaidViewModel>(uri, token);
        }
        public async Task<ValidationViewModel> PayPostpaidElectricityBill(RequestPostpaidElectricityPaymentCommand cmd, string token)
        {
            // Returns null on success or the parsed validation after a caught bad request, like
            // every other pay method here.
            var uri = UriHelper.CombineUri(GlobalSetting.Instance.BaseWalletEndpoint, UrlsConfig.BillerOperations.PayPostpaidElectricity());
            var content = new StringContent(JsonConvert.SerializeObject(cmd));

            try
            {
                await _requestProvider.PostAsync(uri, content, token, "x-requestid");
            }
            catch (BadRequestException ex)
            {
                return JsonConvert.DeserializeObject<ValidationViewModel>(ex.Message);
            }

            return null;
        }

        public async Task<ValidationViewModel> PayPostpaidTelkomBill(RequestPostpaidTelkomPaymentCommand cmd, string token)
        {
            // Differs from PayPostpaidElectricityBill only in the endpoint and command type.
            var uri = UriHelper.CombineUri(GlobalSetting.Instance.BaseWalletEndpoint, UrlsConfig.BillerOperations.PayPostpaidTelkom());
            var content = new StringContent(JsonConvert.SerializeObject(cmd));

            try
            {
                await _requestProvider.PostAsync(uri, content, token, "x-requestid");
            }
            catch (BadRequestException ex)
            {
                return JsonConvert.DeserializeObject<ValidationViewModel>(ex.Message);
            }

            return null;
        }
        //PDAM
        public async Task<PostpaidViewModel> GetPostpaidPDAMBill(string customerNo, string product, string vendor, string token)
        {
            // The URL builder receives product between customerNo and vendor.
            var uri = UriHelper.CombineUri(GlobalSetting.Instance.WalletEndpoint, UrlsConfig.BillerOperations.GetPostpaidPDAM(customerNo, product, vendor));
            return await _requestProvider.GetAsync<PostpaidViewModel>(uri, token);
        }

        public async Task<ValidationViewModel> PayPostpaidPDAMBill(RequestPostpaidPDAMPaymentCommand cmd, string token)
        {
            // Same post-and-catch pattern as the other postpaid payments.
            var uri = UriHelper.CombineUri(GlobalSetting.Instance.BaseWalletEndpoint, UrlsConfig.BillerOperations.PayPostpaidPDAM());
            var content = new StringContent(JsonConvert.SerializeObject(cmd));

            try
            {
                await _requestProvider.PostAsync(uri, content, token, "x-requestid");
            }
            catch (BadRequestException ex)
            {
                return JsonConvert.DeserializeObject<ValidationViewModel>(ex.Message);
            }

            return null;
        }

        //Postpaid Mobile
        public async Task<BillerListViewModel> GetPostpaidMobileList(string vendor, string token)
        {
            // Returns the vendor's postpaid mobile companies wrapped in a BillerListViewModel.
            var uri = UriHelper.CombineUri(GlobalSetting.Instance.WalletEndpoint, UrlsConfig.BillerOperations.GetPostpaidMobileList(vendor));
            return await _requestProvider.GetAsync<BillerListViewModel>(uri, token);
        }

        public async Task<PostpaidViewModel> GetPostpaidMobileBill(string customerNo, string companyCodes, string productCodes, string vendor, string token)
        {
            // The URL builder receives productCodes before companyCodes, the opposite of this
            // method's own parameter order.
            var uri = UriHelper.CombineUri(GlobalSetting.Instance.WalletEndpoint, UrlsConfig.BillerOperations.GetPostpaidMobile(customerNo, productCodes, companyCodes, vendor));
            return await _requestProvider.GetAsync<PostpaidViewModel>(uri, token);
        }

        public async Task<ValidationViewModel> PayPostpaidMobileBill(RequestPostpaidMobilePaymentCommand cmd, string token)
        {
            // Same post-and-catch pattern as the other postpaid payments.
            var uri = UriHelper.CombineUri(GlobalSetting.Instance.BaseWalletEndpoint, UrlsConfig.BillerOperations.PayPostpaidMobile());
            var content = new StringContent(JsonConvert.SerializeObject(cmd));

            try
            {
                await _requestProvider.PostAsync(uri, content, token, "x-requestid");
            }
            catch (BadRequestException ex)
            {
                return JsonConvert.DeserializeObject<ValidationViewModel>(ex.Message);
            }

            return null;
        }

        public async Task<PostpaidViewModel> GetPostpaidBPJSBill(string customerNo, string amountBill, string vendor, string token)
        {
            // amountBill stays a string and goes into the URL as given, without being parsed here.
            var uri = UriHelper.CombineUri(GlobalSetting.Instance.WalletEndpoint, UrlsConfig.BillerOperations.GetPostpaidBPJS(customerNo, amountBill, vendor));
            return await _requestProvider.GetAsync<PostpaidViewModel>(uri, token);
        }

        public async Task<ValidationViewModel> PayPostpaidBPJSBill(RequestPostpaidBPJSPaymentCommand cmd, string token)
        {
            // Same post-and-catch pattern as the other postpaid payments.
            var uri = UriHelper.CombineUri(GlobalSetting.Instance.BaseWalletEndpoint, UrlsConfig.BillerOperations.PayPostpaidBPJS());
            var content = new StringContent(JsonConvert.SerializeObject(cmd));

            try
            {
                await _requestProvider.PostAsync(uri, content, token, "x-requestid");
            }
            catch (BadRequestException ex)
            {
                return JsonConvert.DeserializeObject<ValidationViewModel>(ex.Message);
            }

            return null;
        }

        public async Task<IEnumerable<BillerCompanyViewModel>> GetPostpaidPDAMList(string vendor, string token)
        {
            // Returns the PDAM companies as a plain sequence, unlike the mobile list, which wraps
            // its companies in BillerListViewModel.
            var uri = UriHelper.CombineUri(GlobalSetting.Instance.WalletEndpoint, UrlsConfig.BillerOperations.GetPostpaidPDAMList(vendor));
            return await _requestProvider.GetAsync<IEnumerable<BillerCompanyViewModel>>(uri, token);
        }
        #endregion //Methods
    }
}
