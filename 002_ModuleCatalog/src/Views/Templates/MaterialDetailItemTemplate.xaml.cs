/*
 * Code-behind for a content view whose layout comes entirely from its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Module.Catalog.Views.Templates
{
    public partial class MaterialDetailItemTemplate : ContentView
    {
        public MaterialDetailItemTemplate()
        {
            InitializeComponent();
        }
    }
}
