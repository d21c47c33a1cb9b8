/*
 * Turns a tap on a label tile into a SelectLabelItem message, which MaterialMenuView passes to
 * SelectMaterialLabelCommand.
 */
using Module.Catalog.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Module.Catalog.Views.Templates
{
    public partial class MaterialLabelMenuTemplate : ContentView
    {
        public MaterialLabelMenuTemplate()
        {
            InitializeComponent();
        }
        public void TapGestureRecognizer_Tapped(object sender, EventArgs args)
        {
            // The tap recognizer's CommandParameter must be a CatalogLabelViewModel, or this cast
            // throws.
            var catalogItem = (CatalogLabelViewModel)((TappedEventArgs)args).Parameter;
            MessagingCenter.Send<MaterialLabelMenuTemplate, CatalogLabelViewModel>(this, "SelectLabelItem", catalogItem);
        }
    }
}
