/*
 * Builds the biller menu in code each time the page appears. Menu data from BillerMenuData is
 * split into three groups, and each group becomes a four-column grid placed into its own XAML
 * layout. Each tile shows an icon above a name; tapping it passes the tile's Menu item to
 * BillersViewModel.NavigateCommand. PopulateMenu clears each layout before adding a grid, so
 * repeated appearances replace the grids instead of stacking them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Module.Biller.Data;
using Module.Core.Models.Menu;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Menu = Module.Core.Models.Menu.Menu;

namespace Module.Biller.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BillersView : ContentPage
    {
        public BillersView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so tiles always reflect what BillerMenuData.Fetch returns
            // at that moment.
            PopulateMenu();
        }

        private Grid CreateLayout(List<Menu> menus)
        {
            // CalculateGrid creates the columns and enough rows for the item count; the loop below
            // fills cells left to right, then top to bottom.
            var gridLayout = CalculateGrid(menus);
            var cols = 0;
            var rows = 0;

            menus.ForEach(x =>
            {
                // Each tile is a fixed 80 by 80 grid with bottom padding, holding the icon in row
                // 0 and the name in row 1.
                var grid = new Grid
                {
                    WidthRequest = 80,
                    HeightRequest = 80,
                    Padding = new Thickness(0, 0, 0, 10)
                };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                // Both styles are looked up by key in the application's resource dictionary when
                // the tile is built.
                var image = new Image
                {
                    Source = ImageSource.FromFile(x.ImageUrl),
                    Style = (Style)Application.Current.Resources["MenuIconStyle"]
                };

                grid.Children.Add(image, 0, 0);

                var label = new Label
                {
                    Text = x.Name,
                    Style = (Style)Application.Current.Resources["IconLabelInvertedStyle"]
                };

                grid.Children.Add(label, 0, 1);

                var tapGestureRecognizer = new TapGestureRecognizer();
                // The tap handler uses the captured x directly, so the tile's Menu item reaches
                // navigation whatever CommandParameter holds.
                tapGestureRecognizer.CommandParameter = x;
                tapGestureRecognizer.Tapped += async (s, a) =>
                {
                    await NavigateMenuAsync(s, x);
                };

                grid.GestureRecognizers.Add(tapGestureRecognizer);

                gridLayout.Children.Add(grid, cols, rows);
                
                cols++;

                // Wraps after the fourth column (index 3). For six items the cells are (0,0),
                // (1,0), (2,0), (3,0), then (0,1) and (1,1).
                if (cols > 3)
                {
                    cols = 0;
                    rows++;
                }

            });

            return gridLayout;
        }

        public void PopulateMenu()
        {
            // The three keys must match the group names produced by BillerMenuData.Fetch exactly,
            // including the spelling "Insuransi".
            var all = BillerMenuData.Fetch();
            utilityLayout.Children.Clear();
            var util = CreateLayout(all["Utilities"].ToList());
            utilityLayout.Children.Add(util);

            entertainmentLayout.Children.Clear();
            var ent = CreateLayout(all["Entertainment"].ToList());
            entertainmentLayout.Children.Add(ent);

            insuranceLayout.Children.Clear();
            var ins = CreateLayout(all["Insuransi"].ToList());
            insuranceLayout.Children.Add(ins);
        }

        private Grid CalculateGrid(List<Menu> menus)
        {
            var cols = 4;
            // Decimal division keeps the fraction so that Ceiling can round up. Six items give 1.5
            // and therefore 2 rows; zero items give no rows.
            var rows = (decimal)menus.Count / cols;
            var gridLayout = new Grid();
            for (var col = 0; col < cols; col++)
            {
                // Four columns of equal star weight, so each takes a quarter of the width.
                gridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
            }

            for (var row = 0; row < System.Math.Ceiling(rows); row++)
            {
                gridLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            return gridLayout;
        }

        /// <summary>
        /// Although marked async, it contains no await. It ignores sender and runs NavigateCommand
        /// synchronously with the tapped menu.
        /// </summary>
        public async Task NavigateMenuAsync(object sender, Menu menu)
        {
            var viewModel = (ViewModels.BillersViewModel)BindingContext;
            viewModel.NavigateCommand.Execute(menu);
        }
    }
}
