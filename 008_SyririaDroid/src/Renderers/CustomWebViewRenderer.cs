/*
 * Replaces the Android WebView client for every Forms WebView so that native page starts and
 * finishes are reported to the Forms element as Navigating and Navigated events. A handler that
 * cancels a navigation stops the native load.
 */
using Android.Content;
using Xamarin.Forms;
using Android.Webkit;
using Xamarin.Forms.Platform.Android;
using Syriria.Droid.Renderers;
using System;

[assembly: ExportRenderer(typeof(Xamarin.Forms.WebView), typeof(CustomWebViewRenderer))]

namespace Syriria.Droid.Renderers
{
    public class CustomWebViewRenderer : WebViewRenderer
    {
        /// <summary>
        /// Gives the client access to SendNavigating and SendNavigated, which the Forms element
        /// exposes through this interface.
        /// </summary>
        private IWebViewController ElementController => Element;

        public CustomWebViewRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // Set on each element change once the native view exists, replacing any client set
                // before.
                Control.SetWebViewClient(new WebClient(this));
            }
        }

        private class WebClient : WebViewClient
        {
            private CustomWebViewRenderer _renderer;

            /// <param name="renderer">The current WebView renderer for handling updates/events.</param>
            public WebClient(CustomWebViewRenderer renderer)
            {
                _renderer = renderer ?? throw new ArgumentNullException("renderer");
            }

            public override void OnPageFinished(Android.Webkit.WebView view, string url)
            {
                try
                {
                    base.OnPageFinished(view, url);

                    var source = new UrlWebViewSource { Url = url };

                    // Every finished page is reported as a NewPage navigation with result Success,
                    // with the url as both source and target.
                    var eventArg = new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, WebNavigationResult.Success);
                    _renderer.ElementController.SendNavigated(eventArg);
                }
                catch (Exception ex)
                {
                    // Any failure while reporting is written to the console and the page load goes
                    // on.
                    Console.WriteLine(ex);
                }
            }

            public override void OnPageStarted(Android.Webkit.WebView view, string url, Android.Graphics.Bitmap favicon)
            {
                try
                {
                    base.OnPageStarted(view, url, favicon);

                    var source = new UrlWebViewSource { Url = url };

                    var eventArg = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
                    _renderer.ElementController.SendNavigating(eventArg);
                    // Cancel is read after SendNavigating returns, so it reflects any Navigating
                    // handler that set it.
                    if (eventArg.Cancel)
                    {
                        view.StopLoading();
                    }

                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
        }
    }
}
