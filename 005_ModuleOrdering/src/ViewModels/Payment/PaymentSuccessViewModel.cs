/*
 * Shows the result of a successful payment: OnNavigatedTo takes a PaymentSucceededIntegrationEvent
 * from the "data" parameter and copies its amount, fee and payment method into bound properties,
 * and CloseCommand returns to the root of the navigation stack.
 */
using Module.Core.Models.SignalR;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Module.Ordering.ViewModels.Payment
{
    public class PaymentSuccessViewModel : ViewModelBase
    {
        private decimal _amount;
        private decimal _totalFee;
        private string _paymentMethod;
        private PaymentSucceededIntegrationEvent _viewModel;

        public PaymentSuccessViewModel(INavigationService navigationService, ISettingsService settingsService, IDialogService dialogService, IUserService userService) : base(navigationService, dialogService, userService, settingsService)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            var data = parameters.GetValue<PaymentSucceededIntegrationEvent>("data");

            // Without the parameter the screen keeps its defaults: zero amounts and no payment
            // method.
            if (data != null)
            {
                _viewModel = data;

                Amount = _viewModel.Amount;
                // The event's Fee is shown through TotalFee.
                TotalFee = _viewModel.Fee;
                PaymentMethod = _viewModel.PaymentMethod;
            }

        }

        public decimal TotalFee
        {
            get => _totalFee;
            set
            {
                _totalFee = value;
                RaisePropertyChanged(() => TotalFee);
            }
        }

        public decimal Amount
        {
            get => _amount;
            set
            {
                _amount = value;
                RaisePropertyChanged(() => Amount);
            }
        }

        public string PaymentMethod
        {
            get => _paymentMethod;
            set
            {
                _paymentMethod = value;
                RaisePropertyChanged(() => PaymentMethod);
            }
        }

        /// <summary>
        /// Going back to the root removes the whole payment flow from the stack in one step.
        /// </summary>
        public ICommand CloseCommand => new Command(async () =>
        {
            await CloseAsync();
        });

        private async Task CloseAsync()
        {
            await NavigationService.GoBackToRootAsync();
        }

    }
}
