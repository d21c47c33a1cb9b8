using Xamarin.Forms.Xaml;

namespace Module.Biller.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BillersView
    {
        /// <summary>
        /// Only loads the compiled XAML; no other setup happens here.
        /// </summary>
        public BillersView()
        {
            InitializeComponent();
        }
    }
}
