/*
 * Drives the signed-in app's Home screen, Message tab and Settings list through the Screen driver,
 * and checks AppMenuData's role menus directly. HomeTests shares one SignedInApp session across
 * its tests, so each test first calls Home() to bring the screen back to Home wherever the
 * previous test left it. Tests that change a wallet do it in the server store under its Gate lock,
 * then trigger a refresh so the screen picks the new value up. HomeWalletTests opens a session of
 * its own because it changes the culture, the stored city and the SYRIRIA_GPS variable, and
 * RoleMenuTests needs no app at all.
 */
using System;
using System.Linq;
using Module.Core.Models.User;
using Module.Core.Services.Settings;
using Module.Identity.Views;
using Module.Ordering.Views.Payment;
using Syriria.Droid.Activities;
using Syriria.Data;
using Syriria.Launcher;
using Syriria.Views;
using Xunit;

namespace Syriria.Tests
{
    /// <summary>One signed-in session (Tari, role tp) that the tests of a class share; each test starts from Home.</summary>
    public sealed class SignedInApp : IDisposable
    {
        /// <summary>
        /// Signing in at construction means xUnit builds this once as a class fixture, before the
        /// first test of HomeTests, and every test then reuses the same screen and server store.
        /// </summary>
        public AppSession App { get; } = new AppSession().SignIn("081100000001", "111111");

        /// <summary>Closes dialogs, goes back and picks the Home tab until Home is shown.</summary>
        public Screen Home()
        {
            var screen = App.Screen;
            // At most six steps, each either tapping the Home tab or going back one page; a
            // dialog, or a page without the tab bar, is left by Back. If six steps do not reach
            // Home, the assertion below fails the test instead of looping on.
            for (int i = 0; i < 6 && !(screen.CurrentPage is HomeView); i++)
            {
                if (screen.Dialog == null && screen.Elements.Any(e => e.Kind == "tab" && e.Text == "Home"))
                {
                    screen.TapText("Home");
                }
                else
                {
                    screen.Back();
                }
            }
            Assert.IsType<HomeView>(screen.CurrentPage);
            return screen;
        }

        /// <summary>
        /// Ends the shared session once all tests of the class have run.
        /// </summary>
        public void Dispose() => App.Dispose();
    }

    /// <summary>The app's own screens: Home, the Message tab, the main shell's Settings list.</summary>
    [Collection("App")]
    public class HomeTests : IClassFixture<SignedInApp>
    {
        private readonly SignedInApp _session;

        public HomeTests(SignedInApp session)
        {
            _session = session;
        }

        [Fact]
        public void Home_greets_the_user_lists_the_news_and_pull_to_refresh_shows_the_new_balance()
        {
            var screen = _session.Home();
            Assert.True(screen.Shows("Tari Pengguna"), screen.Render());
            Assert.True(screen.Shows("Harga Plastik PET Naik"), screen.Render());
            // Rp500.000 is the balance before the store is changed; the dot is the thousands
            // separator the screen uses.
            Assert.True(screen.Shows("Rp500.000"), screen.Render());

            var store = _session.App.Server.Store;
            // The server reads the same store, so the balance is changed under its Gate lock; the
            // new value only reaches the screen through the refresh below.
            lock (store.Gate)
            {
                store.WalletOf("u-0001", "syriria").Balance = 725000;
            }
            screen.TapText("pull to refresh");

            Assert.True(screen.Shows("Rp725.000"), screen.Render());
            Assert.True(screen.Shows("pull to refresh"), "the refresh ends: " + screen.Render());
        }

        [Fact]
        public void The_Message_tab_shows_no_messages()
        {
            var screen = _session.Home();

            screen.TapText("Message");

            Assert.IsType<MessageView>(screen.CurrentPage);
            Assert.True(screen.Shows("No Messages"), screen.Render());
        }

        [Fact]
        public void Settings_in_the_main_shell_lists_its_rows_and_a_row_opens_its_screen()
        {
            var screen = _session.Home();

            screen.TapText("Settings");

            Assert.IsType<SettingsView>(screen.CurrentPage);
            // Only row elements are taken, so both the exact entries and their order are checked.
            var rows = screen.Elements.Where(e => e.Kind == "row").Select(e => e.Text).ToArray();
            Assert.Equal(new[] { "Change PIN", "Sign Out" }, rows);

            screen.TapText("Change PIN");
            Assert.IsType<ChangePinView>(screen.CurrentPage);
        }

