/*
 * Drives the app end to end through its sign-in flow. Each test opens an AppSession, taps and
 * types on its Screen, then checks the current page type and the dialog messages recorded in
 * Dialogs.Shown. Dialog checks count messages from a saved index, so dialogs from earlier steps or
 * tests do not interfere. The tests share the "App" xUnit collection, so they do not run in
 * parallel with each other.
 */
using System.Linq;
using Android.OS;
using Module.Core.Views;
using Module.Identity.ViewModels;
using Module.Identity.Views;
using Syriria.Views;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace Syriria.Tests
{
    [Collection("App")]
    public class SignInTests
    {
        [Fact]
        public void A_user_signs_in_with_phone_and_PIN_and_reaches_Home_with_the_balance()
        {
            // SignIn returns the session itself, so one using statement both signs in and disposes
            // the session at the end of the test.
            using var app = new AppSession().SignIn("081100000001", "111111");

            Assert.IsType<HomeView>(app.Screen.CurrentPage);
            Assert.True(app.Screen.Shows("500.000"), app.Screen.Render());
        }

        [Fact]
        public void An_unknown_phone_is_refused_and_a_wrong_PIN_returns_to_the_PIN_pad_for_another_try()
        {
            using var app = new AppSession();
            var screen = app.Screen;
            screen.TapText("Sign In");
            screen.TypeInto("Phone number", "081199999999");
            // Saved before the failing Next so that the Skip below yields only this test's two
            // refusal messages, in the order they were raised.
            var shown = Dialogs.Shown.Count;

            screen.TapText("Next");
            // An unknown phone leaves the user on the login page, where the same form then takes a
            // registered number.
            Assert.IsType<LoginView>(screen.CurrentPage);

            screen.TypeInto("Phone number", "081100000001");
            screen.TapText("Next");
            app.EnterPin("111112");
            // A wrong PIN keeps the PIN pad on screen instead of moving on, so the right PIN can
            // be entered afterwards without starting over.
            Assert.IsType<PinView>(screen.CurrentPage);
            Assert.Equal(new[] { "Nomor telepon belum terdaftar. Silakan daftar terlebih dahulu.", "PIN yang Anda masukkan salah." },
                Dialogs.Shown.Skip(shown).Select(d => d.Message));

            app.EnterPin("111111");
            Assert.IsType<HomeView>(screen.CurrentPage);
        }

        [Fact]
        public void With_the_network_down_the_sign_in_callback_and_the_phone_check_say_so_and_do_not_stay_busy()
        {
            using var app = new AppSession();
            var screen = app.Screen;
            screen.TapText("Sign In");
            screen.TypeInto("Phone number", "081100000001");
            screen.TapText("Next");
            // The network goes down only after the phone check has passed, so the failures come
            // from the token exchange and from the repeated phone check.
            app.NetworkDown();
            app.EnterPin("111111");
            var signingIn = Assert.IsType<LoggingInViewModel>(screen.CurrentPage.BindingContext);
            var shown = Dialogs.Shown.Count;

            // The identity server's redirect reaches the app, but the token exchange cannot.
            Looper.MainLooper.Invoke(() => signingIn.NavigateCommand.Execute("syriria://callback?code=abc&scope=openid"));
            // WaitIdle lets the failed exchange finish; IsBusy must then be false, or the page
            // would stay in its busy state.
            screen.WaitIdle();
            Assert.False(signingIn.IsBusy);

            // Two Backs return to the login page, where Next repeats the phone check offline and
            // raises the second of the two identical messages.
            screen.Back();
            screen.Back();
            var login = Assert.IsType<LoginViewModel>(screen.CurrentPage.BindingContext);
            screen.TapText("Next");
            Assert.False(login.IsBusy);
            Assert.Equal(new[] { "Please check your internet connection.", "Please check your internet connection." },
                Dialogs.Shown.Skip(shown).Select(d => d.Message));
        }
    }
}
