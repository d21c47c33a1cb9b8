// Stands in for Prism (Prism.Forms navigation): a plain stand-in written from the callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Common;

namespace Prism.Navigation
{
    public interface INavigationService
    {
        /// <summary>
        /// Navigates to the URI: "/A/B" replaces the main page, "B" goes on from the service's
        /// page. The result tells whether it worked; navigation does not throw.
        /// </summary>
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);

        Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);

        Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);

        Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters = null);
    }

    public interface INavigationResult
    {
        bool Success { get; }

        Exception Exception { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }

        public Exception Exception { get; set; }
    }

    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware
    {
    }

    public interface IDestructible
    {
        void Destroy();
    }

    public static class KnownNavigationParameters
    {
        public const string UseModalNavigation = "useModalNavigation";

        public const string SelectedTab = "selectedTab";
    }

    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);

        bool ContainsKey(string key);

        int Count { get; }

        IEnumerable<string> Keys { get; }

        object this[string key] { get; }

        T GetValue<T>(string key);

        bool TryGetValue<T>(string key, out T value);
    }

    /// <summary>
    /// Values handed to the pages and view models of a navigation, by key (ordinal).
    /// </summary>
    public class NavigationParameters : INavigationParameters
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public NavigationParameters()
        {
        }

        /// <summary>
        /// Reads a query string: "key=value&amp;key2=value2" (a leading '?' is allowed).
        /// </summary>
        public NavigationParameters(string query)
        {
            if (string.IsNullOrWhiteSpace(query))
            {
                return;
            }
            foreach (var pair in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var index = pair.IndexOf('=');
                var key = Uri.UnescapeDataString(index < 0 ? pair : pair.Substring(0, index));
                var value = index < 0 ? null : Uri.UnescapeDataString(pair.Substring(index + 1));
                Add(key, value);
            }
        }

        public object this[string key] => _entries.FirstOrDefault(e => e.Key == key).Value;

        public int Count => _entries.Count;

        public IEnumerable<string> Keys => _entries.Select(e => e.Key);

        public void Add(string key, object value)
        {
            _entries.Add(new KeyValuePair<string, object>(key, value));
        }

        public bool ContainsKey(string key)
        {
            return _entries.Any(e => e.Key == key);
        }

        /// <summary>
        /// The value under the key as T (converted when it is stored as another type), or
        /// default(T) when the key is absent.
        /// </summary>
        public T GetValue<T>(string key)
        {
            TryGetValue<T>(key, out var value);
            return value;
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            foreach (var entry in _entries)
            {
                if (entry.Key == key)
                {
                    value = Convert<T>(entry.Value);
                    return true;
                }
            }
            value = default(T);
            return false;
        }

        private static T Convert<T>(object value)
        {
            if (value == null)
            {
                return default(T);
            }
            if (value is T typed)
            {
                return typed;
            }
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum)
            {
                return (T)Enum.Parse(type, value.ToString());
            }
            return (T)System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return _entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// The names pages are navigated by, and their page types.
    /// </summary>
    public static class PageNavigationRegistry
    {
        private static readonly Dictionary<string, Type> _pages = new Dictionary<string, Type>();

        public static void Register(string name, Type pageType)
        {
            lock (_pages)
            {
                _pages[name] = pageType;
            }
        }

        public static Type GetPageType(string name)
        {
            lock (_pages)
            {
                return _pages.TryGetValue(name, out var type) ? type : null;
            }
        }

        /// <summary>
        /// The name the page type is registered under (its class name when it is not).
        /// </summary>
        public static string GetPageNavigationName(Type pageType)
        {
            lock (_pages)
            {
                var name = _pages.FirstOrDefault(p => p.Value == pageType).Key;
                return name ?? pageType.Name;
            }
        }
    }

    public static class INavigationServiceExtensions
    {
        /// <summary>
        /// The absolute URI of the service's page as it stands now, e.g.
        /// "/CustomNavigationView/LoggingInView".
        /// </summary>
        public static string GetNavigationUriPath(this INavigationService navigationService)
        {
            var page = (navigationService as IPageAware)?.Page ?? PageUtilities.GetLeafPage(PageUtilities.GetTopPage(Xamarin.Forms.Application.Current));
            return PageUtilities.GetNavigationUriPath(page);
        }
    }
}
