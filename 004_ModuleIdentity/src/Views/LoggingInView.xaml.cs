/*
 * Completes a mobile login inside a WebView. A "Login" message from LoggingInViewModel stores the
 * device data as JSON, and the next WebView navigation passes it to the page's authenticateMobile
 * script. A non-empty script result is parsed as ValidationViewModel and sent to
 * ValidateLoginCommand. An empty result reloads the return URL and, after repeated failures, runs
 * LoggingOutCommand.
 */
using Module.Core;
using Module.Core.Models;
using Module.Core.Models.User;
using Module.Identity.ViewModels;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Module.Identity.Views
{
    public partial class LoggingInView : ContentPage
    {
        /// <summary>
        /// JSON of the last LoginDeviceViewModel, inserted as the script's argument.
        /// </summary>
        private string data;
        /// <summary>
        /// Set by a Login message and cleared after every navigation, so each message runs the
        /// script at most once.
        /// </summary>
        private bool isLogin;
        private string returnUrl;
        /// <summary>
        /// Counts empty script results; the sixth one triggers logout.
        /// </summary>
        private int loginTries;
        public LoggingInView()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            data = "";
            isLogin = false;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The subscription lives only while the page is visible, so Login messages sent while
            // it is hidden are not stored.
            MessagingCenter.Subscribe<LoggingInViewModel, LoginDeviceViewModel>(this, "Login", (sender, arg) =>
            {
                AuthenticateMobile(arg);
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<LoggingInViewModel, LoginDeviceViewModel>(this, "Login");
        }

        private void AuthenticateMobile(LoginDeviceViewModel arg)
        {
            returnUrl = arg.ReturnUrl;
            data = JsonConvert.SerializeObject(arg);
            isLogin = true;            
        }

        public async void WebViewOnNavigated(object sender, WebNavigatedEventArgs args)
        {                  
            await ExecuteScript();
        }

        private async Task ExecuteScript()
        {
            if (isLogin)
            {
                // The script result comes back as a string; an empty or null value counts as a
                // failed attempt.
                var result = await webView.EvaluateJavaScriptAsync($"authenticateMobile({data})");                
                if (!string.IsNullOrEmpty(result))
                {
                    var validation = JsonConvert.DeserializeObject<ValidationViewModel>(result);

                    ((LoggingInViewModel)BindingContext).ValidateLoginCommand.Execute(validation);
                }
                else
                {
                    webView.Source = GlobalSetting.Instance.BaseIdentityEndpoint + returnUrl;
                    loginTries++;
                    // loginTries starts at zero, so this first holds on the sixth empty result.
                    if (loginTries > 5)
                    {
                        ((LoggingInViewModel)BindingContext).LoggingOutCommand.Execute(null);
                    }                    
                }
            }
            // Also runs after a reload, so the reloaded page's navigation does not run the script
            // again until another Login message arrives.
            isLogin = false;
        }        
    }
}
