using Syriria.Views;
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
    }
}
