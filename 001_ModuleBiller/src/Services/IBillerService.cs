/*
 * Declares the biller operations that BillerService implements. Postpaid electricity, Telkom,
 * PDAM, mobile and BPJS each pair a lookup that returns a PostpaidViewModel with a pay method that
 * takes a command. PDAM and mobile also offer a company list to choose from. Prepaid electricity
 * and mobile follow. Every method also takes an auth token string.
 */
using Module.Biller.Models;
using Module.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Module.Biller.Services
{
    /// <summary>
    /// In BillerService, every pay method returning ValidationViewModel yields null when the
    /// request went through and the parsed errors after a caught bad request.
    /// </summary>
    public interface IBillerService
    {
        Task<PostpaidViewModel> GetPostpaidElectricityBill(string customerNo, string vendor, string token);
        Task<ValidationViewModel> PayPostpaidElectricityBill(RequestPostpaidElectricityPaymentCommand cmd, string token);
        Task<PostpaidViewModel> GetPostpaidTelkomBill(string customerNo, string vendor, string token);
        Task<ValidationViewModel> PayPostpaidTelkomBill(RequestPostpaidTelkomPaymentCommand cmd, string token);
        //PDAM
        Task<IEnumerable<BillerCompanyViewModel>> GetPostpaidPDAMList(string vendor,string token);
        Task<PostpaidViewModel> GetPostpaidPDAMBill(string customerNo, string product, string vendor, string token);
        Task<ValidationViewModel> PayPostpaidPDAMBill(RequestPostpaidPDAMPaymentCommand cmd, string token);
        //new BillerMobile
        Task<BillerListViewModel> GetPostpaidMobileList(string vendor, string token);
        Task<PostpaidViewModel> GetPostpaidMobileBill(string customerNo, string companyCodes, string productCodes, string vendor, string token);
        Task<ValidationViewModel> PayPostpaidMobileBill(RequestPostpaidMobilePaymentCommand cmd, string token);
        //BPJS
        Task<PostpaidViewModel> GetPostpaidBPJSBill(string customerNo, string amountBill, string vendor, string token);
        Task<ValidationViewModel> PayPostpaidBPJSBill(RequestPostpaidBPJSPaymentCommand cmd, string token);

        /// <summary>
        /// The tuple order differs: this method puts the items first, while the two electricity
        /// methods below put the validation first.
        /// </summary>
        Task<(IEnumerable<BillerItemViewModel>, ValidationViewModel)> GetPrepaidElectricity(string customerNo, string vendor, string token);
        Task<(ValidationViewModel,PLNPrepaidResponseViewModel)> PayPrepaidElectricityBill(RequestPrepaidElectricityPaymentCommand cmd, string token);
        Task<(ValidationViewModel, PLNPrepaidResponseViewModel)> GetPrepaidElectricityDetails(RequestPrepaidElectricityDetailsCommand cmd, string token);
        /// <summary>
        /// Returns only a ValidationViewModel with no receipt, unlike prepaid electricity.
        /// </summary>
        Task<ValidationViewModel> PayPrepaidMobileBill(RequestPrepaidMobilePaymentCommand cmd, string token);
        //new BillerMobile
        Task<BillerCompanyViewModel> GetPrepaidBillerByProduct(string product, string vendor, string token);
        Task<BillerCompanyViewModel> GetPrepaidInternetByProduct(string product, string vendor, string token);
    }

}
