/*
 * Page that, while on screen, passes each Menu that MenuTemplate publishes under "SelectMenu" to
 * its view model's NavigateCommand.
 */
using Module.Core;
using Module.Core.Models.Menu;
using Module.Core.Views.Templates;
using Module.Identity.ViewModels;
using Xamarin.Forms;
using Menu = Module.Core.Models.Menu.Menu;

namespace Module.Identity.Views
{
    public partial class AccountSettingView : ContentPage
    {
        public AccountSettingView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // BindingContext must be an AccountSettingViewModel when a message arrives, or the
            // cast throws.
            MessagingCenter.Subscribe<MenuTemplate, Menu>(this, "SelectMenu", (sender, arg) =>
            {
                ((AccountSettingViewModel)BindingContext).NavigateCommand.Execute(arg);
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Undoes the OnAppearing subscription, so menu messages are handled only while this
            // page is shown.
            MessagingCenter.Unsubscribe<MenuTemplate, Menu>(this, "SelectMenu");
        }
    }
}
