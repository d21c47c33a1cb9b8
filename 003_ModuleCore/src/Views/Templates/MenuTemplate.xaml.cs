using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Module.Core.Views.Templates
{
    /// <summary>
    /// One menu row. Tapping it sends the row's menu as the "SelectMenu" message to the page that
    /// lists it.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuTemplate : ContentView
    {
        public MenuTemplate()
        {
            InitializeComponent();
        }

        private void OnMenuTapped(object sender, EventArgs e)
        {
            if (BindingContext is Models.Menu.Menu menu)
            {
                MessagingCenter.Send(this, "SelectMenu", menu);
            }
        }
    }
}
