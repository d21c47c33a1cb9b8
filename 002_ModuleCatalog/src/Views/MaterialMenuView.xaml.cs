/*
 * Passes taps from three kinds of menu templates to the matching commands on the page's
 * MaterialMenuViewModel, but only between OnAppearing and OnDisappearing.
 */
using Module.Catalog.ViewModels;
using Module.Catalog.Views.Templates;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Module.Catalog.Views
{
    public partial class MaterialMenuView : ContentPage
    {
        public MaterialMenuView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            MessagingCenter.Subscribe<MaterialLabelMenuTemplate, Models.CatalogLabelViewModel>(this, "SelectLabelItem", (sender, arg) =>
            {
                ((MaterialMenuViewModel)this.BindingContext).SelectMaterialLabelCommand.Execute(arg);
            });

            // MessagingCenter matches on the message name plus the sender and argument types, so
            // sub-type tiles reach this page only in select mode; their view-mode ViewCatalogItem
            // goes to MaterialItemListView.
            MessagingCenter.Subscribe<MaterialSubTypeMenuTemplate, Models.CatalogItemGroupViewModel>(this, "SelectCatalogItem", (sender, arg) =>
            {
                ((MaterialMenuViewModel)this.BindingContext).SelectMaterialItemCommand.Execute(arg);
            });

            // This ViewCatalogItem comes from type tiles carrying a CatalogSubTypeGroupViewModel,
            // so it is kept apart from the sub-type message of the same name.
            MessagingCenter.Subscribe<MaterialTypeMenuTemplate, Models.CatalogSubTypeGroupViewModel>(this, "ViewCatalogItem", (sender, arg) =>
            {
                ((MaterialMenuViewModel)this.BindingContext).ViewMaterialItemCommand.Execute(arg);
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Each Unsubscribe must repeat the exact type arguments and name of its Subscribe, or
            // that subscription stays registered.
            MessagingCenter.Unsubscribe<MaterialLabelMenuTemplate, Models.CatalogLabelViewModel>(this, "SelectLabelItem");
            MessagingCenter.Unsubscribe<MaterialSubTypeMenuTemplate, Models.CatalogItemGroupViewModel>(this, "SelectCatalogItem");
            MessagingCenter.Unsubscribe<MaterialTypeMenuTemplate, Models.CatalogSubTypeGroupViewModel>(this, "ViewCatalogItem");
        }
    }
}
