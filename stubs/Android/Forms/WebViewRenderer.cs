// Stands in for Xamarin.Forms.Platform.Android's WebViewRenderer and FormsWebViewClient: joins a Forms WebView to
// the native web view. A new Source is loaded (raising Navigating first, which may cancel it), scripts the page
// is asked to run come back as Android returns them (JSON), and the default client reports each page start and
// finish as Navigating and Navigated.
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Android.Content;
using Android.Webkit;
using Xamarin.Forms.Internals;
using AWebView = Android.Webkit.WebView;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.WebView), typeof(Xamarin.Forms.Platform.Android.WebViewRenderer))]

namespace Xamarin.Forms.Platform.Android
{
    public class FormsWebViewClient : WebViewClient
    {
        private readonly WebViewRenderer _renderer;
        private WebNavigationResult _navigationResult = WebNavigationResult.Success;

        public FormsWebViewClient(WebViewRenderer renderer)
        {
            _renderer = renderer ?? throw new ArgumentNullException(nameof(renderer));
        }

        public override bool ShouldOverrideUrlLoading(AWebView view, string url) => _renderer.SendNavigatingCanceled(url);

        public override void OnPageStarted(AWebView view, string url, global::Android.Graphics.Bitmap favicon)
        {
            if (_renderer.Element == null || string.IsNullOrWhiteSpace(url) || url == WebViewRenderer.AssetBaseUrl)
            {
                return;
            }
            var cancel = false;
            if (!url.Equals(_renderer.UrlCanceled, StringComparison.OrdinalIgnoreCase))
            {
                cancel = _renderer.SendNavigatingCanceled(url);
            }
            _renderer.UrlCanceled = null;
            if (cancel)
            {
                _navigationResult = WebNavigationResult.Cancel;
                view.StopLoading();
            }
            else
            {
                _navigationResult = WebNavigationResult.Success;
                base.OnPageStarted(view, url, favicon);
            }
        }

        public override void OnPageFinished(AWebView view, string url)
        {
            if (_renderer.Element == null || url == WebViewRenderer.AssetBaseUrl)
            {
                return;
            }
            // Xamarin.Forms also writes this source back into the element's Source without
            // reloading. This stub leaves Source as it was, so Source does not follow links that
            // the page opens itself.
            var source = new UrlWebViewSource { Url = url };
            _renderer.ElementController.SendNavigated(new WebNavigatedEventArgs(_renderer.CurrentNavigationEvent, source, url, _navigationResult));
            _renderer.UpdateCanGoBackForward();
            base.OnPageFinished(view, url);
        }

        public override void OnReceivedError(AWebView view, ClientError errorCode, string description, string failingUrl)
        {
            _navigationResult = errorCode == ClientError.Timeout ? WebNavigationResult.Timeout : WebNavigationResult.Failure;
        }
    }

    public class WebViewRenderer : ViewRenderer<WebView, AWebView>, IWebViewDelegate
    {
        public const string AssetBaseUrl = "file:///android_asset/";

        private WebNavigationEvent _eventState;

        public WebViewRenderer(Context context) : base(context)
        {
        }

        internal string UrlCanceled { get; set; }

        internal WebNavigationEvent CurrentNavigationEvent => _eventState;

        protected internal IWebViewController ElementController => Element;

        protected override AWebView CreateNativeControl() => new AWebView(Context);

