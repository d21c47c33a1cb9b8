using Module.Core.Models.News;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Module.Core.Views.Templates
{
    /// <summary>
    /// One news item. Tapping it asks the home page, through the "OpenWebView" message, to open
    /// the item's link.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsTemplate : ContentView
    {
        public NewsTemplate()
        {
            InitializeComponent();
        }

        private void OnNewsTapped(object sender, EventArgs e)
        {
            if (BindingContext is NewsModel news)
            {
                MessagingCenter.Send(this, "OpenWebView", news.Url);
            }
        }
    }
}
