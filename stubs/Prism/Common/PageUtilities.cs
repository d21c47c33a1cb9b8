// Stands in for Prism (Prism.Forms common helpers): a plain stand-in written from the callers.
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Common
{
    /// <summary>
    /// Something that belongs to one page, such as the navigation service of a page.
    /// </summary>
    public interface IPageAware
    {
        Page Page { get; set; }
    }

    public static class UriParsingHelper
    {
        /// <summary>
        /// The segments of a navigation path: "/A/B?x=1" gives "A", "B?x=1".
        /// </summary>
        public static Queue<string> GetUriSegments(string path)
        {
            return new Queue<string>(path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => s.Length > 0));
        }

        public static string GetSegmentName(string segment)
        {
            var index = segment.IndexOf('?');
            return index < 0 ? segment : segment.Substring(0, index);
        }

        /// <summary>
        /// The segment's query-string values followed by the given parameters, in a new set.
        /// </summary>
        public static INavigationParameters GetSegmentParameters(string segment, INavigationParameters parameters = null)
        {
            var index = segment?.IndexOf('?') ?? -1;
            var result = new NavigationParameters(index < 0 ? null : segment.Substring(index + 1));
            if (parameters != null)
            {
                foreach (var entry in parameters)
                {
                    result.Add(entry.Key, entry.Value);
                }
            }
            return result;
        }
    }

    public static class PageUtilities
    {
        public static void InvokeViewAndViewModelAction<T>(object view, Action<T> action) where T : class
        {
            if (view is T viewAsT)
            {
                action(viewAsT);
            }
            if (view is BindableObject element && element.BindingContext is T viewModelAsT && !ReferenceEquals(element.BindingContext, view))
            {
                action(viewModelAsT);
            }
        }

        /// <summary>
        /// The page and the pages shown inside it: the selected tab of a tabbed page and, when
        /// asked, the top page of a navigation page, all the way down.
        /// </summary>
        public static IEnumerable<Page> GetShownPages(Page page, bool intoNavigationPages)
        {
            while (page != null)
            {
                yield return page;
                if (page is TabbedPage tabbedPage)
                {
                    page = tabbedPage.CurrentPage;
                }
                else if (page is CarouselPage carouselPage)
                {
                    page = carouselPage.CurrentPage;
                }
                else if (page is MasterDetailPage masterDetailPage)
                {
                    page = masterDetailPage.Detail;
                }
                else if (intoNavigationPages && page is NavigationPage navigationPage)
                {
                    page = navigationPage.CurrentPage;
                }
                else
                {
                    page = null;
                }
            }
        }

        /// <summary>
        /// The innermost page shown inside the page.
        /// </summary>
        public static Page GetLeafPage(Page page)
        {
            return GetShownPages(page, true).LastOrDefault();
        }

        /// <summary>
        /// The page shown on top: the last modal page, else the main page.
        /// </summary>
        public static Page GetTopPage(Application application)
        {
            var main = application?.MainPage;
            if (main == null)
            {
                return null;
            }
            return main.Navigation.ModalStack.LastOrDefault() ?? main;
        }

        public static void OnInitialized(Page page, INavigationParameters parameters)
        {
            if (page == null)
            {
                return;
            }
            InvokeViewAndViewModelAction<IInitialize>(page, v => v.Initialize(parameters));
            if (page is TabbedPage tabbedPage)
            {
                foreach (var child in tabbedPage.Children)
                {
                    InvokeViewAndViewModelAction<IInitialize>(child is NavigationPage navigationPage ? navigationPage.CurrentPage : child, v => v.Initialize(parameters));
                }
            }
        }

        public static void OnNavigatedFrom(IEnumerable<Page> pages, INavigationParameters parameters)
        {
            foreach (var page in pages.ToList())
            {
                InvokeViewAndViewModelAction<INavigatedAware>(page, v => v.OnNavigatedFrom(parameters));
            }
        }

        public static void OnNavigatedTo(IEnumerable<Page> pages, INavigationParameters parameters)
        {
            foreach (var page in pages.ToList())
            {
                InvokeViewAndViewModelAction<INavigatedAware>(page, v => v.OnNavigatedTo(parameters));
            }
        }

        /// <summary>
        /// After a navigation: the selected tab of the tabbed page shown on top is active, every
        /// other tab (of it, or of tabbed pages covered by other pages) is not.
        /// </summary>
        public static void UpdateActiveTabs(Application application)
        {
            var main = application?.MainPage;
            if (main == null)
            {
                return;
            }
            var shown = new HashSet<Page>(GetShownPages(GetTopPage(application), true));
            var tabs = new List<Page>();
            foreach (var root in new[] { main }.Concat(main.Navigation.ModalStack))
            {
                CollectTabs(root, tabs);
            }
            foreach (var tab in tabs.Where(t => !shown.Contains(t)))
            {
                SetIsActive(tab, false);
            }
            foreach (var tab in tabs.Where(t => shown.Contains(t)))
            {
                SetIsActive(tab, true);
            }
        }

        private static void CollectTabs(Page page, List<Page> tabs)
        {
            if (page is TabbedPage tabbedPage)
            {
                foreach (var child in tabbedPage.Children)
                {
                    tabs.Add(child);
                    CollectTabs(child, tabs);
                }
            }
            else if (page is NavigationPage navigationPage)
            {
                foreach (var child in navigationPage.Navigation.NavigationStack)
                {
                    CollectTabs(child, tabs);
                }
            }
            else if (page is MasterDetailPage masterDetailPage && masterDetailPage.Detail != null)
            {
                CollectTabs(masterDetailPage.Detail, tabs);
            }
        }

        /// <summary>
        /// Destroys the page, and the pages inside it first.
        /// </summary>
        public static void DestroyPage(Page page)
        {
            if (page == null)
            {
                return;
            }
            if (page is NavigationPage navigationPage)
            {
                foreach (var child in navigationPage.Navigation.NavigationStack.Reverse().ToList())
                {
                    DestroyPage(child);
                }
            }
            else if (page is TabbedPage tabbedPage)
            {
                foreach (var child in tabbedPage.Children.Reverse().ToList())
                {
                    DestroyPage(child);
                }
            }
            else if (page is CarouselPage carouselPage)
            {
                foreach (var child in carouselPage.Children.Reverse().ToList())
                {
                    DestroyPage(child);
                }
            }
            else if (page is MasterDetailPage masterDetailPage)
            {
                DestroyPage(masterDetailPage.Detail);
                DestroyPage(masterDetailPage.Master);
            }
            InvokeViewAndViewModelAction<IDestructible>(page, v => v.Destroy());
            page.Behaviors?.Clear();
            page.BindingContext = null;
        }

        public static bool HasNavigationPageParent(Page page)
        {
            return GetNavigationPageParent(page) != null;
        }

        /// <summary>
        /// The navigation page the page is pushed on, directly or as a tab of a page pushed on it.
        /// </summary>
        public static NavigationPage GetNavigationPageParent(Page page)
        {
            var parent = page?.Parent;
            if (parent is NavigationPage navigationPage)
            {
                return navigationPage;
            }
            if ((parent is TabbedPage || parent is CarouselPage) && parent.Parent is NavigationPage tabsNavigationPage)
            {
                return tabsNavigationPage;
            }
            return null;
        }

        /// <summary>
        /// The page at the top of the page's tree (its parent is the application, or nothing yet).
        /// </summary>
        public static Page GetRootPage(Page page)
        {
            while (page.Parent is Page parent)
            {
                page = parent;
            }
            return page;
        }

        /// <summary>
        /// A page that navigation creates gets its view model, unless it has said whether it
        /// wants one or already has a binding context of its own.
        /// </summary>
        public static void SetAutowireViewModel(Page page)
        {
            if (page == null || ViewModelLocator.GetAutowireViewModel(page) != null)
            {
                return;
            }
            var context = page.BindingContext;
            if (context == null || (page.Parent is BindableObject parent && ReferenceEquals(context, parent.BindingContext)))
            {
                ViewModelLocator.SetAutowireViewModel(page, true);
            }
        }

        /// <summary>
        /// Tells the page and its view model whether they are the ones shown.
        /// </summary>
        public static void SetIsActive(Page page, bool isActive)
        {
            foreach (var shown in GetShownPages(page, true))
            {
                InvokeViewAndViewModelAction<IActiveAware>(shown, a =>
                {
                    if (a.IsActive != isActive)
                    {
                        a.IsActive = isActive;
                    }
                });
            }
        }

        public static string GetSegmentName(Page page)
        {
            return PageNavigationRegistry.GetPageNavigationName(page.GetType());
        }

        /// <summary>
        /// The absolute URI that leads to the page as the pages stand now: the navigation-page
        /// stack below it, "Tabs?selectedTab=Tab" for a tab, and the pages under a modal page.
        /// </summary>
        public static string GetNavigationUriPath(Page page)
        {
            var segments = new List<string>();
            string selectedTab = null;
            while (page != null)
            {
                var segment = GetSegmentName(page) + (selectedTab == null ? string.Empty : $"?{KnownNavigationParameters.SelectedTab}={selectedTab}");
                selectedTab = null;
                var parent = page.Parent;
                if (parent is NavigationPage navigationPage)
                {
                    var stack = navigationPage.Navigation.NavigationStack.ToList();
                    segments.Add(segment);
                    for (var i = stack.IndexOf(page) - 1; i >= 0; i--)
                    {
                        segments.Add(GetSegmentName(stack[i]));
                    }
                    page = navigationPage;
                }
                else if (parent is TabbedPage || parent is CarouselPage)
                {
                    selectedTab = GetSegmentName(page);
                    page = (Page)parent;
                }
                else if (parent is MasterDetailPage masterDetailPage)
                {
                    segments.Add(segment);
                    page = masterDetailPage;
                }
                else if (parent is Application application && application.MainPage != page)
                {
                    segments.Add($"{segment}?{KnownNavigationParameters.UseModalNavigation}=true");
                    var modals = application.MainPage.Navigation.ModalStack.ToList();
                    var index = modals.IndexOf(page);
                    page = GetLeafPage(index > 0 ? modals[index - 1] : application.MainPage);
                }
                else
                {
                    segments.Add(segment);
                    page = null;
                }
            }
            segments.Reverse();
            return "/" + string.Join("/", segments);
        }
    }
}
