/*
 * Builds a wrap layout of image-and-name tiles, one for each sub-type group in the bound type
 * group. A tap sends a ViewCatalogItem message carrying the tapped group, and MaterialMenuView
 * receives it and runs ViewMaterialItemCommand. Unlike the sub-type template, this template has no
 * view-only switch, so every tap follows the same route.
 */
using Module.Catalog.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Module.Catalog.Views.Templates
{
    public partial class MaterialTypeMenuTemplate : ContentView
    {
        public CatalogTypeGroupViewModel Menus
        {
            get => (CatalogTypeGroupViewModel)GetValue(MenusProperty);
            set => SetValue(MenusProperty, value);
        }
        public static readonly BindableProperty MenusProperty =
            BindableProperty.Create(nameof(Menus), typeof(CatalogTypeGroupViewModel), typeof(MaterialTypeMenuTemplate),
                propertyChanged: (bindable, oldVal, newVal) =>
                {
                    var page = (MaterialTypeMenuTemplate)bindable;
                    var newMenu = (CatalogTypeGroupViewModel)newVal;
                    // A null group keeps the current tiles; a non-null one clears the layout
                    // first, so rebinding replaces the tiles rather than adding to them.
                    if(newMenu != null)
                    {
                        var items = newMenu.CatalogSubTypes;
                        page.wrapLayout.Children.Clear();

                        items.ForEach(x =>
                        {
                            var gestureData = new TapGestureRecognizer();
                            // The tile's sub-type group is stored as the CommandParameter and read
                            // back from TappedEventArgs.Parameter.
                            gestureData.CommandParameter = x;
                            gestureData.Tapped += async (s, a) =>
                            {
                                // The template instance, not the recognizer, is passed on so that
                                // it becomes the message sender.
                                await ViewMaterialMenuAsync(page, a);
                            };

                            // A relative or malformed ImageUri makes the Uri constructor throw,
                            // which ends the rebuild after the tiles already added; images may be
                            // served from cache for up to one minute.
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
                            // Tiles are 80 wide and 100 tall, ten less in height than sub-type
                            // tiles, with the image in row 0 and the sub-type group name in row 1.
                            var grid = new Grid
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                WidthRequest = 80,
                                HeightRequest = 100,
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
                                            Text = x.SubTypeGroup,
                                            Style = (Style)Application.Current.Resources["IconLabelInvertedStyle"],
                                        }, 0, 1
                                    },
                                },
                            };

                            page.wrapLayout.Children.Add(grid);
                        });
                    }
                });

        private static async Task ViewMaterialMenuAsync(object sender, EventArgs args)
        {
            // The cast needs the tap parameter to be a CatalogSubTypeGroupViewModel, which holds
            // because each recognizer was given its own x as CommandParameter.
            var catalogItem = (CatalogSubTypeGroupViewModel)((TappedEventArgs)args).Parameter;
            // Subscribers must use these exact sender and argument types; MaterialMenuView does,
            // and sends the group to ViewMaterialItemCommand.
            MessagingCenter.Send<MaterialTypeMenuTemplate, Models.CatalogSubTypeGroupViewModel>((MaterialTypeMenuTemplate)sender, "ViewCatalogItem", catalogItem);
        }
        public MaterialTypeMenuTemplate()
        {
            InitializeComponent();
        }
    }
}
