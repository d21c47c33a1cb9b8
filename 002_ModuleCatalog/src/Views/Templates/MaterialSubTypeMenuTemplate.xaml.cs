/*
 * Builds a wrap layout of image-and-name tiles, one for each catalog item in the bound sub-type
 * group, and sends a message when a tile is tapped. Setting Menus rebuilds the tiles. Setting
 * IsViewOnly switches a static flag, and at tap time that flag decides whether the tap goes out as
 * ViewCatalogItem, handled by MaterialItemListView, or as SelectCatalogItem, handled by
 * MaterialMenuView. Because the flag is static, the last IsViewOnly value set on any instance
 * governs taps on every instance.
 */
using Module.Catalog.Models;
using Module.Core.Layout;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Module.Catalog.Views.Templates
{
    public partial class MaterialSubTypeMenuTemplate : ContentView
    {
        /// <summary>
        /// Reports the shared static flag, not a value held by this instance.
        /// </summary>
        public bool IsTitleVisible
        {
            get { return _isViewOnly; }
        }
        /// <summary>
        /// Starts as true, so tiles send ViewCatalogItem until some instance sets IsViewOnly to
        /// something other than "true".
        /// </summary>
        private static bool _isViewOnly = true;
        public static string Title { get; set; }
        private static CatalogOptionViewModel optionViewModel;
        public string IsViewOnly
        {
            get => (string)GetValue(IsViewOnlyProperty);
            set => SetValue(IsViewOnlyProperty, value);
        }
        public static readonly BindableProperty IsViewOnlyProperty =
            BindableProperty.Create(nameof(IsViewOnly), typeof(string), typeof(MaterialSubTypeMenuTemplate),
                propertyChanged: (bindable, oldVal, newVal) =>
                {
                    var page = (MaterialSubTypeMenuTemplate)bindable;
                    // Only the exact string "true" turns view-only on; for example, "True" and
                    // "false" both set the flag to false.
                    _isViewOnly = newVal.ToString() == "true" ? true : false;
                    // Only the true case changes the background; a later false leaves whatever
                    // colour is already set.
                    if(_isViewOnly)
                    {
                        page.parentLayout.BackgroundColor = Color.FromHex("#10000000");
                    }
                });

        public CatalogSubTypeGroupViewModel Menus
        {
            get => (CatalogSubTypeGroupViewModel)GetValue(MenusProperty);
            set => SetValue(MenusProperty, value);
        }
        public static readonly BindableProperty MenusProperty =
            BindableProperty.Create(nameof(Menus), typeof(CatalogSubTypeGroupViewModel), typeof(MaterialSubTypeMenuTemplate),
                propertyChanged: (bindable, oldVal, newVal) =>
                {
                    var page = (MaterialSubTypeMenuTemplate)bindable;
                    var newMenu = (CatalogSubTypeGroupViewModel)newVal;
                    // A null group leaves the existing tiles in place; otherwise all old tiles are
                    // cleared before the new ones are added.
                    if(newMenu != null)
                    {
                        var items = newMenu.CatalogItems;
                        page.wrapLayout.Children.Clear();

                        items.ForEach(x =>
                        {
                            var gestureData = new TapGestureRecognizer();
                            // The item is stored as the CommandParameter and comes back as
                            // TappedEventArgs.Parameter in the handler.
                            gestureData.CommandParameter = x;
                            gestureData.Tapped += (s, a) =>
                            {
                                // Passes the template instance rather than the recognizer, so the
                                // view itself becomes the message sender.
                                ViewMaterialMenuAsync(page, a);
                            };

                            // ImageUri must be an absolute URI, or the Uri constructor throws and
                            // the rebuild stops with only the earlier tiles added; loaded images
                            // are cached for one minute (a TimeSpan of 0 hours, 1 minute, 0
                            // seconds).
                            var contentFrame = new Frame
                            {
                                Style = (Style)Application.Current.Resources["CatalogImageContainerStyle"],
                                Content = new Image
                                {
                                    Source = new UriImageSource
                                    {
                                        Uri = new Uri(x.ImageUri),
                                        CachingEnabled = true,
                                        CacheValidity = new TimeSpan(0, 1, 0),
                                    },
                                    HorizontalOptions = LayoutOptions.Center,
                                    VerticalOptions = LayoutOptions.Center,
                                },
                            };
                            // Each tile requests 80 by 110, with the image frame in row 0 and the
                            // catalog name in row 1, and the whole grid receives the tap.
                            var grid = new Grid
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                WidthRequest = 80,
                                HeightRequest = 110,
                                GestureRecognizers = { gestureData },
                                RowDefinitions = {
                                    new RowDefinition { Height = GridLength.Auto },
                                    new RowDefinition { Height = GridLength.Auto },
                                },
                                ColumnDefinitions = {
                                    new ColumnDefinition { Width = GridLength.Star },
                                },
                                Children ={
                                    { contentFrame, 0, 0 },
                                    {
                                        new Label
                                        {
                                            Text = x.CatalogName,
                                            Style = (Style)Application.Current.Resources["IconLabelInvertedStyle"],
                                        }, 0, 1
                                    },
                                },
                            };

                            page.wrapLayout.Children.Add(grid);
                        });
                    }
                });

        /// <summary>
        /// Runs synchronously despite its name, and it reads the view-only flag when the tap
        /// happens, not when the tile was built.
        /// </summary>
        private static void ViewMaterialMenuAsync(object sender, EventArgs args)
        {
            var catalogItem = (CatalogItemGroupViewModel)((TappedEventArgs)args).Parameter;
            var instance = (MaterialSubTypeMenuTemplate)sender;
            if(_isViewOnly)
            {
                MessagingCenter.Send<MaterialSubTypeMenuTemplate, Models.CatalogItemGroupViewModel>(instance, "ViewCatalogItem", catalogItem);
                return;
            }
            MessagingCenter.Send<MaterialSubTypeMenuTemplate, Models.CatalogItemGroupViewModel>(instance, "SelectCatalogItem", catalogItem);
        }
        public MaterialSubTypeMenuTemplate()
        {
            InitializeComponent();
        }
    }
}
