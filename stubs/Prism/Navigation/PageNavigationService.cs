// Stands in for Prism (Prism.Forms navigation service): a plain stand-in written from the
// callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Prism.Behaviors;
using Prism.Common;
using Prism.Ioc;
using Xamarin.Forms;

namespace Prism.Navigation
{
    /// <summary>
    /// Navigation from one page (Page; none for the application's own service, which then goes
    /// on from the page shown). Each segment of a URI names a registered page. A leading '/'
    /// makes the first page the main page. A navigation page holds the pages that follow it, a
    /// tabbed page selects the tab a segment names, and a page shown outside any navigation page
    /// gets the next one pushed modally. Pages and view models take part through IInitialize,
    /// INavigationAware and IDestructible.
    /// </summary>
    public class PageNavigationService : INavigationService, IPageAware
    {
        private static int _navigations;
        private readonly IContainerProvider _container;

        public PageNavigationService(IContainerProvider container)
        {
            _container = container;
        }

        public Page Page { get; set; }

        /// <summary>
        /// True while a navigation service changes pages, so that pops it makes are not taken
        /// for the device's Back.
        /// </summary>
        public static bool IsNavigating => Volatile.Read(ref _navigations) > 0;

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            return Run($"NavigateAsync({name})", () =>
            {
                if (string.IsNullOrWhiteSpace(name))
                {
                    throw new ArgumentException("No page name given.", nameof(name));
                }
                var segments = UriParsingHelper.GetUriSegments(name);
                var current = name.StartsWith("/") ? null : GetCurrentPage();
                return ProcessNavigation(current, segments, parameters, useModalNavigation, animated);
            });
        }

