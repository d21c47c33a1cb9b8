/*
 * Feeds a web view either a URL or an HTML string from the navigation parameter. OnNavigatedTo
 * hides the view, picks the source, then sets IsSourceReady so the view can show it.
 * NavigateCommand turns the busy indicator on when the web view starts loading a page, and
 * NavigatedCommand turns it off when loading ends.
 */
using Module.Core.Models;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Prism.Navigation;
using Xamarin.Forms;

namespace Module.Core.ViewModels
{
    public class WebViewModel : ViewModelBase
    {
        public WebViewModel(
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService
        ) : base(navigationService, dialogService, userService, settingsService)
        {
        }

        private bool _isSourceReady;
        private string _url;
        private string _htmlSource;
        /// <summary>
        /// Typed as object so it can hold either a URL string or an HtmlWebViewSource.
        /// </summary>
        private object _source;
        public bool IsSourceReady
        {
            get => _isSourceReady;
            set
            {
                _isSourceReady = value;
                RaisePropertyChanged(() => IsSourceReady);
            }
        }

        public string Url
        {
            get => _url;
            set
            {
                _url = value;
                RaisePropertyChanged(() => Url);
            }
        }

        public string HtmlSource
        {
            get => _htmlSource;
            set
            {
                _htmlSource = value;
                RaisePropertyChanged(() => HtmlSource);
            }
        }

        public object Source
        {
            get => _source;
            set
            {
                _source = value;
                RaisePropertyChanged(() => Source);
            }
        }

        public System.Windows.Input.ICommand NavigatedCommand
        {
            get => new Command<string>(url =>
            {
                IsBusy = false;
            });
        }

        public System.Windows.Input.ICommand NavigateCommand
        {
            get => new Command<string>(url =>
            {
                IsBusy = true;
            });
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // The view stays not ready until a source has been chosen below.
            IsSourceReady = false;
            IsBusy = true;
            base.OnNavigatedTo(parameters);

            var webModel = parameters.GetValue<WebModel>("data");

            // A non-empty Url takes precedence over Html. When both are empty, Source keeps its
            // previous value, yet IsSourceReady still becomes true.
            if (!string.IsNullOrEmpty(webModel.Url))
            {
                Url = webModel.Url;
                Source = webModel.Url;
            }
            else if (!string.IsNullOrEmpty(webModel.Html))
            {
                HtmlSource = webModel.Html;
                // A URL is passed as a plain string, while raw HTML must be wrapped in an
                // HtmlWebViewSource.
                Source = new HtmlWebViewSource { Html = HtmlSource };
            }
            IsBusy = false;
            IsSourceReady = true;
        }
    }
}
