/*
 * Code-behind for a compiled-XAML page that hides its navigation bar. It also keeps a typed
 * reference to its view model whenever the binding context changes.
 */
using Module.Biller.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Module.Biller.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BillerPrepaidElectricityPaidView : ContentPage
    {
        private BillerPrepaidElectricityPaidViewModel _viewModel;
        public BillerPrepaidElectricityPaidView()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            // Using as yields null instead of throwing when the context is not a
            // BillerPrepaidElectricityPaidViewModel.
            _viewModel = BindingContext as BillerPrepaidElectricityPaidViewModel;

            base.OnBindingContextChanged();
        }
    }
}
