using Module.Core.ViewModels.Maps;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Module.Core.Views.Maps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchLocationView : ContentPage
    {
        public SearchLocationView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the current position each time the page shows, so searches are biased towards
        /// where the user is.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await ((SearchLocationViewModel)BindingContext).Initialize();
        }
    }
}
