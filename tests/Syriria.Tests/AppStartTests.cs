/*
 * Starts the app through MainActivity against a fresh preference folder and a loopback port that
 * nothing listens on, and checks where startup lands with and without a stored token, and that
 * Sleep and Resume close and reopen the hub connection. The constructor redirects Console.Error
 * into a buffer so a test can read what the app reported. Dispose undoes that redirect and clears
 * the environment variables before removing the folder. The "App" collection keeps these tests
 * from running beside the other tests that set the same process-wide variables.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Android.OS;
using Module.Core.Models.User;
using Module.Core.Services.Settings;
using Module.Core.Views;
using Module.Identity.Views;
using Syriria.Droid.Activities;
using Syriria.Launcher;
using Syriria.Views;
using Xamarin.Forms;
using Xunit;

namespace Syriria.Tests
{
    /// <summary>
    /// The app started as Android starts it (MainActivity), with its preferences in a fresh folder
    /// and no server listening: where the start sends the user.
    /// </summary>
    [Collection("App")]
    public class AppStartTests : IDisposable
    {
        private readonly string _dataDir;
        private readonly TextWriter _error = Console.Error;
        private readonly StringWriter _reported = new StringWriter();

        public AppStartTests()
        {
            _dataDir = Path.Combine(Path.GetTempPath(), "syriria-start-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dataDir);
            Environment.SetEnvironmentVariable("SYRIRIA_DATA_DIR", _dataDir);
            // The endpoint points at a port taken from ClosedPort, so every request the app makes
            // at startup finds no listener.
            Environment.SetEnvironmentVariable("SYRIRIA_BASE_ENDPOINT", $"http://127.0.0.1:{ClosedPort()}");
            // Synchronized because reports may be written from threads other than the test's. The
            // buffer is what the stored-token test searches.
            Console.SetError(TextWriter.Synchronized(_reported));
        }

        public void Dispose()
        {
            Console.SetError(_error);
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

        [Fact]
        public void Without_a_stored_token_the_app_starts_on_AuthView_and_sign_in_opens_LoginView()
        {
            // The count read before launch is the baseline that the launched screen's count must
            // still equal, so only errors raised by this start break the test.
            var errorsBefore = new Screen().Errors.Count;
            var screen = Screen.Launch<MainActivity>();

            // Forms state is read on the main looper through Invoke rather than from the test
            // thread.
            var root = Looper.MainLooper.Invoke(() => Application.Current.MainPage);
            var navigation = Assert.IsType<CustomNavigationView>(root);
            Assert.IsType<AuthView>(Looper.MainLooper.Invoke(() => navigation.CurrentPage));
            Assert.True(screen.Shows("Sign In"), screen.Render());
            Assert.True(screen.Shows("Register"), screen.Render());

            screen.TapText("Sign In");

            Assert.IsType<LoginView>(screen.CurrentPage);
            Assert.Equal(errorsBefore, screen.Errors.Count);
        }

        [Fact]
        public void With_a_stored_token_the_app_starts_on_MainView_with_the_Home_tab_even_when_the_server_is_down()
        {
            // Written before launch so the app finds a signed-in user in the fresh folder. No
            // server answers, so the start must not depend on reaching one.
            var settings = new SettingsService();
            settings.AuthAccessToken = "stored-access-token";
            settings.AuthData = new UserInfo { UserId = "u-1", Name = "0812", FullName = "Budi Santoso", Roles = "tp", PhoneNumber = "+62812" };

            var errorsBefore = new Screen().Errors.Count;
            var screen = Screen.Launch<MainActivity>();

            var root = Looper.MainLooper.Invoke(() => Application.Current.MainPage);
            var navigation = Assert.IsType<CustomNavigationView>(root);
            var main = Assert.IsType<MainView>(Looper.MainLooper.Invoke(() => navigation.CurrentPage));
            Assert.IsType<HomeView>(Looper.MainLooper.Invoke(() => main.CurrentPage));
            Assert.IsType<HomeView>(screen.CurrentPage);
            Assert.Equal(errorsBefore, screen.Errors.Count);
            // The Home tab's calls to the absent server failed and were reported, not thrown.
            Assert.Contains("Crashes error:", _reported.ToString());
        }

        [Fact]
        public void Sleep_closes_the_hub_connection_and_resume_opens_it_again()
        {
            // AppSession sets its own folder and the address of a running server over the ones
            // this class set, because signing in needs the server.
            using var app = new AppSession().SignIn("081100000001", "111111");
            Assert.True(new SettingsService().IsSignalRInitialized);

            app.Screen.Sleep();
            Assert.False(new SettingsService().IsSignalRInitialized);

            app.Screen.Resume();
            Assert.True(new SettingsService().IsSignalRInitialized);
            Assert.IsType<HomeView>(app.Screen.CurrentPage);
        }

        private static int ClosedPort()
        {
            // Port 0 lets the system pick a free port. Reading it and then stopping the listener
            // leaves a port that nothing listens on.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
