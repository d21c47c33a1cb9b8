using System.Linq;
using Module.Biller.Models;
using Module.Biller.Services;
using Module.Core.Services.Settings;
using Module.Wallet.Views.Transactions;
using Prism.Ioc;
using Xunit;

namespace Syriria.Tests
{
    /// <summary>
    /// Bills and prepaid purchases. Nothing in the app opens the biller menu (BillersView), so the
    /// purchases are made through the app's own biller service, and the user reaches what the app
    /// does offer: the prepaid electricity receipt from the transaction's details in History.
    /// </summary>
    [Collection("App")]
    public class BillerTests
    {
        private static IBillerService Billers => ContainerLocator.Container.Resolve<IBillerService>();

        private static string Token => new SettingsService().AuthAccessToken;

        private static void OpenNewestTransaction(AppSession app)
        {
            app.Screen.TapText("History");
            app.Screen.TapText("transaction");
            Assert.IsType<TransactionHistoryDetailsView>(app.Screen.CurrentPage);
        }

        [Fact]
        public void A_prepaid_electricity_token_is_shown_again_from_its_transaction_in_History()
        {
            using var app = new AppSession().SignIn("081100000001", "111111");
            var (rejected, paid) = Billers.PayPrepaidElectricityBill(new RequestPrepaidElectricityPaymentCommand
            {
                CustomerNo = "12345678901", Product = "PLN50", Vendor = "e2pay", UserId = "u-0001", Key = "111111",
            }, Token).GetAwaiter().GetResult();
            Assert.Null(rejected);

            OpenNewestTransaction(app);
            app.Screen.TapText("Lihat Token Listrik");

            var screen = app.Screen.Render();
            Assert.Contains("Token: " + paid.Token, screen);
            Assert.Contains("No Meter: 12345678901", screen);
            Assert.Contains("Nama: SITI AMINAH", screen);
            Assert.Contains("ID Transaksi: " + paid.TransactionId, screen);

            app.Screen.TapText("Tutup");
            Assert.IsType<TransactionHistoryView>(app.Screen.CurrentPage);
            Assert.Empty(app.Screen.Errors);
        }

        [Fact]
        public void A_mobile_credit_purchase_offers_no_electricity_token()
        {
            using var app = new AppSession().SignIn("081100000001", "111111");
            var rejected = Billers.PayPrepaidMobileBill(new RequestPrepaidMobilePaymentCommand
            {
                Company = "telkomsel", CustomerNo = "081234567890", Product = "TSEL10", Vendor = "e2pay", UserId = "u-0001", Key = "111111",
            }, Token).GetAwaiter().GetResult();
            Assert.Null(rejected);

            OpenNewestTransaction(app);

            Assert.True(app.Screen.Shows("Product: Pulsa 10rb"), app.Screen.Render());
            Assert.DoesNotContain(app.Screen.Elements, e => e.Text == "Lihat Token Listrik");
        }
    }
}
