/*
 * Drives bill and prepaid purchases through the signed-in app and checks both the page reached and
 * the Syriria wallet balance the server holds. OpenBill signs in and opens one biller from the
 * Tagihan menu. CheckAndPay then looks up a customer number, checks the shown total and pays
 * behind the PIN, and AssertPaid closes the success page back to Home. Each test owns its
 * AppSession and disposes it. Balances are read from the server's store under its Gate lock and
 * compared with the starting 500000 minus each price, so a wrong charge shows up as a mismatch.
 */
using System;
using System.Linq;
using Module.Biller.ViewModels;
using Module.Biller.Views;
using Module.Core.Views;
using Module.Wallet.Views.Transactions;
using Syriria.Views;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace Syriria.Tests
{
    /// <summary>
    /// Bills and prepaid purchases, from Home's "Tagihan" tile through the biller menu
    /// (BillersView), paid from the Syriria wallet behind the PIN.
    /// </summary>
    [Collection("App")]
    public class BillerTests
    {
        /// <summary>
        /// Null when no dialog has been shown yet; otherwise the message of the newest one.
        /// </summary>
        private static string LastAlert() => Dialogs.Shown.LastOrDefault()?.Message;

        private static decimal Balance(AppSession app, string userId)
        {
            // Taken under the store's Gate so the read does not overlap the server updating the
            // wallet.
            lock (app.Server.Store.Gate)
            {
                return app.Server.Store.WalletOf(userId, "syriria").Balance;
            }
        }

        private static AppSession OpenBill(string phone, string pin, string billType)
        {
            // The caller owns the returned session and must dispose it.
            var app = new AppSession().SignIn(phone, pin);
            app.Screen.TapText("Tagihan");
            Assert.IsType<BillersView>(app.Screen.CurrentPage);
            app.Screen.TapText(billType);
            return app;
        }

        /// <summary>Looks up the bill of <paramref name="customerNo"/> and pays it with <paramref name="pin"/>.</summary>
        private static void CheckAndPay(AppSession app, string customerNo, string total, string pin)
        {
            app.Screen.TypeInto("No Customer", customerNo);
            app.Screen.TapText("Cek");
            // Asserting the total before paying makes sure the lookup succeeded; the render
            // becomes the failure message.
            Assert.True(app.Screen.Shows("Total: Rp " + total), app.Screen.Render());
            app.Screen.TapText("Bayar");
            app.EnterPin(pin);
        }

        private static void AssertPaid(AppSession app)
        {
            Assert.IsType<BillPaymentSuccessView>(app.Screen.CurrentPage);
            app.Screen.TapText("Tutup");
            Assert.IsType<HomeView>(app.Screen.CurrentPage);
        }

        [Fact]
        public void The_Tagihan_tile_lists_the_bill_types_and_the_entertainment_ones_are_under_construction()
        {
            using var app = OpenBill("081100000001", "111111", "Game");
            Assert.IsType<UnderConstructionView>(app.Screen.CurrentPage);
            app.Screen.Back();

            // The visible elements must be exactly these ten tiles in this order, so a tile added,
            // dropped or moved fails the test.
            var tiles = app.Screen.Elements.Select(e => e.Text).ToArray();
            Assert.Equal(new[] { "Pulsa", "Listrik", "Air", "Pascabayar", "Telkom", "Internet", "Game", "Tix.ID", "Digital Vouchers", "BPJS" }, tiles);
            foreach (var tile in new[] { "Tix.ID", "Digital Vouchers" })
            {
                app.Screen.TapText(tile);
                Assert.IsType<UnderConstructionView>(app.Screen.CurrentPage);
                app.Screen.Back();
            }
        }

        [Fact]
        public void Credit_for_a_typed_number_and_data_for_a_contact_are_bought_at_their_price()
        {
            using var app = OpenBill("081100000001", "111111", "Pulsa");
            var s = app.Screen;
            // This page, once left, stays alive as it may until the collector runs, and hears the
            // contact picked on the next visit.
            var left = s.CurrentPage;
            // A typed number first: Cek lists the products, and the tapped one is paid with the
            // PIN.
            s.TypeInto("No Handphone", "081234567890");
            s.TapText("Cek");
            s.TapText("Pulsa 10rb");
            app.EnterPin("111111");
            Assert.IsType<PrepaidTopupRequestedView>(s.CurrentPage);
            // The wallet starts at 500000 and drops by exactly 11500 for the 10rb credit.
            Assert.Equal(500000 - 11500, Balance(app, "u-0001"));
            s.TapText("Tutup");

            // Set only around the contact pick and cleared straight after, so later steps see no
            // contacts.
            Environment.SetEnvironmentVariable("SYRIRIA_CONTACTS", "Budi=0817 1234 5678");
            s.TapText("Tagihan");
            s.TapText("Internet");
            s.TapText("Kontak");
            s.TapText("Budi");
            Environment.SetEnvironmentVariable("SYRIRIA_CONTACTS", null);
            // The contact's number comes back without its spaces: 0817 1234 5678 becomes
            // 081712345678.
            Assert.True(s.Shows("081712345678"), s.Render());
            s.TapText("Cek");
            s.TapText("Data 5GB / 30 hari");
            app.EnterPin("111111");
            Assert.IsType<PrepaidTopupRequestedView>(s.CurrentPage);
            // Charges add up: 500000 - 11500 - 55000 = 433500.
            Assert.Equal(500000 - 11500 - 55000, Balance(app, "u-0001"));
            Assert.Empty(s.Errors);
            GC.KeepAlive(left);

            // A purchase other than an electricity token offers no token in History.
            s.TapText("Tutup");
            s.TapText("History");
            s.TapText("transaction");
            Assert.True(s.Shows("Product: Data 5GB / 30 hari"), s.Render());
            Assert.DoesNotContain(s.Elements, e => e.Text == "Lihat Token Listrik");
        }

        [Fact]
        public void A_postpaid_mobile_bill_is_looked_up_for_the_picked_product_and_paid()
        {
            using var app = OpenBill("081100000001", "111111", "Pascabayar");
            var s = app.Screen;
            s.TypeInto("No Handphone", "081299990001");
            // The product is picked before Cek, so the lookup is made for Kartu Halo.
            s.TapText("Kartu Halo");
            s.TapText("Cek");
            Assert.True(s.Shows("Nama: ANDI PRATAMA") && s.Shows("Total: Rp 152,500"), s.Render());
            s.TapText("Bayar");
            app.EnterPin("111111");

            AssertPaid(app);
            // The postpaid bill costs exactly the shown total: 500000 - 152500.
            Assert.Equal(500000 - 152500, Balance(app, "u-0001"));
        }

        [Fact]
        public void An_electricity_token_shows_the_token_the_server_made_again_from_History_and_a_postpaid_bill_is_paid()
        {
            using var app = OpenBill("081100000001", "111111", "Listrik");
            var s = app.Screen;
            s.TypeInto("No Customer", "12345678901");
            s.TapText("Cek");
            s.TapText("Token 50rb");
            app.EnterPin("111111");

            Assert.IsType<BillerPrepaidElectricityPaidView>(s.CurrentPage);
            // Single also asserts that the server stored exactly one prepaid receipt. Its Token is
            // read by reflection and must match what the app shows.
            var receipt = app.Server.Store.PrepaidReceipts.Values.Single().Receipt;
            var token = "Token: " + receipt.GetType().GetProperty("Token").GetValue(receipt);
            Assert.True(s.Shows(token) && s.Shows("Nama: SITI AMINAH"), s.Render());
            // The 50rb token takes 52500 from the wallet.
            Assert.Equal(500000 - 52500, Balance(app, "u-0001"));

            s.TapText("Tutup");
            s.TapText("History");
            s.TapText("transaction");
            // History reopens the same token from the transaction, this time with the meter
            // number.
            s.TapText("Lihat Token Listrik");
            Assert.True(s.Shows(token) && s.Shows("No Meter: 12345678901"), s.Render());
            s.TapText("Tutup");
            Assert.IsType<TransactionHistoryView>(s.CurrentPage);

            s.TapText("Home");
            s.TapText("Tagihan");
            s.TapText("Listrik");
            // The postpaid electricity entry inside the Listrik biller; CheckAndPay then pays
            // 247,500.
            s.TapText("Tagihan Listrik");
            CheckAndPay(app, "532110000002", "247,500", "111111");
            AssertPaid(app);
            // 500000 - 52500 - 247500 leaves 200000.
            Assert.Equal(500000 - 52500 - 247500, Balance(app, "u-0001"));

            // With the network down, the token asked for again ends in an alert, not a busy page.
            s.TapText("History");
            // The token purchase's row in History, picked by its amount. The network goes down
            // only after the row is open.
            s.TapText("Rp 52,500");
            app.NetworkDown();
            s.TapText("Lihat Token Listrik");
            // After the failed request the page's view model must no longer be busy, and the
            // connection alert must be the last dialog.
            Assert.False(((BillerPrepaidElectricityPaidViewModel)s.CurrentPage.BindingContext).IsBusy);
            Assert.Equal("Please check your internet connection.", LastAlert());
        }

        [Fact]
        public void A_water_bill_is_looked_up_at_the_picked_company_and_paid()
        {
            using var app = OpenBill("081100000001", "111111", "Air");
            // The water company is chosen before the customer number is entered, and its name
            // stays on the page.
            app.Screen.TapText("Tirta Pakuan");
            Assert.True(app.Screen.Shows("Tirta Pakuan"), app.Screen.Render());

            CheckAndPay(app, "20000001", "169,000", "111111");

            AssertPaid(app);
            // The bill costs exactly its total: 500000 - 169000.
            Assert.Equal(500000 - 169000, Balance(app, "u-0001"));
        }

        [Fact]
        public void Telkom_and_BPJS_bills_are_looked_up_and_paid_and_BPJS_takes_only_16_digits()
        {
            using var app = OpenBill("081100000001", "111111", "Telkom");
            var s = app.Screen;
            // A bill looked up drops out when the next check fails, so it is not paid under another number.
            s.TypeInto("No Customer", "0215550001");
            s.TapText("Cek");
            // A blank number makes the second check fail, so Bayar must leave the user on
            // BillerTelkomView instead of paying 0215550001.
            s.TypeInto("No Customer", "");
            s.TapText("Cek");
            s.TapText("Bayar");
            Assert.IsType<BillerTelkomView>(s.CurrentPage);
            CheckAndPay(app, "0215550001", "387,500", "111111");
            AssertPaid(app);

            s.TapText("Tagihan");
            s.TapText("BPJS");
            // Sixteen digits are accepted. The fifteen-digit number after it is rejected and
            // clears the name shown before.
            s.TypeInto("No Customer", "8888801234567890");
            s.TapText("Cek");
            s.TypeInto("No Customer", "888880123456789");
            s.TapText("Cek");
            Assert.True(s.Shows("Invalid No Customer"), s.Render());
            Assert.False(s.Shows("Nama:"), s.Render());
            s.TapText("Bayar");
            // With no valid bill looked up, Bayar stays on the BPJS page.
            Assert.IsType<BillerBPJSView>(s.CurrentPage);

            // The month picker: choosing 02 shows it, then 01 is chosen so the total checked is
            // for one month, 107,500.
            s.TapText("02");
            Assert.True(s.Shows("Jumlah Bulan: 02"), s.Render());
            s.TapText("01");
            CheckAndPay(app, "8888801234567890", "107,500", "111111");
            AssertPaid(app);
            // 500000 - 387500 - 107500 leaves 5000.
            Assert.Equal(500000 - 387500 - 107500, Balance(app, "u-0001"));
        }

        [Fact]
        public void Unknown_numbers_show_the_server_message_and_a_wrong_PIN_or_a_low_balance_ends_the_payment_as_failed()
        {
            // User u-0005, whose wallet holds 50000, so the Telkom bill of 387,500 cannot be
            // covered.
            using var app = OpenBill("081100000005", "555555", "Pulsa");
            var s = app.Screen;
            s.TypeInto("No Handphone", "0700123456");
            s.TapText("Cek");
            // Each failed lookup shows the server's own message as an alert; Back returns to the
            // biller menu for the next type.
            Assert.Equal("Operator tidak dikenal untuk nomor ini.", LastAlert());
            s.Back();
            s.TapText("Listrik");
            s.TypeInto("No Customer", "11111111111");
            s.TapText("Cek");
            Assert.Equal("Nomor meter / ID pelanggan tidak ditemukan.", LastAlert());
            s.Back();
            s.TapText("Telkom");
            s.TypeInto("No Customer", "0215559999");
            s.TapText("Cek");
            Assert.Equal("ID pelanggan tidak ditemukan.", LastAlert());
            Assert.False(s.Shows("Nama:"), s.Render());

            // With the wrong PIN 999999 the payment ends on the failed page with the server's
            // message.
            CheckAndPay(app, "0215550001", "387,500", "999999");
            Assert.Equal("PIN yang Anda masukkan salah.", LastAlert());
            Assert.IsType<BillPaymentFailedView>(s.CurrentPage);
            s.TapText("Tutup");

            s.TapText("Tagihan");
            s.TapText("Telkom");
            CheckAndPay(app, "0215550001", "387,500", "555555");
            Assert.Equal("Saldo anda tidak cukup.", LastAlert());
            Assert.IsType<BillPaymentFailedView>(s.CurrentPage);
            // Neither failed payment took anything, so the balance is still 50000.
            Assert.Equal(50000, Balance(app, "u-0005"));
        }
    }
}
