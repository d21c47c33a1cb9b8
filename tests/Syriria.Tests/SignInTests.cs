using System.Linq;
using Module.Core.Views;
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
            var shown = Dialogs.Shown.Count;

            screen.TapText("Next");
            Assert.IsType<LoginView>(screen.CurrentPage);

            screen.TypeInto("Phone number", "081100000001");
            screen.TapText("Next");
            app.EnterPin("111112");
            Assert.IsType<PinView>(screen.CurrentPage);
            Assert.Equal(new[] { "Nomor telepon belum terdaftar. Silakan daftar terlebih dahulu.", "PIN yang Anda masukkan salah." },
                Dialogs.Shown.Skip(shown).Select(d => d.Message));

            app.EnterPin("111111");
            Assert.IsType<HomeView>(screen.CurrentPage);
        }
    }
}
