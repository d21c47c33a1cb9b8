/*
 * Code-behind for a page that passes menu selections to its view model while the page is visible.
 * When a MenuTemplate sends "SelectMenu" with a Menu, the handler casts BindingContext to
 * SettingsViewModel and runs its NavigateCommand with that Menu, so BindingContext must hold a
 * SettingsViewModel by then.
 */
using Module.Core.Views.Templates;
using Syriria.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Menu = Module.Core.Models.Menu.Menu;

namespace Syriria.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsView : ContentPage
    {
        public SettingsView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Subscribed only while the page is shown, so a row tapped on another page opens nothing
            // here.
            MessagingCenter.Subscribe<MenuTemplate, Menu>(this, "SelectMenu", (sender, arg) =>
            {
                ((SettingsViewModel)BindingContext).NavigateCommand.Execute(arg);
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Removes the handler added in OnAppearing, matched by this page, sender type and
            // message name.
            MessagingCenter.Unsubscribe<MenuTemplate, Menu>(this, "SelectMenu");
        }
    }
}
