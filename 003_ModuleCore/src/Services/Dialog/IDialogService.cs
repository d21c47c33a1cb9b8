using System.Threading.Tasks;

namespace Module.Core.Services.Dialog
{
    public interface IDialogService
    {
        Task ShowAlertAsync(string message, string title = "Info", string buttonLabel = "OK");

        /// <summary>
        /// Returns the label of the chosen button, or the cancel label.
        /// </summary>
        Task<string> DisplayActionSheetAsync(string title, string cancel, string destruction, params string[] buttons);
    }
}
