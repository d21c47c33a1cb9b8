/*
 * Holds a fixture that starts the app without a server, plus three test classes for core screens
 * and rules. AppWithoutServer points the app at a loopback listener that accepts and drops each
 * connection while counting them, so CoreRuleTests can tell whether a check reached for the
 * network. One started app is shared across that class's tests. CoreScreenTests shares one
 * signed-in session through its fixture, while CoreTests builds an AppSession per test for jobs
 * that change the server or the network. All classes sit in the "App" collection, so they do not
 * run beside other tests that set the same process-wide variables.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Module.Core.Models.User;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels;
using Module.Core.ViewModels.Base;
using Module.Core.Views;
using Module.Core.Views.Maps;
using Module.Identity.Views;
using Prism.Ioc;
using Prism.Navigation;
using Syriria.Droid.Activities;
using Syriria.Launcher;
using Syriria.ViewModels;
using Syriria.Views;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZXing.Net.Mobile.Forms;

namespace Syriria.Tests
{
    /// <summary>
    /// The app started with no server behind its address: a listener that takes each connection and closes it
    /// at once, counting them, so a test sees whether the app tried to reach the server.
    /// </summary>
    public sealed class AppWithoutServer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system choose a free port, which the constructor reads for the app's
        /// address.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly string _dataDir = Path.Combine(Path.GetTempPath(), "syriria-core-" + Guid.NewGuid().ToString("N"));
        private int _connections;

        public AppWithoutServer()
        {
            _listener.Start();
            // The accept loop runs in the background for the fixture's life. Each connection is
            // counted and closed at once, so every request fails but is still seen.
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    var client = await _listener.AcceptTcpClientAsync();
                    // Interlocked because the loop runs on pool threads while tests read the count
                    // through Connections.
                    Interlocked.Increment(ref _connections);
                    client.Close();
                }
            });
            // The folder and both variables are set before launch, since the app reads them when
            // it starts.
            Directory.CreateDirectory(_dataDir);
            Environment.SetEnvironmentVariable("SYRIRIA_DATA_DIR", _dataDir);
            Environment.SetEnvironmentVariable("SYRIRIA_BASE_ENDPOINT", $"http://127.0.0.1:{((IPEndPoint)_listener.LocalEndpoint).Port}");
            Screen = Screen.Launch<MainActivity>();
        }

        public Screen Screen { get; }

        /// <summary>
        /// The volatile read pairs with the Interlocked increment so a test sees counts made on the
        /// loop's thread.
        /// </summary>
        public int Connections => Volatile.Read(ref _connections);

        public T Resolve<T>() => ContainerLocator.Container.Resolve<T>();

        public void Dispose()
        {
            // Stopping the listener closes its socket, so no connection is accepted after the
            // fixture is disposed.
            _listener.Stop();
            Environment.SetEnvironmentVariable("SYRIRIA_DATA_DIR", null);
            Environment.SetEnvironmentVariable("SYRIRIA_BASE_ENDPOINT", null);
            try
            {
                Directory.Delete(_dataDir, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>Rules of the PIN pad and of the session check, run on the classes the started app resolves.</summary>
    [Collection("App")]
    public class CoreRuleTests : IClassFixture<AppWithoutServer>
    {
        private readonly AppWithoutServer _app;

        public CoreRuleTests(AppWithoutServer app)
        {
            _app = app;
        }

        [Fact]
        public void The_PIN_pad_hands_on_six_digits_but_not_five_and_Delete_drops_the_last_digit()
        {
            var handed = new System.Collections.Generic.List<string>();
            var pad = Looper.MainLooper.Invoke(() =>
            {
                // The view model is resolved and set up on the main looper, with a PinModel whose
                // NextCommand records each PIN handed on.
                var vm = _app.Resolve<PinViewModel>();
                vm.OnNavigatedTo(new NavigationParameters
                {
                    { "data", new PinModel { Title = "PIN Code", NextCommand = pin => { handed.Add(pin); return Task.FromResult(false); } } }
                });
                return vm;
            });
            void Press(string keys) => Looper.MainLooper.Invoke(() =>
            {
                foreach (var key in keys)
                {
                    // Key script: '<' is Delete, '>' is Submit, and any other character is typed
                    // as a digit.
                    if (key == '<') pad.DeleteCommand.Execute(null);
                    else if (key == '>') pad.SubmitCommand.Execute(null);
                    else pad.InputCommand.Execute(key.ToString());
                }
            });

            // Five digits then Submit: nothing is handed on and the pad is not left busy.
            Press("12345>");
            Assert.Empty(handed);
            Assert.False(pad.IsBusy);
            // Each of the five filled places shows a dot and the sixth shows nothing, so the six
            // places join to five dots.
            Assert.Equal(".....", pad.FirstPin + pad.SecondPin + pad.ThirdPin + pad.ForthPin + pad.FifthPin + pad.SixthPin);

            // Trace: 12345 plus 9 gives 123459, Delete drops it back to 12345, and 6 makes 123456.
            // Only 123456 is handed on, the extra 7 never joins it, and the pad ends empty.
            Press("9<67>");
            Assert.Equal(new[] { "123456" }, handed);
            Assert.Equal("", pad.Pin.Value);
        }

        [Theory]
        [InlineData(15, true, false)]
        [InlineData(5, false, true)]
        public void The_session_check_refreshes_the_token_only_with_less_than_ten_minutes_left(int minutesLeft, bool valid, bool refreshTried)
        {
            var settings = _app.Resolve<ISettingsService>();
            var users = _app.Resolve<IUserService>();
            settings.AuthAccessToken = "stored-access-token";
            settings.AuthRefreshToken = "stored-refresh-token";
            // The token is an hour long and ends minutesLeft from now. For 15 it began 45 minutes
            // ago; for 5 it began 55 minutes ago.
            settings.AuthAccessTokenNbf = DateTimeOffset.UtcNow.AddMinutes(minutesLeft - 60).ToUnixTimeSeconds().ToString();
            settings.AuthAccessTokenExp = DateTimeOffset.UtcNow.AddMinutes(minutesLeft).ToUnixTimeSeconds().ToString();
            // The connection count taken before the check shows whether the check reached for the
            // server.
            var before = _app.Connections;

            var result = users.CheckAccessToken().GetAwaiter().GetResult();

            Assert.Equal(valid, result);
            // With 15 minutes left the token counts as valid and nothing connects. With 5 left a
            // refresh is tried, the listener drops it, the check returns false and the stored
            // token stays.
            Assert.Equal(refreshTried, _app.Connections > before);
            Assert.Equal("stored-access-token", settings.AuthAccessToken);
        }
    }

    /// <summary>Core screens the signed-in user opens from Home and from the Account tab.</summary>
    [Collection("App")]
    public class CoreScreenTests : IClassFixture<SignedInApp>
    {
        private readonly SignedInApp _session;

        public CoreScreenTests(SignedInApp session)
        {
            _session = session;
        }

        [Fact]
        public void A_news_item_opens_its_page_in_the_web_view()
        {
            // Each test begins from Home of the shared signed-in session.
            var screen = _session.Home();

            screen.TapText("Harga Plastik PET Naik");

            Assert.IsType<WebView>(screen.CurrentPage);
            Assert.True(screen.Shows("Bank sampah mitra membeli PET bersih"), screen.Render());
        }

        [Fact]
        public void The_subscription_QR_shows_the_pickup_code_and_Back_returns_to_Home()
        {
            var screen = _session.Home();
            screen.TapText("Account");

            screen.TapText("QR Langganan Pick Up");

            Assert.IsType<QRView>(screen.CurrentPage);
            // The QR page shows the payload as JSON text holding the pickup code 501, and offers
            // no Edit action.
            Assert.True(screen.Shows("{\"Name\":\"SubscriptionPickup\",\"Data\":\"501\"}"), screen.Render());
            Assert.False(screen.Shows("Edit"), screen.Render());
            screen.TapText("Back");
            Assert.IsType<HomeView>(screen.CurrentPage);
        }

        [Fact]
        public void A_code_held_before_the_camera_is_handled_once()
        {
            var screen = _session.Home();
            screen.TapText("Scan QR");
            var shown = Dialogs.Shown.Count;
            // A code that is not a Syriria one, so handling it ends in the "not supported" alert
            // counted below.
            var code = new ZXing.Result("https://example.com", null, null, ZXing.BarcodeFormat.QR_CODE);

            Looper.MainLooper.Invoke(() =>
            {
                var scanner = ((Xamarin.Forms.StackLayout)((Xamarin.Forms.ContentPage)screen.CurrentPage).Content).Children.OfType<ZXingScannerView>().Single();
                // Raised twice on the main looper, yet exactly one alert must follow, so the
                // second scan of the same code is ignored.
                scanner.RaiseScanResult(code);
                scanner.RaiseScanResult(code);
            });
            screen.WaitIdle();

            Assert.Equal(new[] { "Selain QR Syriria, App ini belum supported." }, Dialogs.Shown.Skip(shown).Select(d => d.Message));
        }

        [Fact]
        public void A_push_message_is_notified_and_shown_over_the_page_in_view()
        {
            var screen = _session.Home();
            var shown = Dialogs.Shown.Count;

            screen.Push("Pickup", "Petugas sedang menuju lokasi Anda");

            // The push appears both as an Android notification and as a dialog over Home, without
            // changing page.
            var notification = Android.App.NotificationManager.Active[0];
            Assert.Equal("Pickup: Petugas sedang menuju lokasi Anda", notification.Title + ": " + notification.Text);
            Assert.Equal(new[] { "Pickup: Petugas sedang menuju lokasi Anda" }, Dialogs.Shown.Skip(shown).Select(d => d.Title + ": " + d.Message));
            Assert.IsType<HomeView>(screen.CurrentPage);
        }

        [Fact]
        public void A_push_message_that_starts_the_process_before_the_app_exists_is_only_notified()
        {
            var screen = _session.Home();
            var errors = screen.Errors.Count;
            var app = Xamarin.Forms.Application.Current;
            // With Application.Current cleared the push meets no app, as when it starts the
            // process. It is restored in finally because later tests share the session.
            Xamarin.Forms.Application.Current = null;
            try
            {
                screen.Push("Pickup", "Sampah Anda sudah diangkut");
            }
            finally
            {
                Xamarin.Forms.Application.Current = app;
            }

            Assert.Equal("Sampah Anda sudah diangkut", Android.App.NotificationManager.Active[0].Text);
            // Only the notification appears, and no error is recorded.
            Assert.Equal(errors, screen.Errors.Count);
        }
    }

    /// <summary>Core jobs each in a session of its own.</summary>
    [Collection("App")]
    public class CoreTests
    {
        [Theory]
        [InlineData("081100000001", "111111", "Posisi Lapak", "MP Bank Sampah Kemang, MP Bank Sampah Rawamangun")]
        [InlineData("081100000002", "222222", "Posisi Pabrik", "MCP Pabrik Daur Ulang Gading")]
        public void The_nearby_map_pins_the_sites_of_the_kind_the_role_deals_with(string phone, string pin, string tile, string pins)
        {
            using var app = new AppSession().SignIn(phone, pin);
            var screen = app.Screen;

            screen.TapText(tile);

            // Posisi Lapak opens the MP map and Posisi Pabrik the MCP map.
            Assert.IsType(tile == "Posisi Lapak" ? typeof(NearbyMPView) : typeof(NearbyMCPView), screen.CurrentPage);
            // The map element's text ends with the pin names in order, and these differ by the
            // kind of site the role deals with.
            Assert.EndsWith("pins: " + pins, screen.Elements.Single(e => e.Kind == "map").Text);
            screen.TapText("Back");
            Assert.IsType<HomeView>(screen.CurrentPage);
        }

        [Theory]
        [InlineData("081100000001", "111111", "Posisi Lapak")]
        [InlineData("081100000002", "222222", "Posisi Pabrik")]
        public void The_nearby_map_stops_loading_when_the_network_is_down(string phone, string pin, string tile)
        {
            using var app = new AppSession().SignIn(phone, pin);
            app.NetworkDown();

            app.Screen.TapText(tile);

            // After the failed request the page's view model must no longer be busy.
            Assert.False(((ViewModelBase)app.Screen.CurrentPage.BindingContext).IsBusy);
        }

        /// <summary>Signs in a tp user and opens the map that picks an operation area for the partner upgrade.</summary>
        private static Screen OpenSelectLocation(AppSession app)
        {
            // User u-0005 signs in here, and the chain of taps reaches the operation-area map of
            // the Pengepul upgrade.
            var screen = app.SignIn("081100000005", "555555").Screen;
            screen.TapText("Account");
            screen.TapText("Tingkatkan Akun sebagai Mitra");
            screen.TapText("Pengepul");
            screen.TapText("Lanjut");
            screen.TapText("Tambah Operasi Area");
            Assert.IsType<SelectLocationView>(screen.CurrentPage);
            return screen;
        }

        [Fact]
        public void A_location_is_picked_by_moving_the_map_or_by_searching_and_goes_back_to_the_form()
        {
            using var app = new AppSession();
            var screen = OpenSelectLocation(app);
            Assert.True(screen.Shows("Menteng"), screen.Render());

            // Typing "lat,lng" into the map element moves the map, and the address under the new
            // centre is shown.
            screen.Type(screen.Elements.Single(e => e.Kind == "map").Number, "-6.1760,106.8260");
            Assert.True(screen.Shows("Jl. Medan Merdeka Barat, Gambir"), screen.Render());

            screen.TapText("Search Location");
            screen.TypeInto("Search Location", "Kemang");
            // A search result moves the map there and returns to SelectLocationView; Add Location
            // then carries the place back to the upgrade form.
            screen.TapText("Kemang, Jl. Kemang Raya");
            Assert.IsType<SelectLocationView>(screen.CurrentPage);
            Assert.True(screen.Shows("Jl. Kemang Raya, Bangka"), screen.Render());

            screen.TapText("Add Location");
            Assert.IsType<UpgradePartnerAccountView>(screen.CurrentPage);
            Assert.True(screen.Shows("Mampang Prapatan"), screen.Render());
        }

        [Fact]
        public void In_Indonesian_number_formats_the_moved_map_finds_its_address_and_the_search_lists_the_nearest_place_first()
        {
            using var app = new AppSession();
            var screen = OpenSelectLocation(app);

            // The culture changes after the session is up, so the moved map and the search run
            // under id-ID, where the comma is the decimal mark. The typed coordinates must still
            // be read as two numbers.
            using (AppSession.Culture("id-ID"))
            {
                screen.Type(screen.Elements.Single(e => e.Kind == "map").Number, "-6.1760,106.8260");
                Assert.True(screen.Shows("Jl. Medan Merdeka Barat, Gambir"), screen.Render());

                screen.TapText("Search Location");
                screen.TypeInto("Search Location", "Jl.");
                // The first row must be the place nearest the map centre.
                Assert.StartsWith("Bundaran HI", screen.Elements.First(e => e.Kind == "row").Text);
            }
        }

        [Fact]
        public void The_search_shows_recent_places_when_nothing_is_found_and_the_app_stays_open_with_the_network_down()
        {
            using var app = new AppSession();
            var screen = OpenSelectLocation(app);
            screen.TapText("Search Location");

            screen.TypeInto("Search Location", "Atlantis");
            // A search with no match shows the recent places.
            Assert.True(screen.Shows("Recent"), screen.Render());

            screen.TypeInto("Search Location", "Kemang");
            // The server stops between two searches, so the second search and the tap on a listed
            // result meet a dead network. The app must raise no error and stay on the search page.
            app.NetworkDown();
            screen.TypeInto("Search Location", "Kemang Raya");
            screen.TapText("Kemang, Jl. Kemang Raya");

            Assert.Empty(screen.Errors);
            Assert.IsType<SearchLocationView>(screen.CurrentPage);
        }

        [Fact]
        public void With_the_network_down_the_session_check_gives_up_and_the_refresh_ends()
        {
            using var app = new AppSession().SignIn("081100000005", "555555");
            app.NetworkDown();

            app.Screen.TapText("pull to refresh");

            // The failed session check must end the pull to refresh.
            Assert.False(((HomeViewModel)app.Screen.CurrentPage.BindingContext).IsRefreshing);
        }

        [Fact]
        public void A_changed_role_on_the_server_asks_for_the_PIN_again_and_then_shows_the_new_role_menu()
        {
            using var app = new AppSession().SignIn("081100000005", "555555");
            var screen = app.Screen;
            Assert.DoesNotContain(screen.Elements, e => e.Kind == "tile" && e.Text == "Pickup");
            var store = app.Server.Store;
            lock (store.Gate)
            {
                // The account's role is changed under the store's Gate, so the next session check
                // sees a role other than the one the user signed in with.
                store.Accounts.Single(a => a.Id == "u-0005").Role = "mcverified";
            }

            screen.TapText("pull to refresh");
            // The changed role makes the refresh ask for the PIN before showing the new menu,
            // which now has the Pickup tile.
            Assert.IsType<PinView>(screen.CurrentPage);
            Assert.True(screen.Shows("Verify PIN"), screen.Render());
            app.EnterPin("555555");

            Assert.IsType<HomeView>(screen.CurrentPage);
            Assert.Contains(screen.Elements, e => e.Kind == "tile" && e.Text == "Pickup");
        }

        [Fact]
        public void A_wrong_PIN_at_the_session_check_signs_the_user_out()
        {
            using var app = new AppSession().SignIn("081100000005", "555555");
            var screen = app.Screen;
            var store = app.Server.Store;
            lock (store.Gate)
            {
                store.Accounts.Single(a => a.Id == "u-0005").Role = "mcverified";
            }
            screen.TapText("pull to refresh");
            var shown = Dialogs.Shown.Count;

            app.EnterPin("123123");

            // Exactly one alert, carrying the server's message, appears. The user is signed out to
            // AuthView with no stored token.
            Assert.Equal(new[] { "PIN yang Anda masukkan salah." }, Dialogs.Shown.Skip(shown).Select(d => d.Message));
            Assert.IsType<AuthView>(screen.CurrentPage);
            Assert.True(string.IsNullOrEmpty(new SettingsService().AuthAccessToken));
        }

        [Fact]
        public void The_code_screen_checks_the_length_shows_the_server_answer_and_resends_and_a_forgotten_PIN_is_replaced()
        {
            using var app = new AppSession();
            var screen = app.Screen;
            screen.TapText("Sign In");
            screen.TapText("Forgot PIN");
            screen.TypeInto("Phone number", "081100000005");
            screen.TapText("Next");
            // The PIN typed after Forgot PIN is the new PIN, and it replaces 555555 once the code
            // is confirmed.
            app.EnterPin("246810");
            Assert.IsType<DeviceVerificationView>(screen.CurrentPage);
            // The code page starts its timer at five minutes.
            Assert.True(screen.Shows("05:00"), screen.Render());
            var sent = app.Server.Store.SmsOutbox.Count;

            var shown = Dialogs.Shown.Count;

            // Field 1 takes the code. A two-character code is refused without any alert.
            screen.Type(1, "12");
            screen.TapText("Submit");
            Assert.Equal(shown, Dialogs.Shown.Count);

            // LastCode returns the newest code sent to this phone. The guess is 1111 when that
            // code is 0000 and 0000 otherwise, so it never matches.
            screen.Type(1, app.LastCode("081100000005") == "0000" ? "1111" : "0000");
            screen.TapText("Submit");
            Assert.Equal(new[] { "Kode verifikasi salah." }, Dialogs.Shown.Skip(shown).Select(d => d.Message));

            screen.TapText("Resend code");
            // Resend sends exactly one more SMS and clears the entry.
            Assert.Equal(sent + 1, app.Server.Store.SmsOutbox.Count);
            Assert.Equal("", screen.Elements.First(e => e.Kind == "entry").Text);
            screen.Type(1, app.LastCode("081100000005"));
            screen.TapText("Submit");

            Assert.IsType<HomeView>(screen.CurrentPage);
            // The server now accepts the new PIN 246810 for u-0005.
            Assert.True(app.Server.Store.Accounts.Single(a => a.Id == "u-0005").CheckPin("246810"));
        }
    }
}