        [Fact]
        public void Home_shows_the_role_tiles_on_a_cold_start_with_a_stored_sign_in_and_after_a_page_opened_over_it_is_closed()
        {
            // Launches MainActivity afresh rather than using the fixture's screen; it opens
            // straight on Home because a sign-in is already stored.
            var screen = Screen.Launch<MainActivity>();
            Assert.IsType<HomeView>(screen.CurrentPage);
            Assert.True(screen.Shows("{MounTPS}"), screen.Render());

            screen.TapText("Scan QR");
            // Opens a direct-order QR's payment details over Home, so that coming back checks Home
            // still shows its tiles.
            screen.Scan("{\"Name\":\"DirectOrdering\",\"Data\":\"1\"}");
            Assert.IsType<PaymentDetailsView>(screen.CurrentPage);
            screen.Back();

            Assert.IsType<HomeView>(screen.CurrentPage);
            Assert.True(screen.Shows("{MounTPS}"), screen.Render());
        }
    }

    /// <summary>Home jobs each in a session of its own.</summary>
    [Collection("App")]
    public class HomeWalletTests
    {
        [Fact]
        public void Pull_to_refresh_loads_the_wallet_in_Indonesian_number_formats_and_from_the_stored_city_with_the_GPS_off()
        {
            // A session of its own, so the culture, stored city and GPS setting changed here
            // cannot reach the shared fixture.
            using var app = new AppSession().SignIn("081100000001", "111111");
            var screen = app.Screen;
            var store = app.Server.Store;

            lock (store.Gate) store.WalletOf("u-0001", "syriria").Balance = 610000;
            // Only the refresh runs under id-ID; the amount is then checked in the same
            // dot-separated form as in the default culture.
            using (AppSession.Culture("id-ID"))
            {
                screen.TapText("pull to refresh");
            }
            Assert.True(screen.Shows("Rp610.000"), screen.Render());

            lock (store.Gate) store.WalletOf("u-0001", "syriria").Balance = 620000;
            new SettingsService().LastKnownCity = "Daerah Khusus Ibukota Jakarta";
            // With the GPS off the refresh has to use the city just stored; the finally block
            // removes the variable so later tests run without it.
            Environment.SetEnvironmentVariable("SYRIRIA_GPS", "off");
            try
            {
                screen.TapText("pull to refresh");
            }
            finally
            {
                Environment.SetEnvironmentVariable("SYRIRIA_GPS", null);
            }
            Assert.True(screen.Shows("Rp620.000"), screen.Render());
        }
    }

    /// <summary>The role menus AppMenuData builds for Home's tiles and the Account tab.</summary>
    public class RoleMenuTests
    {
        [Theory]
        [InlineData("tp", "Top up|Jual|Posisi Lapak|Cash out|Tagihan|MounTPS|Schedule Pickup|Katalog")]
        [InlineData("mcverified", "Top up|Jual|Posisi Lapak|Cash out|Tagihan|Pickup|Schedule Pickup|Katalog")]
        [InlineData("mpverified", "Top up|Jual|Beli|Cash out|Posisi Pabrik|Tagihan|MounTPS|Schedule Pickup|Katalog")]
        [InlineData("mcpverified", "Top up|Beli|Cash out|Tagihan|MounTPS|Katalog")]
        public void Each_role_has_its_own_home_tiles(string role, string tiles)
        {
            // Fetch returns menus keyed by name; the home tiles are read from the entry keyed by
            // the role itself, joined with | to compare in order.
            var menus = AppMenuData.Fetch(new UserInfo { Roles = role }, 0);

            Assert.Equal(tiles, string.Join("|", menus[role].Select(m => m.Name)));
        }

        [Theory]
        [InlineData("tp", 501, "QR Langganan Pick Up|Account Bank|Change PIN|Terms of Service|Tingkatkan Akun sebagai Mitra")]
        [InlineData("tp", 0, "Account Bank|Change PIN|Terms of Service|Tingkatkan Akun sebagai Mitra")]
        [InlineData("mpverified", 0, "Account Bank|Change PIN|Terms of Service")]
        public void The_account_menu_offers_the_pickup_QR_with_a_subscription_and_the_upgrade_to_a_tp_user(string role, int subscriptionId, string entries)
        {
            var menus = AppMenuData.Fetch(new UserInfo { Roles = role }, subscriptionId);

            Assert.Equal(entries, string.Join("|", menus["account"].Select(m => m.Name)));
        }
    }
}
