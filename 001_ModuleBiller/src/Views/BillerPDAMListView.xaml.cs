/*
 * Forwards taps on biller company templates to BillerPDAMListViewModel.SelectCommand, but only
 * while the page is visible. It subscribes to "SelectBillerCompany" on appearing and unsubscribes
 * on disappearing.
 */
using Module.Biller.ViewModels;
using Module.Biller.Views.Templates;
using Xamarin.Forms;

namespace Module.Biller.Views
{
    public partial class BillerPDAMListView : ContentPage
    {
        public BillerPDAMListView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Subscribe<BillerCompanyTemplate, TappedEventArgs>(this, "SelectBillerCompany", (sender, arg) =>
            {
                var pdamViewModel = (BillerPDAMListViewModel)BindingContext;
                // arg.Parameter is the tap's CommandParameter set in the template, and it is
                // passed on as its string form.
                pdamViewModel.SelectCommand.Execute(arg.Parameter.ToString());
            }, null);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<BillerCompanyTemplate, TappedEventArgs>(this, "SelectBillerCompany");
        }
    }
}
