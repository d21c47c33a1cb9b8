/*
 * Builds the home page entirely in code: a header with title, notification button and a
 * user/balance panel that switches between loading skeletons and content, a white box of menu
 * tiles, and a refreshable banner-and-news list, plus a hidden web view whose navigations go to a
 * command. All bindings resolve against the view model wired by the locator, which the page also
 * casts to HomeViewModel. While the page is visible, menus arrive by message and PopulateMenu
 * rebuilds the tiles through CalculateGrid and CreateLayout. News rows send web-view requests,
 * which go on to WebViewCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Module.Core.Controls;
using Module.Core.Converters;
using Module.Core.Layout;
using Module.Core.Models.Menu;
using Module.Core.Models.News;
using Module.Core.Views.Templates;
using Prism.Behaviors;
using Prism.Mvvm;
using Syriria.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.StateSquid;
using Xamarin.Forms.Xaml;
using Menu = Module.Core.Models.Menu.Menu;

namespace Syriria.Views
{
    public partial class HomeView : ContentPage
    {
        /// <summary>
        /// The menu tiles' container, made by InitializeComponent and filled by PopulateMenu.
        /// </summary>
        WrapLayout wrapLayout;

        public HomeView()
        {
            // Set before the content is built so the page never shows a navigation bar.
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }

        /// <summary>
        /// Looks in the page's own dictionary first, then the application's, so styles added
        /// earlier in InitializeComponent are found here.
        /// </summary>
        private object GetResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Order matters: each resource must be added before a later GetResource reads it, as
        /// BalanceButtonCornerRadius is read by BalanceButtonStyle.
        /// </summary>
        private void InitializeComponent()
        {
            SetValue(ViewModelLocator.AutowireViewModelProperty, (bool?)true);
            Title = "Home";

            Resources.Add("WebNavigatingEventArgsConverter", new WebNavigatingEventArgsConverter());
            Resources.Add("HeaderContainerStyle", new Style(typeof(Frame))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = GetResource("WhiteColor") },
                    new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = new Thickness(0) },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0) },
                    new Setter { Property = Frame.HasShadowProperty, Value = false }
                }
            });
            Resources.Add("TitleContainerStyle", new Style(typeof(Frame))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = GetResource("WhiteColor") },
                    new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = new Thickness(0) },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(5) },
                    new Setter { Property = Frame.HasShadowProperty, Value = false }
                }
            });
            Resources.Add("MainTitleStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = GetResource("AccentColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = GetResource("BigSize") },
                    new Setter { Property = Label.PaddingProperty, Value = new Thickness(10, 0) },
                    new Setter { Property = Label.FontFamilyProperty, Value = GetResource("RalewayBold") }
                }
            });
            Resources.Add("MenuFloatStyle", new Style(typeof(Frame))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = GetResource("DarkBlueColor") },
                    new Setter { Property = Frame.CornerRadiusProperty, Value = 20f },
                    new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = new Thickness(10) },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0) },
                    new Setter { Property = Frame.HasShadowProperty, Value = true }
                }
            });
            Resources.Add("MenuBoxStyle", new Style(typeof(Frame))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = GetResource("WhiteColor") },
                    new Setter { Property = Frame.CornerRadiusProperty, Value = 10f },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = 400d },
                    new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = new Thickness(10) },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(3, 3, 3, 3) },
                    new Setter { Property = Frame.HasShadowProperty, Value = true }
                }
            });
            Resources.Add("MenuTitleStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = GetResource("WhiteColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = GetResource("MediumSize") },
                    new Setter { Property = Label.FontFamilyProperty, Value = GetResource("RalewayBold") }
                }
            });
            Resources.Add("MenuBalanceStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = GetResource("WhiteColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = GetResource("MediumSize") },
                    new Setter { Property = Label.FontFamilyProperty, Value = GetResource("RalewayBold") },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.End },
                    new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center }
                }
            });
            Resources.Add("NotificationButtonStyle", new Style(typeof(ImageButton))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = GetResource("WhiteColor") },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.End },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = 28d },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 28d },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0, 0, 28, 0) }
                }
            });

            int balanceButtonCornerRadius = 0;
            if (Device.RuntimePlatform == "iOS")
            {
                balanceButtonCornerRadius = 12;
            }
            else if (new[] { "Android", "UWP", "WinRT", "WinPhone" }.Contains(Device.RuntimePlatform))
            {
                balanceButtonCornerRadius = 20;
            }
            Resources.Add("BalanceButtonCornerRadius", balanceButtonCornerRadius);

            Resources.Add("BalanceButtonStyle", new Style(typeof(ImageButton))
            {
                Setters =
                {
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.StartAndExpand },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = 25d },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 25d },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = GetResource("AccentColor") },
                    new Setter { Property = ImageButton.PaddingProperty, Value = new Thickness(0) },
                    new Setter { Property = ImageButton.CornerRadiusProperty, Value = GetResource("BalanceButtonCornerRadius") }
                }
            });
            Resources.Add("BannerTitleStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = 22d },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Yellow },
                    new Setter { Property = Label.FontFamilyProperty, Value = GetResource("RalewayBold") },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center }
                }
            });
            Resources.Add("BannerSubtitleStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = 12d },
                    new Setter { Property = Label.FontFamilyProperty, Value = GetResource("RalewayBold") },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center },
                    new Setter { Property = Label.TextColorProperty, Value = GetResource("WhiteColor") }
                }
            });

            // Header: title bar and user / wallet panel
            var titleGrid = new Grid
            {
                RowDefinitions = { new RowDefinition { Height = new GridLength(50) } },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            var titleLabel = new Label
            {
                Style = (Style)GetResource("MainTitleStyle"),
                VerticalTextAlignment = TextAlignment.Center,
                Text = "Contoso Wallet"
            };
            Grid.SetColumn(titleLabel, 0);
            titleGrid.Children.Add(titleLabel);

            var notificationButton = new ImageButton
            {
                Source = "ic_notifications.png",
                Style = (Style)GetResource("NotificationButtonStyle")
            };
            notificationButton.SetBinding(ImageButton.CommandProperty, "OpenWaitingPaymentOrdersCommand");
            Grid.SetColumn(notificationButton, 1);
            titleGrid.Children.Add(notificationButton);

            var titleFrame = new Frame
            {
                Style = (Style)GetResource("TitleContainerStyle"),
                Content = new StackLayout { Children = { titleGrid } }
            };

            var userLoadingGrid = new Grid
            {
                Padding = new Thickness(10, 10, 10, 10),
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) }
                }
            };
            var userNameSkeleton = new SkeletonView
            {
                CornerRadius = 6,
                HeightRequest = 40,
                BackgroundColor = (Color)GetResource("LoadingStateColor"),
                WidthRequest = 120
            };
            Grid.SetRow(userNameSkeleton, 0);
            Grid.SetColumn(userNameSkeleton, 0);
            userLoadingGrid.Children.Add(userNameSkeleton);
            var balanceSkeleton = new SkeletonView
            {
                CornerRadius = 6,
                HeightRequest = 40,
                BackgroundColor = (Color)GetResource("LoadingStateColor"),
                WidthRequest = 100,
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetRow(balanceSkeleton, 0);
            Grid.SetColumn(balanceSkeleton, 1);
            userLoadingGrid.Children.Add(balanceSkeleton);

            var userNameLabel = new Label
            {
                Style = (Style)GetResource("MenuTitleStyle"),
                VerticalTextAlignment = TextAlignment.Center
            };
            userNameLabel.SetBinding(Label.TextProperty, "UserName");

            var balanceStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            var openWalletTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            openWalletTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenWalletPageCommand");
            balanceStack.GestureRecognizers.Add(openWalletTap);

            var balanceLabel = new Label
            {
                Style = (Style)GetResource("MenuBalanceStyle"),
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            balanceLabel.SetBinding(Label.TextProperty, new Binding("Wallet.Balance", converter: (IValueConverter)GetResource("CurrencyConverter"), converterParameter: "id-ID"));
            balanceStack.Children.Add(balanceLabel);

            var balanceButton = new ImageButton
            {
                Style = (Style)GetResource("BalanceButtonStyle"),
                Source = "ic_expand_more.png"
            };
            balanceButton.SetBinding(ImageButton.CommandProperty, "OpenWalletPageCommand");
            balanceStack.Children.Add(balanceButton);

            var userStateLayout = new StackLayout();
            userStateLayout.SetBinding(StateLayout.CurrentStateProperty, "UserState");
            var userStateViews = (ICollection<StateView>)userStateLayout.GetValue(StateLayout.StateViewsProperty);
            userStateViews.Add(new StateView { StateKey = State.Loading, Content = userLoadingGrid });
            userStateViews.Add(new StateView
            {
                StateKey = State.Success,
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(10, 10, 10, 0),
                    Children = { userNameLabel, balanceStack }
                }
            });

            wrapLayout = new WrapLayout();
            var menuBoxFrame = new Frame
            {
                Style = (Style)GetResource("MenuBoxStyle"),
                Content = new StackLayout { Children = { wrapLayout } }
            };

            var menuFloatFrame = new Frame
            {
                Style = (Style)GetResource("MenuFloatStyle"),
                Content = new StackLayout { Children = { userStateLayout, menuBoxFrame } }
            };

            var headerStack = new StackLayout
            {
                Padding = Device.RuntimePlatform == "iOS" ? new Thickness(0, 40, 0, 0) : new Thickness(0),
                Children = { titleFrame, menuFloatFrame }
            };
            var headerFrame = new CustomFrame
            {
                Style = (Style)GetResource("HeaderContainerStyle"),
                Content = headerStack
            };

            // Banner and news
            var bannerFrame = new Frame
            {
                Padding = new Thickness(0, -5, 0, -8),
                Margin = new Thickness(0),
                CornerRadius = 10f,
                IsClippedToBounds = true,
                Content = new Image
                {
                    Source = "home_banner",
                    Aspect = Aspect.Fill,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 150
                }
            };

            var newsLoadingGrid = new Grid
            {
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } },
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } }
            };
            var newsSkeleton = new SkeletonView
            {
                CornerRadius = 6,
                BackgroundColor = (Color)GetResource("LoadingStateColor"),
                HeightRequest = 200,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(newsSkeleton, 0);
            Grid.SetColumn(newsSkeleton, 0);
            newsLoadingGrid.Children.Add(newsSkeleton);

            var newsLoadingStack = new StackLayout
            {
                Padding = new Thickness(0, 10, 0, 0),
                Children =
                {
                    new Label { Text = "Berita", Style = (Style)GetResource("TitleStyle") },
                    new Frame
                    {
                        Padding = new Thickness(0),
                        Margin = new Thickness(0, 5),
                        CornerRadius = 10f,
                        IsClippedToBounds = true,
                        Content = newsLoadingGrid
                    }
                }
            };

            var newsListView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                SeparatorVisibility = SeparatorVisibility.None,
                HasUnevenRows = true,
                SelectionMode = ListViewSelectionMode.None,
                ItemTemplate = new DataTemplate(LoadNewsItemTemplate)
            };
            newsListView.SetBinding(ListView.ItemsSourceProperty, "News");

            var newsStack = new StackLayout
            {
                Children =
                {
                    new Label { Text = "Berita", Style = (Style)GetResource("TitleStyle") },
                    newsListView
                }
            };

            var newsStateLayout = new StackLayout();
            newsStateLayout.SetBinding(StateLayout.CurrentStateProperty, "NewsState");
            var newsStateViews = (ICollection<StateView>)newsStateLayout.GetValue(StateLayout.StateViewsProperty);
            newsStateViews.Add(new StateView { StateKey = State.Loading, Content = newsLoadingStack });
            newsStateViews.Add(new StateView { StateKey = State.Success, Content = newsStack });

            var pageStack = new StackLayout
            {
                Style = (Style)GetResource("PageStyle"),
                Children = { bannerFrame, newsStateLayout }
            };

            var refreshView = new RefreshView
            {
                Content = new ScrollView { Content = pageStack }
            };
            refreshView.SetBinding(RefreshView.CommandProperty, "RefreshCommand");
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsRefreshing");

            // Hidden web view for login navigation
            var loginWebView = new WebView();
            loginWebView.SetBinding(WebView.SourceProperty, "LoginUrl");
            AbsoluteLayout.SetLayoutBounds(loginWebView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(loginWebView, AbsoluteLayoutFlags.All);

            var navigatingBehavior = new EventToCommandBehavior
            {
                EventName = "Navigating",
                EventArgsConverter = (IValueConverter)GetResource("WebNavigatingEventArgsConverter")
            };
            navigatingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "NavigateCommand");
            loginWebView.Behaviors.Add(navigatingBehavior);

            var webViewLayout = new AbsoluteLayout { IsVisible = false };
            webViewLayout.Children.Add(loginWebView);

            Content = new StackLayout
            {
                Children = { headerFrame, refreshView, webViewLayout }
            };
        }

        /// <summary>
        /// One news row: the news template on a white background.
        /// </summary>
        private object LoadNewsItemTemplate()
        {
            // Rows are recycled by the list, so each call must return a new cell.
            return new ViewCell { View = new NewsTemplate { BackgroundColor = Color.White } };
        }

        protected override void OnAppearing()
        {
            MessagingCenter.Subscribe<HomeViewModel, List<Menu>>(this, "ChangeMenuTab", (s, a) =>
            {
                // IsBusy is held only while the tiles are rebuilt on the messaging thread.
                IsBusy = true;
                PopulateMenu(a);
                IsBusy = false;
            });

            MessagingCenter.Subscribe<NewsTemplate, string>(this, "OpenWebView", (s, a) =>
            {
                ((HomeViewModel)BindingContext).WebViewCommand.Execute(a);
            });

            // Menus sent while the page was hidden were missed, so a page without tiles asks for
            // them again.
            if (wrapLayout.Children.Count == 0 && ((HomeViewModel)BindingContext).Menus != null)
            {
                ((HomeViewModel)BindingContext).InitializeMenu();
            }

            // Each appearance adds fresh subscriptions, which OnDisappearing removes, so a message
            // is handled at most once per subscription.
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<HomeViewModel, List<Menu>>(this, "ChangeMenuTab");
            MessagingCenter.Unsubscribe<NewsTemplate, string>(this, "OpenWebView");

            base.OnDisappearing();
        }

        /// <summary>
        /// Places tiles left to right, wrapping after the fourth column; for six menus the grid has
        /// two rows, tiles at columns 0 to 3 of row 0, then columns 0 and 1 of row 1.
        /// </summary>
        Grid CreateLayout(List<Menu> menus)
        {
            var gridLayout = CalculateGrid(menus);
            int col = 0, row = 0;

            menus.ForEach(x =>
            {
                var grid = new Grid
                {
                    WidthRequest = 80,
                    HeightRequest = 80,
                    Padding = new Thickness(0, 0, 0, 10),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                    }
                };

                var icon = new Image
                {
                    Source = ImageSource.FromFile(x.ImageUrl),
                    Style = (Style)Application.Current.Resources["MenuIconStyle"]
                };
                grid.Children.Add(icon, 0, 0);

                var label = new Label
                {
                    Text = x.Name,
                    Style = (Style)Application.Current.Resources["IconLabelInvertedStyle"]
                };
                grid.Children.Add(label, 0, 1);

                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.CommandParameter = x;
                // Each tile's handler captures its own menu, so a tap navigates to that tile's
                // menu.
                tapGestureRecognizer.Tapped += async (s, a) =>
                {
                    await NavigateMenuAsync(s, x);
                };
                grid.GestureRecognizers.Add(tapGestureRecognizer);

                // This overload takes the column first, then the row.
                gridLayout.Children.Add(grid, col, row);

                col++;
                if (col > 3)
                {
                    col = 0;
                    row++;
                }
            });


            return gridLayout;
        }

        public void PopulateMenu(List<Menu> menus)
        {
            // Cleared first so a repeated call replaces the tiles instead of stacking a second
            // grid.
            wrapLayout.Children.Clear();
            var gridView = CreateLayout(menus);
            wrapLayout.Children.Add(gridView);
        }

        Grid CalculateGrid(List<Menu> menus)
        {
            // calculate grid columns per row
            var columnsPerRow = 4;
            // Decimal division keeps the remainder, so 5 menus give 2 rows, not 1; an empty list
            // gives no rows.
            var calculateRows = Math.Ceiling((decimal) menus.Count / columnsPerRow);

            var grid = new Grid();
            // generate grid columns per row
            for (var col = 0; col < columnsPerRow; col++)
            {
                // Four columns of 25 star each share the width equally.
                grid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(25, GridUnitType.Star)
                });
            }

            // generate grid rows
            for (var row = 0; row < calculateRows; row++)
            {
                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = GridLength.Auto
                });
            }

            return grid;
        }

        /// <summary>
        /// Hands the menu to the view model's NavigateCommand, which decides where to go.
        /// </summary>
        public async Task NavigateMenuAsync(object sender, Menu menu)
        {
            ((HomeViewModel) BindingContext).NavigateCommand.Execute(menu);
        }
    }
}
