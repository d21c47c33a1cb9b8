// Part of the Android WebView stand-in: one loaded page, its document built from the HTML and its scripts run by
// Jint with the host functions WebDom.js calls (URL, navigation, cookies, timers on the main looper, and
// XMLHttpRequest over the web view's cookie store). Script errors go to standard error, as to logcat.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Android.OS;
using Jint;
using Jint.Native;
using Jint.Runtime;

namespace Android.Webkit
{
    internal sealed class WebPage
    {
        private static string _dom;

        private readonly WebView _view;
        private readonly string _url;
        private readonly string _html;
        private readonly int _generation;
        private readonly Dictionary<int, IDisposable> _timers = new Dictionary<int, IDisposable>();
        private Engine _engine;
        private int _nextTimer;

        public WebPage(WebView view, string url, string html, int generation)
        {
            _view = view;
            _url = url;
            _html = html;
            _generation = generation;
        }

        public string Title { get; private set; }

        private bool Alive => _view.Generation == _generation;

        private static string Dom
        {
            get
            {
                if (_dom == null)
                {
                    using (var stream = typeof(WebPage).Assembly.GetManifestResourceStream("Android.Webkit.WebDom.js"))
                    using (var reader = new StreamReader(stream))
                    {
                        _dom = reader.ReadToEnd();
                    }
                }
                return _dom;
            }
        }

        public void Load()
        {
            var scripts = new List<HtmlParser.Element>();
            var tree = HtmlParser.Parse(_html, scripts);
            // Jint stops a script after ten seconds and throws past 512 nested calls, and the
            // error is only logged; a web view sets no such time limit.
            _engine = new Engine(options => options.LimitRecursion(512).TimeoutInterval(TimeSpan.FromSeconds(10)).Culture(CultureInfo.InvariantCulture));
            _engine.SetValue("__host_log", new Action<string, string>((level, message) => Console.Error.WriteLine($"[web {level}] {message}")));
            _engine.SetValue("__host_url", new Func<string>(() => _url));
            _engine.SetValue("__host_resolve", new Func<string, string>(Resolve));
            _engine.SetValue("__host_navigate", new Action<string, string, string, string>(NavigateTo));
            _engine.SetValue("__host_cookie", new Func<string, string>(Cookie));
            _engine.SetValue("__host_timer", new Func<JsValue, double, bool, int>(StartTimer));
            _engine.SetValue("__host_clear_timer", new Action<double>(ClearTimer));
            _engine.SetValue("__host_http", new Func<string, string, string, string, bool, JsValue, string>(Http));
            Run(() => _engine.Execute(Dom, "WebDom.js"));
            Run(() => _engine.Execute("__build(" + HtmlParser.ToJson(tree) + ");"));
            try
            {
                // The title is read once, before any page script runs, so a title that a script
                // sets later is not seen, unlike WebView.Title.
                Title = _engine.Evaluate("document.title").ToString();
            }
            catch (Exception ex)
            {
                Log(ex);
            }
            // Scripts run only after the whole tree is built, one after another in page order, so
            // a script sees elements below it too and async or defer are not honoured; a browser
            // runs an inline or plain script when the parser reaches it.
            foreach (var script in scripts)
            {
                var type = script.Get("type");
                // Scripts whose type is set and names no javascript are skipped, so a module
                // script, which a browser runs, does not run here.
                if (type != null && type.IndexOf("javascript", StringComparison.OrdinalIgnoreCase) < 0 && type.Length > 0)
                {
                    continue;
                }
                var src = script.Get("src");
                var code = src != null ? Fetch(Resolve(src)) : (string)script.Children.FirstOrDefault() ?? "";
                if (!Alive)
                {
                    return;
                }
                Run(() => _engine.Execute(code, src ?? _url));
            }
            if (Alive)
            {
                Run(() => _engine.Invoke("__loaded"));
            }
        }

        /// <summary>Runs a script for the app; the result is JSON, "null" for undefined or an error, as Android gives it.</summary>
        public string Evaluate(string script)
        {
            try
            {
                var value = _engine.Evaluate(script);
                _engine.Advanced.ProcessTasks();
                if (value.IsUndefined() || value.IsNull() || value is Jint.Native.Function.Function)
                {
                    return "null";
                }
                _engine.SetValue("__result", value);
                var json = _engine.Evaluate("JSON.stringify(__result)");
                return json.IsString() ? json.AsString() : "null";
            }
            catch (Exception ex)
            {
                Log(ex);
                return "null";
            }
        }

        public string Call(string function, params object[] arguments)
        {
            if (_engine == null || function == null)
            {
                return null;
            }
            try
            {
                var value = _engine.Invoke(function, arguments);
                _engine.Advanced.ProcessTasks();
                return value.IsUndefined() || value.IsNull() ? null : value.ToString();
            }
            catch (Exception ex)
            {
                Log(ex);
                return null;
            }
        }

        public IReadOnlyList<WebControl> Controls()
        {
            var list = new List<WebControl>();
            try
            {
                var array = _engine.Invoke("__controls").AsArray();
                for (uint i = 0; i < array.Length; i++)
                {
                    var item = array[i].AsObject();
                    list.Add(new WebControl((int)i, item.Get("kind").ToString(), item.Get("label").ToString(), item.Get("value").ToString()));
                }
            }
            catch (Exception ex)
            {
                Log(ex);
            }
            return list;
        }

