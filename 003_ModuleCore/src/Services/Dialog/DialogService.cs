using System.Threading.Tasks;
using Xamarin.Forms;

namespace Module.Core.Services.Dialog
{
    /// <summary>
    /// Shows alerts and action sheets over the page on screen.
    /// </summary>
    public class DialogService : IDialogService
    {
        public Task ShowAlertAsync(string message, string title = "Info", string buttonLabel = "OK")
        {
            // An alert always needs a button to close it.
            return Application.Current.MainPage.DisplayAlert(title, message, string.IsNullOrEmpty(buttonLabel) ? "OK" : buttonLabel);
        }

        public Task<string> DisplayActionSheetAsync(string title, string cancel, string destruction, params string[] buttons)
        {
            return Application.Current.MainPage.DisplayActionSheet(title, cancel, destruction, buttons);
        }
    }
}