        protected virtual FormsWebViewClient GetWebViewClient() => new FormsWebViewClient(this);

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            bool fresh = Control == null;
            base.OnElementChanged(e);
            if (fresh && Control != null)
            {
                // Only the client is set here. Xamarin.Forms also sets a WebChromeClient and turns
                // on JavaScript and DOM storage in the web view's settings, so pages in this stub
                // run with Android's default settings.
                Control.SetWebViewClient(GetWebViewClient());
            }
            if (e.OldElement is IWebViewController oldController)
            {
                oldController.EvalRequested -= OnEvalRequested;
                oldController.EvaluateJavaScriptRequested -= OnEvaluateJavaScriptRequested;
                oldController.GoBackRequested -= OnGoBackRequested;
                oldController.GoForwardRequested -= OnGoForwardRequested;
                oldController.ReloadRequested -= OnReloadRequested;
            }
            if (e.NewElement is IWebViewController newController)
            {
                newController.EvalRequested += OnEvalRequested;
                newController.EvaluateJavaScriptRequested += OnEvaluateJavaScriptRequested;
                newController.GoBackRequested += OnGoBackRequested;
                newController.GoForwardRequested += OnGoForwardRequested;
                newController.ReloadRequested += OnReloadRequested;
            }
            Load();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == WebView.SourceProperty.PropertyName)
            {
                Load();
            }
        }

        public void LoadHtml(string html, string baseUrl)
        {
            _eventState = WebNavigationEvent.NewPage;
            Control.LoadDataWithBaseURL(baseUrl ?? AssetBaseUrl, html, "text/html", "UTF-8", null);
        }

        public void LoadUrl(string url)
        {
            if (!SendNavigatingCanceled(url))
            {
                _eventState = WebNavigationEvent.NewPage;
                Control.LoadUrl(url);
            }
        }

        protected internal bool SendNavigatingCanceled(string url)
        {
            if (Element == null || string.IsNullOrWhiteSpace(url))
            {
                return true;
            }
            if (url == AssetBaseUrl)
            {
                return false;
            }
            var args = new WebNavigatingEventArgs(_eventState, new UrlWebViewSource { Url = url }, url);
            ElementController.SendNavigating(args);
            UpdateCanGoBackForward();
            UrlCanceled = args.Cancel ? null : url;
            return args.Cancel;
        }

        protected internal void UpdateCanGoBackForward()
        {
            if (Element == null || Control == null)
            {
                return;
            }
            ElementController.CanGoBack = Control.CanGoBack();
            ElementController.CanGoForward = Control.CanGoForward();
        }

        public override void Dispose()
        {
            if (Element is IWebViewController controller)
            {
                controller.EvalRequested -= OnEvalRequested;
                controller.EvaluateJavaScriptRequested -= OnEvaluateJavaScriptRequested;
                controller.GoBackRequested -= OnGoBackRequested;
                controller.GoForwardRequested -= OnGoForwardRequested;
                controller.ReloadRequested -= OnReloadRequested;
            }
            Control?.StopLoading();
            Control?.Destroy();
            base.Dispose();
        }

        private void Load()
        {
            Element?.Source?.Load(this);
            UpdateCanGoBackForward();
        }

        private void OnEvalRequested(object sender, EvalRequested eventArg) => Control?.EvaluateJavascript(eventArg.Script, null);

        private Task<string> OnEvaluateJavaScriptRequested(string script)
        {
            var result = new JavascriptResult();
            Control.EvaluateJavascript(script, result);
            return result.Result.Task;
        }

        private void OnGoBackRequested(object sender, EventArgs eventArgs)
        {
            if (Control.CanGoBack())
            {
                _eventState = WebNavigationEvent.Back;
                Control.GoBack();
            }
            UpdateCanGoBackForward();
        }

        private void OnGoForwardRequested(object sender, EventArgs eventArgs)
        {
            if (Control.CanGoForward())
            {
                _eventState = WebNavigationEvent.Forward;
                Control.GoForward();
            }
            UpdateCanGoBackForward();
        }

        private void OnReloadRequested(object sender, EventArgs eventArgs)
        {
            _eventState = WebNavigationEvent.Refresh;
            Control.Reload();
        }

        private sealed class JavascriptResult : Java.Lang.Object, IValueCallback
        {
            public TaskCompletionSource<string> Result { get; } = new TaskCompletionSource<string>();

            public void OnReceiveValue(Java.Lang.Object value) => Result.TrySetResult(value?.ToString());
        }
    }
}
