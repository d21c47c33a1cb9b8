using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Module.Core.Models.Menu;
using Module.Core.Models.News;
using Module.Core.Views.Templates;
using Syriria.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.StateSquid;
using Xamarin.Forms.Xaml;

namespace Syriria.Views
{
    public partial class HomeView : ContentPage
    {
        public HomeView()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Subscriptions are added on appearing and removed on disappearing, so a hidden page
            // does not rebuild tiles or open web views, and reappearing does not stack duplicate
            // handlers.
            MessagingCenter.Subscribe<HomeViewModel, List<Menu>>(this, "ChangeMenuTab", (s, a) =>
            {
                // IsBusy is set around the rebuild so bound busy indicators show while tiles are
                // recreated.
                IsBusy = true;
                PopulateMenu(a);
                IsBusy = false;
            });

            MessagingCenter.Subscribe<NewsTemplate, string>(this, "OpenWebView", (s, a) =>
            {
                ((HomeViewModel)BindingContext).WebViewCommand.Execute(a);
            });

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<HomeViewModel, List<Menu>>(this, "ChangeMenuTab");
            MessagingCenter.Unsubscribe<NewsTemplate, string>(this, "OpenWebView");

            base.OnDisappearing();
        }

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
                tapGestureRecognizer.Tapped += async (s, a) =>
                {
                    // The tile's own menu is captured by the closure, so each tap navigates to the
                    // item it was built for.
                    await NavigateMenuAsync(s, x);
                };
                grid.GestureRecognizers.Add(tapGestureRecognizer);

                gridLayout.Children.Add(grid, col, row);

                col++;
                // Four tiles per row: after the fourth column (index 3) the next tile wraps to
                // column 0 of the next row, matching the four columns CalculateGrid builds.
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
            // Existing tiles are cleared first so a tab change replaces the menu instead of
            // appending a second grid.
            wrapLayout.Children.Clear();
            var gridView = CreateLayout(menus);
            wrapLayout.Children.Add(gridView);
        }

        Grid CalculateGrid(List<Menu> menus)
        {
            // calculate grid columns per row
            var columnsPerRow = 4;
            // Rows are rounded up so a partial last row still gets a row definition, e.g. 9 menus
            // / 4 = 2.25, giving 3 rows. The decimal cast keeps the division from truncating; an
            // empty list gives 0 rows.
            var calculateRows = Math.Ceiling((decimal) menus.Count / columnsPerRow);

            var grid = new Grid();
            // generate grid columns per row
            for (var col = 0; col < columnsPerRow; col++)
            {
                // Equal 25-star widths split the row into four equal columns.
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

        public async Task NavigateMenuAsync(object sender, Menu menu)
        {
            ((HomeViewModel) BindingContext).NavigateCommand.Execute(menu);
        }
    }
}