        private void Run(Action action)
        {
            try
            {
                action();
                _engine.Advanced.ProcessTasks();
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }

        private void Log(Exception ex)
        {
            var message = ex is JavaScriptException js ? js.Error.ToString() + " " + js.Location.Start : ex.Message;
            Console.Error.WriteLine($"[web error] {_url}: {message}");
        }

        private string Resolve(string href)
        {
            if (href == null)
            {
                return "";
            }
            if (Uri.TryCreate(href, UriKind.Absolute, out var absolute) && !href.StartsWith("/"))
            {
                return href;
            }
            return Uri.TryCreate(_url, UriKind.Absolute, out var baseUri) && Uri.TryCreate(baseUri, href, out var resolved) ? resolved.AbsoluteUri : href;
        }

        private void NavigateTo(string method, string url, string body, string contentType)
        {
            if (Alive)
            {
                _view.NavigateFromPage(new WebRequest { Method = method ?? "GET", Url = Resolve(url), Body = body, ContentType = contentType });
            }
        }

        private string Cookie(string value)
        {
            if (!WebView.IsHttp(_url))
            {
                return "";
            }
            var uri = new Uri(_url);
            if (value != null)
            {
                CookieManager.Instance.Container.SetCookies(uri, value);
                return value;
            }
            // The header includes HttpOnly cookies, which a browser leaves out of document.cookie.
            return CookieManager.Instance.Container.GetCookieHeader(uri);
        }

        private int StartTimer(JsValue callback, double milliseconds, bool repeat)
        {
            int id = ++_nextTimer;
            Schedule(id, callback, milliseconds, repeat);
            return id;
        }

        private void Schedule(int id, JsValue callback, double milliseconds, bool repeat)
        {
            _timers[id] = repeat ? null : Looper.MainLooper.BeginOperation();
            // Page timers fire on the app's main looper, so a slow callback holds up the app's own
            // posted work, while Android runs page scripts apart from the app's UI thread.
            Looper.MainLooper.PostDelayed(() =>
            {
                if (!_timers.TryGetValue(id, out var operation))
                {
                    return;
                }
                operation?.Dispose();
                if (!repeat || !Alive)
                {
                    _timers.Remove(id);
                }
                if (!Alive)
                {
                    return;
                }
                Run(() => _engine.Invoke(callback));
                if (repeat && Alive && _timers.ContainsKey(id))
                {
                    Schedule(id, callback, milliseconds, true);
                }
            }, (long)Math.Max(0, milliseconds));
        }

        private void ClearTimer(double id)
        {
            if (_timers.TryGetValue((int)id, out var operation))
            {
                operation?.Dispose();
                _timers.Remove((int)id);
            }
        }

        private string Fetch(string url)
        {
            try
            {
                return WebView.ScriptClient.GetStringAsync(url).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"[web error] {url}: {ex.Message}");
                return "";
            }
        }

        private string Http(string method, string url, string headers, string body, bool async, JsValue callback)
        {
            if (!async)
            {
                return SendAsync(method, url, headers, body).GetAwaiter().GetResult();
            }
            var operation = Looper.MainLooper.BeginOperation();
            Task.Run(() => SendAsync(method, url, headers, body)).ContinueWith(task =>
            {
                Looper.MainLooper.Post(() =>
                {
                    operation.Dispose();
                    if (Alive)
                    {
                        Run(() => _engine.Invoke(callback, task.Result));
                    }
                });
            });
            return null;
        }

        private static async Task<string> SendAsync(string method, string url, string headers, string body)
        {
            try
            {
                var message = new HttpRequestMessage(new HttpMethod(method), url);
                message.Headers.TryAddWithoutValidation("User-Agent", WebView.UserAgent);
                string contentType = null;
                var parts = string.IsNullOrEmpty(headers) ? new string[0] : headers.Split('\n');
                for (int i = 0; i + 1 < parts.Length; i += 2)
                {
                    if (parts[i].Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        contentType = parts[i + 1];
                    }
                    else
                    {
                        message.Headers.TryAddWithoutValidation(parts[i], parts[i + 1]);
                    }
                }
                if (body != null)
                {
                    message.Content = new StringContent(body, Encoding.UTF8);
                    message.Content.Headers.Remove("Content-Type");
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "text/plain;charset=UTF-8");
                }
                using (var response = await WebView.ScriptClient.SendAsync(message).ConfigureAwait(false))
                {
                    var text = response.Content == null ? "" : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    var builder = new StringBuilder("{\"status\":").Append((int)response.StatusCode)
                        .Append(",\"statusText\":").Append(Json.Quote(response.ReasonPhrase ?? ""))
                        .Append(",\"text\":").Append(Json.Quote(text))
                        .Append(",\"url\":").Append(Json.Quote(response.RequestMessage?.RequestUri?.AbsoluteUri ?? url))
                        .Append(",\"headers\":{");
                    var first = true;
                    foreach (var header in response.Headers.Concat(response.Content?.Headers ?? Enumerable.Empty<KeyValuePair<string, IEnumerable<string>>>()))
                    {
                        builder.Append(first ? "" : ",").Append(Json.Quote(header.Key.ToLowerInvariant())).Append(':').Append(Json.Quote(string.Join(", ", header.Value)));
                        first = false;
                    }
                    return builder.Append("}}").ToString();
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"[web error] {method} {url}: {ex.Message}");
                return "{\"status\":0,\"statusText\":\"\",\"text\":\"\",\"url\":" + Json.Quote(url) + ",\"headers\":{}}";
            }
        }
    }
}