        public Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            return NavigateAsync(uri.IsAbsoluteUri ? uri.PathAndQuery : uri.OriginalString, parameters, useModalNavigation, animated);
        }

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            return Run("GoBackAsync", async () =>
            {
                var application = Application.Current;
                var page = GetCurrentPage() ?? throw new InvalidOperationException("No page is shown.");
                var segmentParameters = UriParsingHelper.GetSegmentParameters(null, parameters);
                Page popped;
                Page shown;
                if (UseModalGoBack(page, useModalNavigation))
                {
                    if (application.MainPage.Navigation.ModalStack.Count == 0)
                    {
                        throw new InvalidOperationException("There is no page to go back to.");
                    }
                    popped = await application.MainPage.Navigation.PopModalAsync(animated);
                    shown = PageUtilities.GetTopPage(application);
                }
                else
                {
                    var navigationPage = page as NavigationPage ?? PageUtilities.GetNavigationPageParent(page);
                    if (navigationPage == null || navigationPage.Navigation.NavigationStack.Count < 2)
                    {
                        throw new InvalidOperationException("There is no page to go back to.");
                    }
                    popped = await navigationPage.PopAsync(animated);
                    shown = navigationPage.CurrentPage;
                }
                if (popped == null)
                {
                    throw new InvalidOperationException("Going back was cancelled.");
                }
                PageUtilities.OnNavigatedFrom(PageUtilities.GetShownPages(popped, true), segmentParameters);
                PageUtilities.OnNavigatedTo(PageUtilities.GetShownPages(shown, true), segmentParameters);
                PageUtilities.DestroyPage(popped);
            });
        }

        public Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters = null)
        {
            return Run("GoBackToRootAsync", async () =>
            {
                var page = GetCurrentPage() ?? throw new InvalidOperationException("No page is shown.");
                var navigationPage = page as NavigationPage ?? PageUtilities.GetNavigationPageParent(page)
                    ?? throw new InvalidOperationException("The page is not in a NavigationPage.");
                var segmentParameters = UriParsingHelper.GetSegmentParameters(null, parameters);
                var pagesToDestroy = navigationPage.Navigation.NavigationStack.Skip(1).Reverse().ToList();
                await navigationPage.PopToRootAsync(false);
                foreach (var destroyPage in pagesToDestroy)
                {
                    PageUtilities.OnNavigatedFrom(PageUtilities.GetShownPages(destroyPage, true), segmentParameters);
                    PageUtilities.DestroyPage(destroyPage);
                }
                PageUtilities.OnNavigatedTo(PageUtilities.GetShownPages(navigationPage.RootPage, true), segmentParameters);
            });
        }

        /// <summary>
        /// The device's Back removed the page: it is navigated from and destroyed, and the page
        /// shown now is navigated to.
        /// </summary>
        public static void HandleSystemGoBack(Page poppedPage, Page shownPage)
        {
            var parameters = new NavigationParameters();
            PageUtilities.OnNavigatedFrom(PageUtilities.GetShownPages(poppedPage, true), parameters);
            PageUtilities.OnNavigatedTo(PageUtilities.GetShownPages(shownPage, true), parameters);
            PageUtilities.DestroyPage(poppedPage);
            PageUtilities.UpdateActiveTabs(Application.Current);
        }

        private Page GetCurrentPage()
        {
            return Page ?? PageUtilities.GetTopPage(Application.Current);
        }

        private static async Task<INavigationResult> Run(string what, Func<Task> navigation)
        {
            Interlocked.Increment(ref _navigations);
            try
            {
                await navigation();
                PageUtilities.UpdateActiveTabs(Application.Current);
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                // Failures are also written to the standard error stream here. Prism's own service
                // does not do this: it reports a failure only through the returned result's
                // Success flag and Exception.
                Console.Error.WriteLine($"{what} failed: {ex.GetType().Name}: {ex.Message}");
                return new NavigationResult { Success = false, Exception = ex };
            }
            finally
            {
                Interlocked.Decrement(ref _navigations);
            }
        }

        private async Task ProcessNavigation(Page currentPage, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            if (segments.Count == 0)
            {
                return;
            }
            var nextSegment = segments.Dequeue();
            if (currentPage == null)
            {
                await ProcessNavigationForRootPage(nextSegment, segments, parameters, useModalNavigation, animated);
                return;
            }
            var segmentParameters = UriParsingHelper.GetSegmentParameters(nextSegment);
            if (segmentParameters.ContainsKey(KnownNavigationParameters.UseModalNavigation))
            {
                useModalNavigation = segmentParameters.GetValue<bool>(KnownNavigationParameters.UseModalNavigation);
            }
            if (currentPage is NavigationPage navigationPage)
            {
                await ProcessNavigationForNavigationPage(navigationPage, nextSegment, segments, parameters, animated);
            }
            else if (currentPage is TabbedPage tabbedPage)
            {
                await ProcessNavigationForTabbedPage(tabbedPage, nextSegment, segments, parameters, useModalNavigation, animated);
            }
            else
            {
                await ProcessNavigationForPage(currentPage, nextSegment, segments, parameters, useModalNavigation, animated);
            }
        }

        /// <summary>
        /// The first page of an absolute URI replaces the main page; the pages shown before are
        /// destroyed.
        /// </summary>
        private async Task ProcessNavigationForRootPage(string nextSegment, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            var application = Application.Current;
            var fromPage = GetCurrentPage();
            var nextPage = CreatePageFromSegment(nextSegment);
            await ProcessNavigation(nextPage, segments, parameters, useModalNavigation, animated);

            var oldPage = application.MainPage;
            var oldModalPages = oldPage?.Navigation.ModalStack.ToList() ?? new List<Page>();
            await DoNavigateAction(fromPage, nextSegment, nextPage, parameters, async () =>
            {
                while (oldModalPages.Count > 0 && oldModalPages.Contains(application.MainPage.Navigation.ModalStack.LastOrDefault()))
                {
                    await application.MainPage.Navigation.PopModalAsync(false);
                }
                application.MainPage = nextPage;
            });
            foreach (var modalPage in Enumerable.Reverse(oldModalPages))
            {
                PageUtilities.DestroyPage(modalPage);
            }
            if (oldPage != null && oldPage != nextPage)
            {
                PageUtilities.DestroyPage(oldPage);
            }
        }

        /// <summary>
        /// From a page inside a navigation page, the next page is pushed on that navigation page;
        /// from any other page it is pushed modally.
        /// </summary>
        private async Task ProcessNavigationForPage(Page currentPage, string nextSegment, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            var nextPage = CreatePageFromSegment(nextSegment);
            var useModal = useModalNavigation ?? !PageUtilities.HasNavigationPageParent(currentPage);
            if (!useModal)
            {
                var navigationPage = PageUtilities.GetNavigationPageParent(currentPage)
                    ?? throw new InvalidOperationException($"{nextSegment} can't be pushed: {currentPage.GetType().Name} is not in a NavigationPage.");
                await DoNavigateAction(currentPage, nextSegment, nextPage, parameters, () => navigationPage.PushAsync(nextPage, animated));
                await ProcessNavigation(nextPage, segments, parameters, useModalNavigation, animated);
            }
            else
            {
                await ProcessNavigation(nextPage, segments, parameters, useModalNavigation, animated);
                await DoNavigateAction(currentPage, nextSegment, nextPage, parameters, () => PageUtilities.GetRootPage(currentPage).Navigation.PushModalAsync(nextPage, animated));
            }
        }

        /// <summary>
        /// An empty navigation page gets the page as its root. Otherwise the page replaces the
        /// navigation page's stack.
        /// </summary>
        private async Task ProcessNavigationForNavigationPage(NavigationPage currentPage, string nextSegment, Queue<string> segments, INavigationParameters parameters, bool animated)
        {
            var oldPages = currentPage.Navigation.NavigationStack.ToList();
            var nextPage = CreatePageFromSegment(nextSegment);
            await DoNavigateAction(currentPage, nextSegment, nextPage, parameters, async () =>
            {
                await currentPage.PushAsync(nextPage, animated && oldPages.Count > 0);
                foreach (var oldPage in oldPages)
                {
                    currentPage.Navigation.RemovePage(oldPage);
                }
            });
            foreach (var oldPage in Enumerable.Reverse(oldPages))
            {
                PageUtilities.DestroyPage(oldPage);
            }
            await ProcessNavigation(nextPage, segments, parameters, null, animated);
        }

        /// <summary>
        /// A segment naming one of the tabs selects it; any other page goes on as from a page.
        /// </summary>
        private async Task ProcessNavigationForTabbedPage(TabbedPage currentPage, string nextSegment, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            var tab = FindTab(currentPage, UriParsingHelper.GetSegmentName(nextSegment));
            if (tab == null)
            {
                await ProcessNavigationForPage(currentPage, nextSegment, segments, parameters, useModalNavigation, animated);
                return;
            }
            if (currentPage.CurrentPage != tab)
            {
                var segmentParameters = UriParsingHelper.GetSegmentParameters(nextSegment, parameters);
                var previousTab = currentPage.CurrentPage;
                var fromPages = PageUtilities.GetShownPages(previousTab, true).ToList();
                currentPage.CurrentPage = tab;
                PageUtilities.OnNavigatedFrom(fromPages, segmentParameters);
                PageUtilities.OnNavigatedTo(PageUtilities.GetShownPages(tab, true), segmentParameters);
            }
            await ProcessNavigation(tab is NavigationPage tabNavigationPage ? tabNavigationPage.CurrentPage : tab, segments, parameters, useModalNavigation, animated);
        }

        private static Page FindTab(TabbedPage tabbedPage, string name)
        {
            var type = PageNavigationRegistry.GetPageType(name);
            foreach (var child in tabbedPage.Children)
            {
                var page = child is NavigationPage navigationPage && navigationPage.RootPage != null ? navigationPage.RootPage : child;
                if (page.GetType() == type || (type == null && page.GetType().Name == name))
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// Initializes the new page, runs the navigation, then tells the pages shown before that
        /// they were navigated from, and the new page that it was navigated to.
        /// </summary>
        private static async Task DoNavigateAction(Page fromPage, string toSegment, Page toPage, INavigationParameters parameters, Func<Task> navigationAction)
        {
            var segmentParameters = UriParsingHelper.GetSegmentParameters(toSegment, parameters);
            var fromPages = PageUtilities.GetShownPages(fromPage, true).ToList();
            PageUtilities.OnInitialized(toPage, segmentParameters);
            await navigationAction();
            PageUtilities.OnNavigatedFrom(fromPages, segmentParameters);
            PageUtilities.OnNavigatedTo(PageUtilities.GetShownPages(toPage, false), segmentParameters);
        }

        private static bool UseModalGoBack(Page page, bool? useModalNavigation)
        {
            if (useModalNavigation.HasValue)
            {
                return useModalNavigation.Value;
            }
            var navigationPage = page as NavigationPage ?? PageUtilities.GetNavigationPageParent(page);
            if (navigationPage == null)
            {
                return true;
            }
            if (navigationPage.Navigation.NavigationStack.Count > 1)
            {
                return false;
            }
            // At the root of its navigation page: going back leaves the navigation page, if it
            // was pushed modally.
            return PageUtilities.GetRootPage(navigationPage) != Application.Current.MainPage;
        }

        private Page CreatePageFromSegment(string segment)
        {
            var name = UriParsingHelper.GetSegmentName(segment);
            var pageType = PageNavigationRegistry.GetPageType(name)
                ?? throw new KeyNotFoundException($"No page is registered for navigation under the name '{name}'.");
            Page page;
            try
            {
                page = (Page)_container.Resolve(pageType);
            }
            catch (Exception ex) when (Cause(ex) != ex)
            {
                ExceptionDispatchInfo.Capture(Cause(ex)).Throw();
                throw;
            }
            ConfigurePage(page, segment);
            return page;
        }

        /// <summary>
        /// The exception a page's constructor threw, out of the container's wrapping.
        /// </summary>
        private static Exception Cause(Exception ex)
        {
            while ((ex is TargetInvocationException || ex.GetType().Name == "ResolutionFailedException") && ex.InnerException != null)
            {
                ex = ex.InnerException;
            }
            return ex;
        }

        private static void ConfigurePage(Page page, string segment)
        {
            // This method attaches only the tab active-aware behavior to tabbed pages and the
            // system Back behavior to navigation pages. Prism's own page setup also gives every
            // page a lifecycle behavior, so IPageLifecycleAware pages and view models get no
            // Appearing or Disappearing calls from this method.
            PageUtilities.SetAutowireViewModel(page);
            if (page is TabbedPage tabbedPage)
            {
                foreach (var child in tabbedPage.Children)
                {
                    PageUtilities.SetAutowireViewModel(child);
                    ConfigurePage(child, null);
                }
                var selectedTab = UriParsingHelper.GetSegmentParameters(segment).GetValue<string>(KnownNavigationParameters.SelectedTab);
                if (!string.IsNullOrEmpty(selectedTab))
                {
                    tabbedPage.CurrentPage = FindTab(tabbedPage, selectedTab) ?? tabbedPage.CurrentPage;
                }
                tabbedPage.Behaviors.Add(new TabbedPageActiveAwareBehavior());
            }
            else if (page is NavigationPage navigationPage)
            {
                foreach (var child in navigationPage.Navigation.NavigationStack)
                {
                    PageUtilities.SetAutowireViewModel(child);
                }
                navigationPage.Behaviors.Add(new NavigationPageSystemGoBackBehavior());
            }
        }
    }
}
