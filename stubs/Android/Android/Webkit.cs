// Stands in for Android.Webkit from Mono.Android: a web view without a screen. It loads pages over HTTP with the
// app's cookie store, follows redirects itself (page started and finished for each; a redirect to a scheme other
// than http/https is reported to the client and not loaded), runs the page's scripts with Jint over a small
// document model (WebDom.js), and evaluates scripts for the app. Its links, buttons and fields can be used
// through Controls, Click and Fill.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Webkit
{
    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public enum ClientError
    {
        Connect = -6,
        Timeout = -8,
        UnsupportedScheme = -10
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;

        public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
        {
        }
    }

    /// <summary>The cookie store every web view of the app shares.</summary>
    public class CookieManager : Java.Lang.Object
    {
        public static CookieManager Instance { get; } = new CookieManager();

        public CookieContainer Container { get; } = new CookieContainer();
    }

    /// <summary>A link, button or field of the page shown.</summary>
    public sealed class WebControl
    {
        internal WebControl(int index, string kind, string label, string value)
        {
            Index = index;
            Kind = kind;
            Label = label;
            Value = value;
        }

        public int Index { get; }

        /// <summary>"link", "button", "input", "checkbox" or "radio".</summary>
        public string Kind { get; }

        public string Label { get; }

        public string Value { get; }
    }

    public class WebView : ViewGroup
    {
        internal const string UserAgent = "Mozilla/5.0 (Linux; Android 10) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/83.0 Mobile Safari/537.36";

        internal static readonly HttpClient PageClient = new HttpClient(new HttpClientHandler
        {
            AllowAutoRedirect = false,
            UseCookies = true,
            CookieContainer = CookieManager.Instance.Container
        });

        internal static readonly HttpClient ScriptClient = new HttpClient(new HttpClientHandler
        {
            AllowAutoRedirect = true,
            UseCookies = true,
            CookieContainer = CookieManager.Instance.Container
        });

        private readonly List<string> _history = new List<string>();
        private WebViewClient _client = new WebViewClient();
        private WebPage _page;
        private int _generation;
        private int _historyIndex = -1;

        public WebView(Context context) : base(context)
        {
        }

        public string Url { get; private set; }

        public string Title => _page?.Title ?? "";

        public bool IsLoading { get; private set; }

        internal int Generation => _generation;

        public void SetWebViewClient(WebViewClient client) => _client = client ?? new WebViewClient();

        public void LoadUrl(string url) => LoadUrl(url, null);

        public void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders)
        {
            var request = WebRequest.Get(url);
            request.Headers = additionalHttpHeaders;
            Looper.MainLooper.Post(() => Navigate(request, false));
        }

        /// <summary>
        /// mimeType, encoding and historyUrl are ignored: the data is always shown as HTML and
        /// never enters the back list, whereas Android's WebView honours them and records
        /// historyUrl as the entry.
        /// </summary>
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            int generation = ++_generation;
            var url = baseUrl ?? "about:blank";
            Looper.MainLooper.Post(() =>
            {
                if (generation != _generation)
                {
                    return;
                }
                IsLoading = true;
                Url = url;
                _client.OnPageStarted(this, url, null);
                if (generation != _generation)
                {
                    return;
                }
                ShowPage(url, data);
                if (generation == _generation)
                {
                    Finish(url, null);
                }
            });
        }

        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            Looper.MainLooper.Post(() =>
            {
                if (_page == null)
                {
                    ShowPage(Url ?? "about:blank", "");
                }
                var result = _page.Evaluate(script);
                resultCallback?.OnReceiveValue(new Java.Lang.String(result));
            });
        }

        public void StopLoading()
        {
            _generation++;
            IsLoading = false;
        }

        public void Reload()
        {
            if (Url != null)
            {
                LoadUrl(Url);
            }
        }

        public bool CanGoBack() => _historyIndex > 0;

        public bool CanGoForward() => _historyIndex >= 0 && _historyIndex < _history.Count - 1;

        public void GoBack()
        {
            if (CanGoBack())
            {
                var url = _history[--_historyIndex];
                // Going back or forward fetches the entry again with a new GET and rebuilds the
                // page, instead of restoring the saved entry as Android's WebView does.
                Looper.MainLooper.Post(() => Navigate(WebRequest.Get(url), false, true));
            }
        }

        public void GoForward()
        {
            if (CanGoForward())
            {
                var url = _history[++_historyIndex];
                Looper.MainLooper.Post(() => Navigate(WebRequest.Get(url), false, true));
            }
        }

        public void Destroy()
        {
            // After Destroy this view can still load pages; Android's WebView must not be used
            // once destroyed.
            _generation++;
            _page = null;
        }

        /// <summary>The text of the page shown, one line per block. Main thread only.</summary>
        public string PageText => _page?.Call("__page_text") ?? "";

        /// <summary>The links, buttons and fields of the page shown. Main thread only.</summary>
        public IReadOnlyList<WebControl> Controls => _page?.Controls() ?? new WebControl[0];

        /// <summary>Taps control <paramref name="index"/> of Controls. Main thread only.</summary>
        public void Click(int index) => _page?.Call("__click", index);

        /// <summary>Types text into field <paramref name="index"/> of Controls. Main thread only.</summary>
        public void Fill(int index, string text) => _page?.Call("__fill", index, text);

        /// <summary>A page script asks for a navigation (a link, a form, location).</summary>
        internal void NavigateFromPage(WebRequest request)
        {
            Looper.MainLooper.Post(() => Navigate(request, request.Method == "GET"));
        }

        private async void Navigate(WebRequest request, bool askClient, bool fromHistory = false)
        {
            int generation = ++_generation;
            using (Looper.MainLooper.BeginOperation())
            {
                try
                {
                    // After 20 redirects the loop ends with no error or finish callback, leaving
                    // IsLoading set; Android's WebView stops such a chain with
                    // net::ERR_TOO_MANY_REDIRECTS.
                    for (int hop = 0; hop < 20; hop++)
                    {
                        var url = request.Url;
                        if (askClient && request.Method == "GET" && _client.ShouldOverrideUrlLoading(this, url))
                        {
                            return;
                        }
                        askClient = true;
                        IsLoading = true;
                        Url = url;
                        _client.OnPageStarted(this, url, null);
                        if (generation != _generation)
                        {
                            return;
                        }
                        // Only http and https are fetched: any other URL gives an empty page, with
                        // an UnsupportedScheme error unless it is about:blank, whereas Android's
                        // WebView loads data: URLs itself.
                        if (!IsHttp(url))
                        {
                            ShowPage(url, "");
                            if (url != "about:blank")
                            {
                                _client.OnReceivedError(this, ClientError.UnsupportedScheme, "net::ERR_UNKNOWN_URL_SCHEME", url);
                            }
                            Finish(url, null);
                            return;
                        }
                        HttpResponseMessage response;
                        try
                        {
                            response = await PageClient.SendAsync(request.ToMessage());
                        }
                        catch (Exception ex) when (ex is HttpRequestException || ex is System.Threading.Tasks.TaskCanceledException)
                        {
                            if (generation != _generation)
                            {
                                return;
                            }
                            ShowPage(url, "");
                            // Every failed request, a timeout or unknown host included, is
                            // reported as Connect with the exception's message; Android's WebView
                            // gives codes such as Timeout or HostLookup with net::ERR_
                            // descriptions.
                            _client.OnReceivedError(this, ClientError.Connect, ex.Message, url);
                            Finish(url, null);
                            return;
                        }
                        using (response)
                        {
                            if (generation != _generation)
                            {
                                return;
                            }
                            int status = (int)response.StatusCode;
                            var location = response.Headers.Location;
                            if (status >= 300 && status < 400 && location != null)
                            {
                                var next = location.IsAbsoluteUri ? location.OriginalString : new Uri(new Uri(url), location).AbsoluteUri;
                                _client.OnPageFinished(this, url);
                                if (generation != _generation)
                                {
                                    return;
                                }
                                request = status == 307 || status == 308 ? request.WithUrl(next) : WebRequest.Get(next);
                                continue;
                            }
                            var html = await response.Content.ReadAsStringAsync();
                            if (generation != _generation)
                            {
                                return;
                            }
                            ShowPage(url, html);
                            if (generation == _generation)
                            {
                                Finish(url, fromHistory ? null : request);
                            }
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Looper.Report(ex);
                }
            }
        }

        private void Finish(string url, WebRequest request)
        {
            IsLoading = false;
            // Only GET loads of http or https URLs enter the back list, and not when equal to the
            // current entry; Android's WebView also keeps pages reached by a form POST.
            if (request != null && request.Method == "GET" && IsHttp(url) && (_historyIndex < 0 || _history[_historyIndex] != url))
            {
                _history.RemoveRange(_historyIndex + 1, _history.Count - _historyIndex - 1);
                _history.Add(url);
                _historyIndex = _history.Count - 1;
            }
            _client.OnPageFinished(this, url);
        }

        private void ShowPage(string url, string html)
        {
            _page = new WebPage(this, url, html ?? "", _generation);
            _page.Load();
        }

        internal static bool IsHttp(string url)
        {
            return url != null && (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase));
        }
    }

    internal sealed class WebRequest
    {
        public string Method;
        public string Url;
        public string Body;
        public string ContentType;
        public IDictionary<string, string> Headers;

        public static WebRequest Get(string url) => new WebRequest { Method = "GET", Url = url };

        public WebRequest WithUrl(string url) => new WebRequest { Method = Method, Url = url, Body = Body, ContentType = ContentType, Headers = Headers };

        public HttpRequestMessage ToMessage()
        {
            var message = new HttpRequestMessage(new HttpMethod(Method), Url);
            message.Headers.TryAddWithoutValidation("User-Agent", WebView.UserAgent);
            message.Headers.TryAddWithoutValidation("Accept", "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8");
            if (Headers != null)
            {
                foreach (var header in Headers)
                {
                    message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            if (Body != null)
            {
                message.Content = new StringContent(Body, Encoding.UTF8, ContentType ?? "application/x-www-form-urlencoded");
                message.Content.Headers.ContentType.CharSet = null;
            }
            return message;
        }
    }
}
