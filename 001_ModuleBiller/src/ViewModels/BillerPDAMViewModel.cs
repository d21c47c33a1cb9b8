/*
 * Adds the water-company specifics to BillerViewModelBase: the bill lookup and the payment request
 * both carry the code of Company. CheckCommand calls GetBill, and GetPostpaid sets PostpaidModel.
 * PostpaidPaymentCommand then calls PreparePostpaidPayment, which builds _viewmodel, and opens the
 * PIN page, whose callback is PostpaidPinAction; that opens the processing screen, which runs
 * ProcessPostpaidBill. Company has to be set before a payment, because PreparePostpaidPayment
 * reads _company directly.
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
    /// Looks up a water bill of the company picked on BillerPDAMListView (passed as "data") by
    /// customer number, then pays it behind a PIN and the processing, success and failure screens.
    /// </summary>
    public class BillerPDAMViewModel : BillerViewModelBase
    {
        BillerCompanyViewModel _company;
        /// <summary>
        /// Holds the pending request from the moment the bill is prepared until the PIN arrives.
        /// </summary>
        RequestPostpaidPDAMPaymentCommand _viewmodel;

        public BillerCompanyViewModel Company
        {
            set
            {
                _company = value;
                RaisePropertyChanged(() => Company);
            }
            get
            {
                return _company;
            }
        }

        public BillerPDAMViewModel(
            IBillerService billerService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService)
            : base(billerService, navigationService, settingsService, dialogService, userService)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Only set when arriving from the company list; a return from the PIN or result
            // screens keeps the company.
            var data = parameters.GetValue<BillerCompanyViewModel>("data");
            // A null here means the page was returned to, so the company already set is kept.
            if (data != null)
            {
                Company = data;
            }
        }

        protected override async Task GetBill(string customerNo)
        {
            // _company is read inside the lambda, which GetPostpaid runs in its try, so a missing
            // company ends as a tracked error, not a crash.
            await GetPostpaid(() => _billerService.GetPostpaidPDAMBill(customerNo, _company.CompanyCode, _vendor, SettingsService.AuthAccessToken));
        }

        protected override void PreparePostpaidPayment()
        {
            // Product carries the company code; unlike the mobile request, there is no separate
            // Company field.
            _viewmodel = new RequestPostpaidPDAMPaymentCommand
            {
                Product = _company.CompanyCode,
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
            // The PIN goes onto _viewmodel before the processing screen opens; if no request was
            // prepared, an alert is shown and false is returned.
            return await ProcessBehindPin(_viewmodel, () => _viewmodel.Key = pin, ProcessPostpaidBill, ShowBillPaid);
        }

        private async Task<bool> ProcessPostpaidBill()
        {
            // The service returns null on success or an error object, which Pay shows.
            return await Pay(() => _billerService.PayPostpaidPDAMBill(_viewmodel, SettingsService.AuthAccessToken));
        }
    }
}
