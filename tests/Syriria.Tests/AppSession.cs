using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Module.Identity.Views;
using Syriria.Droid.Activities;
using Syriria.Launcher;
using Syriria.Server;

namespace Syriria.Tests
{
    /// <summary>
    /// The backend stand-in on a free loopback port, fresh preferences, and the app started from
    /// MainActivity against them, driven through the launcher's screen.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        private readonly string _dataDir;
        private bool _serverStopped;

        public RunningServer Server { get; }
        public Screen Screen { get; private set; }

        public AppSession()
        {
            Server = ServerHost.StartAsync().GetAwaiter().GetResult();
            _dataDir = Path.Combine(Path.GetTempPath(), "syriria-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dataDir);
            Environment.SetEnvironmentVariable("SYRIRIA_DATA_DIR", _dataDir);
            Environment.SetEnvironmentVariable("SYRIRIA_BASE_ENDPOINT", Server.BaseUrl);
            Screen = Screen.Launch<MainActivity>();
        }

        /// <summary>Signs in from AuthView as a user would: phone, then PIN, then the web sign-in.</summary>
        public AppSession SignIn(string phone, string pin)
        {
            Screen.TapText("Sign In");
            Screen.TypeInto("Phone number", phone);
            Screen.TapText("Next");
            EnterPin(pin);
            // The token exchange and the hub connection can pause for longer than the screen's quiet period.
            var clock = Stopwatch.StartNew();
            while (Screen.CurrentPage is LoggingInView && clock.Elapsed < Screen.Timeout)
            {
                Thread.Sleep(100);
                Screen.WaitIdle();
            }
            return this;
        }

        /// <summary>Taps the PIN pad's digits, then submits.</summary>
        public void EnterPin(string pin)
        {
            foreach (var digit in pin)
            {
                Screen.TapText(digit.ToString());
            }
            Screen.TapText("Submit");
        }

        /// <summary>The newest one-time code the server's SMS gateway sent to the phone.</summary>
        public string LastCode(string phone)
        {
            var digits = Regex.Replace(phone, "\\D", "");
            var message = Server.Store.SmsOutbox.Last(m => Regex.Replace(m.Phone, "\\D", "").EndsWith(digits.TrimStart('0'))).Message;
            return Regex.Match(message, "\\d{4,6}").Value;
        }

        /// <summary>The network goes down: the server stops at once, so every later request fails to connect.</summary>
        public void NetworkDown()
        {
            Server.StopAsync(new CancellationToken(true)).GetAwaiter().GetResult();
            _serverStopped = true;
        }

        /// <summary>The phone runs in <paramref name="name"/> (id-ID writes 1,5 for 1.5) until the result is disposed.</summary>
        public static IDisposable Culture(string name)
        {
            var before = CultureInfo.DefaultThreadCurrentCulture;
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(name);
            return new Restore(() => CultureInfo.DefaultThreadCurrentCulture = before);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("SYRIRIA_DATA_DIR", null);
            Environment.SetEnvironmentVariable("SYRIRIA_BASE_ENDPOINT", null);
            if (!_serverStopped)
            {
                Server.StopAsync().GetAwaiter().GetResult();
            }
            try
            {
                Directory.Delete(_dataDir, true);
            }
            catch (IOException)
            {
            }
        }

        private sealed class Restore : IDisposable
        {
            private readonly Action _undo;

            public Restore(Action undo)
            {
                _undo = undo;
            }

            public void Dispose() => _undo();
        }
    }
}
