/*
 * Passes taps on catalog item tiles to this page's view model, but only while the page is on
 * screen: it subscribes when the page appears and unsubscribes when it disappears.
 */
using Module.Catalog.ViewModels;
using Module.Catalog.Views.Templates;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Module.Catalog.Views
{
    public partial class MaterialItemListView : ContentPage
    {
        public MaterialItemListView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The handler casts BindingContext, so it must already be a MaterialItemListViewModel
            // when a tap message arrives.
            MessagingCenter.Subscribe<MaterialSubTypeMenuTemplate, Models.CatalogItemGroupViewModel>(this, "ViewCatalogItem", (sender, arg) =>
            {
                ((MaterialItemListViewModel)this.BindingContext).ViewMaterialItemCommand.Execute(arg);
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<MaterialSubTypeMenuTemplate, Models.CatalogItemGroupViewModel>(this, "ViewCatalogItem");
        }
    }
}
