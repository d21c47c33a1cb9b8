using Module.Biller.Models;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Prism.Navigation;
using System.Threading.Tasks;

namespace Module.Biller.ViewModels
{
    /// <summary>
    /// Runs the ProcessingBillModel passed as "data": its ProcessCommand pays the bill, then
    /// SuccessCommand or FailedCommand follows up on the result.
    /// </summary>
    public class ProcessingBillViewModel : ViewModelBase
    {
        public ProcessingBillViewModel(
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService)
            : base(navigationService, dialogService, userService, settingsService)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Not awaited, so the processing screen shows while the payment runs.
            var data = parameters.GetValue<ProcessingBillModel>("data");
            if (data != null)
            {
                ProcessAsync(data);
            }
        }

        private async Task ProcessAsync(ProcessingBillModel model)
        {
            IsBusy = true;
            var result = await model.ProcessCommand();
            IsBusy = false;

            if (result)
            {
                await model.SuccessCommand();
            }
            else
            {
                await model.FailedCommand();
            }
        }
    }
}
