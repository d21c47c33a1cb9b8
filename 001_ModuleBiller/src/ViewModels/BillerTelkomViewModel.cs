/*
 * Adds the Telkom landline specifics to BillerViewModelBase: the lookup uses only the customer
 * number and vendor, and the request copies the bill. CheckCommand calls GetBill and then
 * GetPostpaid; PostpaidPaymentCommand calls PreparePostpaidPayment, then the PIN page, then
 * PostpaidPinAction, and the processing screen runs ProcessPostpaidBill.
 */
using System.Threading.Tasks;
using Module.Biller.Models;
using Module.Biller.Services;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Prism.Navigation;

namespace Module.Biller.ViewModels
{
    /// <summary>
    /// Looks up a Telkom landline bill by customer number, then pays it behind a PIN and the
    /// processing, success and failure screens.
    /// </summary>
    public class BillerTelkomViewModel : BillerViewModelBase
    {
        /// <summary>
        /// The pending request, held between preparing the payment and receiving the PIN.
        /// </summary>
        RequestPostpaidTelkomPaymentCommand _viewmodel;

        public BillerTelkomViewModel(
            IBillerService billerService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService)
            : base(billerService, navigationService, settingsService, dialogService, userService)
        {
        }

        protected override async Task GetBill(string customerNo)
        {
            // GetPostpaid catches failures and sets PostpaidModel only when the bill has no
            // ErrorMessage.
            await GetPostpaid(() => _billerService.GetPostpaidTelkomBill(customerNo, _vendor, SettingsService.AuthAccessToken));
        }

        protected override void PreparePostpaidPayment()
        {
            // Called only when PostpaidModel is set, so every bill field copied here comes from
            // the last successful lookup.
            _viewmodel = new RequestPostpaidTelkomPaymentCommand
            {
                Vendor = _vendor,
                UserId = SettingsService.AuthData.UserId,
                CustomerNo = _customerNo.Value,
                CustomerName = _postpaidModel.CustomerName,
                CustomerRefNo = _postpaidModel.CustomerRefNo,
                AdminFee = _postpaidModel.AdminFee,
                BillAmount = _postpaidModel.BillAmount,
                BillPeriode = _postpaidModel.BillPeriode,
                TotalInvoice = _postpaidModel.TotalInvoice
            };
        }

        protected override async Task<bool> PostpaidPinAction(string pin)
        {
            // If the request is null, an alert is shown and false is returned; otherwise the PIN
            // is set and the processing screen opens.
            return await ProcessBehindPin(_viewmodel, () => _viewmodel.Key = pin, ProcessPostpaidBill, ShowBillPaid);
        }

        private async Task<bool> ProcessPostpaidBill()
        {
            return await Pay(() => _billerService.PayPostpaidTelkomBill(_viewmodel, SettingsService.AuthAccessToken));
        }
    }
}
