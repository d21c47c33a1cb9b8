/*
 * Shows the result of a successful payment. On navigation it copies the amount, CSR total and
 * payment method out of the PaymentSucceededIntegrationEvent passed as "data". If that parameter
 * is null, the properties keep their defaults. Closing performs an absolute navigation that resets
 * the stack to the main view.
 */
using Module.Core.Models.SignalR;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Prism.Navigation;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Module.Ordering.ViewModels.Orders
{
    public class OrderCompletedViewModel : ViewModelBase
    {
        private decimal _amount;
        private decimal _totalCsr;
        private string _paymentMethod;

        /// <summary>
        /// Keeps the whole event received on navigation. The screen only exposes the three copied
        /// values.
        /// </summary>
        private PaymentSucceededIntegrationEvent _viewModel;
        public OrderCompletedViewModel(
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService) : base(navigationService, dialogService, userService, settingsService)
        {

        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            var vm = parameters.GetValue<PaymentSucceededIntegrationEvent>("data");
            if (vm != null)
            {
                _viewModel = vm;
                Amount = _viewModel.Amount;
                TotalCsr = _viewModel.Csr;
                PaymentMethod = _viewModel.PaymentMethod;
            }
        }

        public decimal TotalCsr { get => _totalCsr; set { _totalCsr = value; RaisePropertyChanged(() => TotalCsr); } }
        public decimal Amount { get => _amount; set { _amount = value; RaisePropertyChanged(() => Amount); } }
        public string PaymentMethod { get => _paymentMethod; set { _paymentMethod = value; RaisePropertyChanged(() => PaymentMethod); } }
        public ICommand CloseCommand => new Command(async () => await CloseAsync());
        private async Task CloseAsync()
        {
            // The leading slash replaces the navigation stack, so the user cannot go back to this
            // screen.
            await NavigationService.NavigateAsync($"/{nameof(Core.Views.CustomNavigationView)}/MainView");
        }

    }
}
