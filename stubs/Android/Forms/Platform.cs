// Stands in for Xamarin.Forms.Platform.Android's Platform: the app's pages as shown on the screen. Whenever the
// main looper runs out of work, and at once for a new main page (attached to the window as it is set), it brings
// the native side up to date as layout passes do on a phone: every element in the app's tree is platform-enabled
// and gets its exported renderer, the item views of CollectionView/CarouselView are made from their templates,
// and the pages that came into or left view get Appearing/Disappearing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>An item of a CollectionView or CarouselView with the view made for it.</summary>
    public sealed class RealizedItem
    {
        internal RealizedItem(object item, View view, bool isGroupHeader)
        {
            Item = item;
            View = view;
            IsGroupHeader = isGroupHeader;
        }

        public object Item { get; }

        public View View { get; }

        public bool IsGroupHeader { get; }
    }

    public class Platform
    {
        public static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), null);

        private readonly Context _context;
        private readonly Application _application;
        private readonly ConditionalWeakTable<ItemsView, ItemsState> _items = new ConditionalWeakTable<ItemsView, ItemsState>();
        private readonly ConditionalWeakTable<ListView, object> _lists = new ConditionalWeakTable<ListView, object>();
        private readonly ConditionalWeakTable<VisualElement, object> _failed = new ConditionalWeakTable<VisualElement, object>();
        private List<Page> _appeared = new List<Page>();
        private bool _dirty = true;
        private bool _paused;
        private bool _syncing;

        private Platform(Context context, Application application)
        {
            _context = context;
            _application = application;
            application.PropertyChanged += OnApplicationPropertyChanged;
            application.DescendantAdded += OnDescendantAdded;
            application.DescendantRemoved += OnDescendantRemoved;
            application.ModalPushed += OnModalChanged;
            application.ModalPopped += OnModalChanged;
            Looper.MainLooper.Idle += Sync;
        }

        internal static Platform Current { get; private set; }

        /// <summary>The page on top: the last modal page, else the main page.</summary>
        public static Page RootPage
        {
            get
            {
                var application = Application.Current;
                var modals = application?.MainPage?.Navigation.ModalStack;
                return modals != null && modals.Count > 0 ? modals[modals.Count - 1] : application?.MainPage;
            }
        }

        /// <summary>The pages in view, from the root page down to the page shown.</summary>
        public static IReadOnlyList<Page> VisiblePages => Current?._appeared.ToArray() ?? new Page[0];

        public static IVisualElementRenderer GetRenderer(VisualElement element) => (IVisualElementRenderer)element.GetValue(RendererProperty);

        public static void SetRenderer(VisualElement element, IVisualElementRenderer renderer) => element.SetValue(RendererProperty, renderer);

        /// <summary>The views made for the items of a CollectionView or CarouselView, in order.</summary>
        public static IReadOnlyList<RealizedItem> GetItemViews(ItemsView itemsView)
        {
            var platform = Current;
            if (platform == null || !platform._items.TryGetValue(itemsView, out var state))
            {
                return new RealizedItem[0];
            }
            return state.Views.ToArray();
        }

        /// <summary>The user taps tab <paramref name="index"/> of a tabbed page.</summary>
        public static void TapTab(TabbedPage page, int index)
        {
            if (GetRenderer(page) is TabbedPageRenderer renderer)
            {
                renderer.TapTab(index);
            }
            else
            {
                page.CurrentPage = page.Children[index];
            }
        }

        internal static void Attach(Context context, Application application)
        {
            Current?.Detach();
            Current = new Platform(context, application);
            Looper.MainLooper.Post(() => { });
        }

        internal static void SetPaused(bool paused)
        {
            var platform = Current;
            if (platform != null && platform._paused != paused)
            {
                platform._paused = paused;
                platform.UpdateAppearing();
            }
        }

        private void Detach()
        {
            _application.PropertyChanged -= OnApplicationPropertyChanged;
            _application.DescendantAdded -= OnDescendantAdded;
            _application.DescendantRemoved -= OnDescendantRemoved;
            _application.ModalPushed -= OnModalChanged;
            _application.ModalPopped -= OnModalChanged;
            Looper.MainLooper.Idle -= Sync;
        }

        private void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
            {
                _dirty = true;
                Sync();
            }
        }

        private void OnDescendantAdded(object sender, ElementEventArgs e) => _dirty = true;

        private void OnModalChanged(object sender, EventArgs e) => _dirty = true;

        private void OnDescendantRemoved(object sender, ElementEventArgs e)
        {
            if (e.Element is VisualElement element && GetRenderer(element) is IVisualElementRenderer renderer)
            {
                SetRenderer(element, null);
                renderer.Dispose();
            }
        }

        private void Sync()
        {
            if (_syncing)
            {
                return;
            }
            _syncing = true;
            try
            {
                SyncCore();
            }
            finally
            {
                _syncing = false;
            }
        }

        private void SyncCore()
        {
            // Renderers are made when the main looper goes idle, in up to five walks of the whole
            // tree while a walk leaves it dirty, whereas Xamarin.Forms makes them as pages are set
            // and laid out.
            for (int pass = 0; _dirty && pass < 5; pass++)
            {
                _dirty = false;
                var roots = new List<Element>();
                if (_application.MainPage != null)
                {
                    roots.Add(_application.MainPage);
                    roots.AddRange(_application.MainPage.Navigation.ModalStack);
                }
                foreach (var root in roots)
                {
                    Walk(root);
                }
            }
            UpdateAppearing();
        }

        private void Walk(Element element)
        {
            if (element is VisualElement visualElement)
            {
                if (!visualElement.IsPlatformEnabled)
                {
                    visualElement.IsPlatformEnabled = true;
                }
                EnsureRenderer(visualElement);
            }
            if (element is ItemsView itemsView)
            {
                Realize(itemsView);
            }
            // Grouped ListViews are not walked through their templated cells in this stub, though
            // Xamarin.Forms renders grouped lists as well.
            if (element is ListView listView && !listView.IsGroupingEnabled)
            {
                if (!_lists.TryGetValue(listView, out _))
                {
                    _lists.Add(listView, listView);
                    ((INotifyCollectionChanged)((ITemplatedItemsView<Cell>)listView).TemplatedItems).CollectionChanged += (sender, e) => _dirty = true;
                }
                foreach (var cell in ((ITemplatedItemsView<Cell>)listView).TemplatedItems.ToList())
                {
                    if (cell is ViewCell viewCell && viewCell.View != null)
                    {
                        Walk(viewCell.View);
                    }
                }
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                Walk(child);
            }
        }

        private void EnsureRenderer(VisualElement element)
        {
            if (GetRenderer(element) != null || _failed.TryGetValue(element, out _))
            {
                return;
            }
            var type = Registrar.Registered.GetHandlerTypeForObject(element);
            if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type))
            {
                return;
            }
            try
            {
                var renderer = (IVisualElementRenderer)Activator.CreateInstance(type, _context);
                SetRenderer(element, renderer);
                renderer.SetElement(element);
            }
            catch (Exception ex)
            {
                // A renderer that throws on creation or in SetElement is reported to the looper
                // and never tried again for that element, while Xamarin.Forms lets the exception
                // propagate.
                _failed.Add(element, type);
                Looper.Report(ex is System.Reflection.TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex);
            }
        }

        private void UpdateAppearing()
        {
            var visible = new List<Page>();
            if (!_paused && Application.Current == _application)
            {
                CollectVisible(RootPage, visible);
            }
            var gone = _appeared.Where(p => !visible.Contains(p)).Reverse().ToList();
            var fresh = visible.Where(p => !_appeared.Contains(p)).ToList();
            _appeared = visible;
            foreach (var page in gone)
            {
                page.SendDisappearing();
            }
            foreach (var page in fresh)
            {
                page.SendAppearing();
            }
        }

        private static void CollectVisible(Page page, List<Page> visible)
        {
            if (page == null || visible.Contains(page))
            {
                return;
            }
            visible.Add(page);
            if (page is FlyoutPage flyoutPage)
            {
                if (flyoutPage.IsPresented)
                {
                    CollectVisible(flyoutPage.Flyout, visible);
                }
                CollectVisible(flyoutPage.Detail, visible);
            }
            else if (page is IPageContainer<Page> container)
            {
                CollectVisible(container.CurrentPage, visible);
            }
        }

        private void Realize(ItemsView itemsView)
        {
            if (!_items.TryGetValue(itemsView, out var state))
            {
                state = new ItemsState();
                _items.Add(itemsView, state);
                itemsView.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == ItemsView.ItemsSourceProperty.PropertyName || e.PropertyName == ItemsView.ItemTemplateProperty.PropertyName
                        || e.PropertyName == ItemsView.EmptyViewProperty.PropertyName || e.PropertyName == "IsGrouped")
                    {
                        state.Stale = true;
                        _dirty = true;
                    }
                };
            }
            if (!state.Stale)
            {
                return;
            }
            state.Stale = false;
            if (state.Observed != null)
            {
                state.Observed.CollectionChanged -= state.OnCollectionChanged;
            }
            state.OnCollectionChanged = (sender, e) =>
            {
                state.Stale = true;
                _dirty = true;
            };
            state.Observed = itemsView.ItemsSource as INotifyCollectionChanged;
            if (state.Observed != null)
            {
                state.Observed.CollectionChanged += state.OnCollectionChanged;
            }

            var old = state.Views;
            var views = new List<RealizedItem>();
            var grouped = itemsView is GroupableItemsView groupable && groupable.IsGrouped;
            // Every item gets its view at once, in source order, whereas the Android
            // CollectionView makes views only for the items its RecyclerView shows.
            foreach (var item in itemsView.ItemsSource?.Cast<object>().ToList() ?? new List<object>())
            {
                if (grouped)
                {
                    views.Add(Make(itemsView, ((GroupableItemsView)itemsView).GroupHeaderTemplate, item, true, old));
                    foreach (var groupItem in (item as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
                    {
                        views.Add(Make(itemsView, itemsView.ItemTemplate, groupItem, false, old));
                    }
                }
                else
                {
                    views.Add(Make(itemsView, itemsView.ItemTemplate, item, false, old));
                }
            }
            // An EmptyView that is not a View, such as a string, shows nothing in this stub, while
            // Xamarin.Forms turns it into text.
            if (views.Count == 0 && itemsView.EmptyView is View emptyView)
            {
                views.Add(old.FirstOrDefault(r => r.View == emptyView) ?? new RealizedItem(null, emptyView, false));
            }
            state.Views = views;
            foreach (var gone in old.Where(r => !views.Contains(r)))
            {
                itemsView.RemoveLogicalChild(gone.View);
            }
            foreach (var added in views.Where(r => !old.Contains(r)))
            {
                itemsView.AddLogicalChild(added.View);
            }
        }

        private static RealizedItem Make(ItemsView itemsView, DataTemplate template, object item, bool isGroupHeader, List<RealizedItem> old)
        {
            var reused = old.FirstOrDefault(r => ReferenceEquals(r.Item, item) && r.IsGroupHeader == isGroupHeader);
            if (reused != null)
            {
                return reused;
            }
            View view;
            var selected = template?.SelectDataTemplate(item, itemsView);
            if (selected != null)
            {
                var content = selected.CreateContent();
                view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
            }
            else
            {
                view = new Label { Text = item?.ToString() };
            }
            view.BindingContext = item;
            return new RealizedItem(item, view, isGroupHeader);
        }

        private sealed class ItemsState
        {
            public bool Stale = true;
            public List<RealizedItem> Views = new List<RealizedItem>();
            public INotifyCollectionChanged Observed;
            public NotifyCollectionChangedEventHandler OnCollectionChanged;
        }
    }
}
