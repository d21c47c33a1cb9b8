/*
 * Passes numbers tapped in contact templates to ContactViewModel.SelectContactCommand while the
 * page is visible, subscribing on appearing and unsubscribing on disappearing.
 */
using Module.Biller.Views.Templates;
using Xamarin.Forms;

namespace Module.Biller.Views
{
    public partial class ContactView : ContentPage
    {
        public ContactView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // MessagingCenter matches both the sender type and the message name. This subscription
            // therefore receives only ContactTemplate's "SelectPhoneNumber", not the same-named
            // message sent by ContactViewModel.
            MessagingCenter.Subscribe<ContactTemplate, string>(this, "SelectPhoneNumber", (sender, arg) =>
            {
                var contactViewModel = (ViewModels.ContactViewModel)BindingContext;
                contactViewModel.SelectContactCommand.Execute(arg);
            }, null);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<ContactTemplate, string>(this, "SelectPhoneNumber");
        }
    }
}
