/*
 * Checks the material catalogue opened from the order basket and the one opened from Home. It
 * covers which materials are listed, the price chosen by role and basket mode, the size prompt,
 * and behaviour without GPS access, without the network and under a culture that writes decimal
 * commas. OpenCatalog signs in, opens the Jual or Beli basket and taps Tambah Barang; tests then
 * tap a subtype and a material. Where the app asks for a size, the answer is queued with
 * Dialogs.Enqueue before the tap that raises the prompt.
 */
using Module.Catalog.ViewModels;
using Module.Catalog.Views;
using Module.Core.Services.Settings;
using Module.Ordering.Views.Orders;
using Syriria.Views;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace Syriria.Tests
{
    /// <summary>
    /// Picking a material for an order: the basket's "Tambah Barang" opens the material catalogue
    /// (MaterialMenuView), whose choice comes back into the basket as an order line.
    /// </summary>
    [Collection("App")]
    public class CatalogTests
    {
        private static AppSession OpenCatalog(string phone, string pin, string menu)
        {
            var app = new AppSession().SignIn(phone, pin);
            app.Screen.TapText(menu);
            app.Screen.TapText("Tambah Barang");
            // Every test that uses this helper starts on MaterialMenuView.
            Assert.IsType<MaterialMenuView>(app.Screen.CurrentPage);
            return app;
        }

        [Fact]
        public void A_user_picks_a_material_and_its_size_and_it_lands_in_the_basket()
        {
            using var app = OpenCatalog("081100000001", "111111", "Jual");
            app.Screen.TapText("PET");

            // The size answer is queued before the tap that brings up the prompt.
            Dialogs.Enqueue("Curah - Rp3500/kg");
            app.Screen.TapText("Botol PET");

            Assert.IsType<OrderBasketView>(app.Screen.CurrentPage);
            Assert.True(app.Screen.Shows("Botol PET Curah"), app.Screen.Render());
            // A picked size adds one unit to the basket.
            Assert.True(app.Screen.Shows("Jumlah: 1"), app.Screen.Render());
            Assert.Empty(app.Screen.Errors);
        }

        [Fact]
        public void On_a_phone_that_writes_decimal_commas_both_catalogues_find_the_region_s_prices()
        {
            // The culture is set before the session is created and restored when this block ends,
            // after the session inside it has been disposed.
            using (AppSession.Culture("id-ID"))
            {
                using var app = new AppSession().SignIn("081100000001", "111111");
                app.Screen.TapText("Katalog");
                Assert.True(app.Screen.Shows("Kardus Bekas"), app.Screen.Render());

                app.Screen.Back();
                app.Screen.TapText("Jual");
                app.Screen.TapText("Tambah Barang");
                app.Screen.TapText("PET");
                Dialogs.Enqueue("Curah - Rp3500/kg");
                app.Screen.TapText("Botol PET");
                Assert.True(app.Screen.Shows("Botol PET Curah"), app.Screen.Render());
            }
        }

        [Fact]
        public void With_the_network_down_the_material_catalogue_does_not_stay_busy()
        {
            using var app = OpenCatalog("081100000001", "111111", "Jual");
            app.NetworkDown();
            // The view model is taken before the taps so its flags can be checked after each
            // failed request.
            var vm = (MaterialMenuViewModel)app.Screen.CurrentPage.BindingContext;

            app.Screen.TapText("PET");
            Assert.False(vm.IsBusy);
            app.Screen.TapText("pull to refresh");
            // Neither the busy flag nor the refresh flag may stay set after the pull to refresh
            // fails.
            Assert.False(vm.IsBusy || vm.IsRefreshing);
            app.Screen.Back();
        }

        [Fact]
        public void With_the_network_down_refreshing_the_catalogue_from_Home_does_not_stay_busy()
        {
            using var app = new AppSession().SignIn("081100000001", "111111");
            app.Screen.TapText("Katalog");
            app.NetworkDown();

            app.Screen.TapText("pull to refresh");

            var vm = (MaterialItemListViewModel)app.Screen.CurrentPage.BindingContext;
            Assert.False(vm.IsBusy || vm.IsRefreshing);
            app.Screen.Back();
        }

        /// <summary>Sellers who are verified partners and factories price by label; everyone else picks an item and its size,
        /// at the price of the user's role (buying or selling).</summary>
        [Theory]
        [InlineData("081100000002", "222222", "Jual", "PET Bersih", 4800)]   // mpverified selling: labels, mcpprice
        [InlineData("081100000004", "444444", "Beli", "PET Bersih", 4800)]   // mcpverified: labels, mcpprice
        [InlineData("081100000002", "222222", "Beli", "Botol PET", 3500)]    // mpverified buying: items, mpprice
        [InlineData("081100000003", "333333", "Jual", "Botol PET", 3000)]    // any other role: items, tpprice
        public void The_role_and_the_basket_mode_decide_between_labels_and_items_and_their_price(string phone, string pin, string menu, string material, int price)
        {
            using var app = OpenCatalog(phone, pin, menu);
            app.Screen.TapText("PET");

            // Label materials show their price on the list before the tap. Item materials get it
            // from the size prompt, whose queued choice carries the expected price.
            if (material == "PET Bersih")
            {
                // Formatted with the test thread's culture, so this matches only if the app
                // formats prices the same way.
                Assert.True(app.Screen.Shows($"Rp {price:N0}"), app.Screen.Render());
            }
            else
            {
                Dialogs.Enqueue($"Curah - Rp{price}/kg");
            }
            app.Screen.TapText(material);

            Assert.IsType<OrderBasketView>(app.Screen.CurrentPage);
            Assert.True(app.Screen.Shows(material), app.Screen.Render());
        }

        [Fact]
        public void Cancelling_the_size_adds_nothing_and_Tutup_closes_the_items()
        {
            using var app = OpenCatalog("081100000001", "111111", "Jual");
            app.Screen.TapText("PET");

            // Cancel at the size prompt must leave the user on the menu with nothing added.
            Dialogs.Enqueue("Cancel");
            app.Screen.TapText("Botol PET");
            Assert.IsType<MaterialMenuView>(app.Screen.CurrentPage);

            app.Screen.TapText("Tutup");
            Assert.False(app.Screen.Shows("Botol PET"), app.Screen.Render());
            app.Screen.Back();
            // Back on the basket, the absence of a "Jumlah:" line means no order line was added.
            Assert.False(app.Screen.Shows("Jumlah:"), app.Screen.Render());
        }

        [Fact]
        public void Home_opens_the_catalogue_with_each_subtype_s_items_and_an_item_shows_its_sizes_at_the_role_s_price()
        {
            using var app = new AppSession().SignIn("081100000001", "111111");
            app.Screen.TapText("Katalog");

            Assert.IsType<MaterialItemListView>(app.Screen.CurrentPage);
            Assert.True(app.Screen.Shows("Kertas"), app.Screen.Render());
            Assert.True(app.Screen.Shows("Kardus Bekas"), app.Screen.Render());
            app.Screen.TapText("Botol PET");
            // Botol PET at this user's role shows 34000 per sack, formatted like the label prices.
            Assert.True(app.Screen.Shows($"Rp {34000:N0}") && app.Screen.Shows("per karung"), app.Screen.Render());
            app.Screen.TapText("Tutup");
            Assert.False(app.Screen.Shows("per karung"), app.Screen.Render());
            Assert.Empty(app.Screen.Errors);
        }

        [Fact]
        public void Without_GPS_access_the_catalogue_from_Home_sends_the_user_back_home()
        {
            using var app = new AppSession().SignIn("081100000001", "111111");
            // Turned off after sign-in so that only the opening of the catalogue meets the missing
            // permission.
            new SettingsService().AllowGpsLocation = false;
            app.Screen.TapText("Katalog");

            Assert.Contains(Dialogs.Shown, d => d.Message == "Allow GPS Access to use");
            Assert.IsType<HomeView>(app.Screen.CurrentPage);
        }

        [Fact]
        public void Without_GPS_access_the_catalogue_sends_the_user_back_home()
        {
            using var app = new AppSession().SignIn("081100000001", "111111");
            new SettingsService().AllowGpsLocation = false;
            // Same check on the path through the basket's Tambah Barang.
            app.Screen.TapText("Jual");
            app.Screen.TapText("Tambah Barang");

            Assert.Contains(Dialogs.Shown, d => d.Message == "Allow GPS Access to use");
            Assert.IsType<HomeView>(app.Screen.CurrentPage);
        }
    }
}
