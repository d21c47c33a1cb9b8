/*
 * Exercises the wallet features end to end against the in-process test server: top-up by bank
 * transfer, DorveNor Pay and Finnet activation, bank accounts, cash-out and transaction history.
 * Each test signs in a seeded user through AppSession, works the Screen, and checks both what the
 * screen shows and the state held in app.Server.Store. Store reads are mostly done under
 * Store.Gate, the lock the server's store uses. Helpers cover the last dialog message, Rp
 * formatting, wallet balances and simulated bank transfers. Several tests call NetworkDown
 * mid-flow and check that spinners and busy flags are cleared and that Screen.Errors stays empty.
 */
using System;
using System.Linq;
using System.Net.Http;
using Module.Core.Views;
using Module.Wallet.ViewModels;
using Module.Wallet.ViewModels.Banking;
using Module.Wallet.ViewModels.Dorvenor;
using Module.Wallet.ViewModels.Transactions;
using Module.Wallet.Views;
using Module.Wallet.Views.Banking;
using Module.Wallet.Views.Dorvenor;
using Module.Wallet.Views.Transactions;
using Module.Wallet.Views.Withdrawal;
using Syriria.Server;
using Syriria.Views;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace Syriria.Tests
{
    /// <summary>
    /// The wallet jobs, reached from where the app offers them: the Home tiles and wallet card, the
    /// History tab and the account menu.
    /// </summary>
    [Collection("App")]
    public class WalletTests
    {
        /// <summary>
        /// Returns null when no dialog has been shown yet, so an Assert.Equal against an expected
        /// message then fails instead of throwing.
        /// </summary>
        private static string LastAlert() => Dialogs.Shown.LastOrDefault()?.Message;

        /// <summary>An amount as the wallet pages show it ("Rp {0:N0}").</summary>
        private static string Rp(decimal amount) => $"Rp {amount:N0}";

        /// <summary>
        /// Reads the stored balance directly, not the screen, so a test can check the server side
        /// after a flow.
        /// </summary>
        private static decimal Balance(AppSession app, string userId, string provider)
        {
            // Taken on Store.Gate so the read does not overlap the server changing the same
            // wallet.
            lock (app.Server.Store.Gate)
            {
                return app.Server.Store.WalletOf(userId, provider).Balance;
            }
        }

        /// <summary>A transfer reported by the bank network into <paramref name="account"/>.</summary>
        private static void BankTransfer(AppSession app, string account, decimal amount)
        {
            using var http = new HttpClient();
            // Blocks on .Result, and EnsureSuccessStatusCode throws on a non-2xx reply, so a
            // refused transfer fails the test right here.
            http.PostAsync($"{app.Server.BaseUrl}/bank/transfer?account={account}&amount={amount}", null).Result.EnsureSuccessStatusCode();
            // Gives the app time to handle whatever the transfer triggers before the caller
            // asserts.
            app.Screen.WaitIdle();
        }

        [Fact]
        public void Topping_up_DorveNor_Pay_shows_its_virtual_account_and_the_transfer_shows_in_the_wallet_list()
        {
            using var app = new AppSession().SignIn("081100000001", "111111");
            var s = app.Screen;

            s.TapText("Top up");
            s.TapText("DorveNor Pay");
            s.TapText("Channel Bank Lain");
            Assert.True(s.Shows("VIRTUAL ACCOUNT NO"), s.Render());
            // The virtual account is the user's phone number behind a four-digit prefix, shown
            // grouped; the transfer below posts the same digits without the space.
            Assert.True(s.Shows("9980 081100000001"), s.Render());

            BankTransfer(app, "9980081100000001", 75000);
            // The bankdki wallet of u-0001 starts at 250000 (the culture test shows it listed), so
            // a 75000 transfer gives 325000.
            Assert.Equal(325000, Balance(app, "u-0001", "bankdki"));

            s.Back();
            s.Back();
            s.TapText("Close");
            // The Home wallet card is tapped by its balance text; 500000 is the syriria wallet's
            // seeded balance.
            s.TapText("Rp500.000");
            Assert.IsType<WalletListView>(s.CurrentPage);
            Assert.True(s.Shows(Rp(500000)) && s.Shows(Rp(325000)), s.Render());
            // u-0001's bankdki wallet is already linked, so the list offers no activation for it.
            Assert.False(s.Shows("Activate DorveNor Pay"), s.Render());
        }

        /// <summary>
        /// Fills the DorveNor Pay form in field order and submits it; passing different PIN and
        /// confirmation values exercises the form's validation.
        /// </summary>
        private static void FillDorvenorForm(Launcher.Screen s, string pin, string confirmPin)
        {
            s.TypeInto("Tempat Lahir", "Jakarta");
            s.TypeInto("Email", "eko@example.com");
            s.TypeInto("PIN", pin);
            s.TypeInto("Konfirmasi PIN", confirmPin);
            s.TapText("Aktivasi");
        }

        [Fact]
        public void Activating_DorveNor_Pay_takes_the_terms_the_form_and_the_SMS_code()
        {
            using var app = new AppSession().SignIn("081100000005", "555555");
            var s = app.Screen;

            // u-0005 is seeded with Rp50.000 shown on Home and with DorveNor Pay not yet linked.
            s.TapText("Rp50.000");
            s.TapText("Activate DorveNor Pay");
            Assert.IsType<TNCBankDKIView>(s.CurrentPage);
            s.TapText("Setuju");
            FillDorvenorForm(s, "123456", "123456");
            Assert.IsType<DeviceVerificationView>(s.CurrentPage);
            // The SMS code is read back from the server through LastCode and typed into input
            // number 1 of the verification page.
            s.Type(1, app.LastCode("081100000005"));
            s.TapText("Submit");

            Assert.Equal("Aktivasi DorveNor Pay Berhasil", LastAlert());
            Assert.IsType<HomeView>(s.CurrentPage);
            lock (app.Server.Store.Gate)
            {
                Assert.True(app.Server.Store.WalletOf("u-0005", "bankdki").IsLinked);
                // Checks that the PIN chosen on the form is the one stored for the account.
                Assert.True(app.Server.Store.AccountById("u-0005").CheckDkiPin("123456"));
            }
            s.TapText("Rp50.000");
            Assert.False(s.Shows("Activate DorveNor Pay"), s.Render());
        }

        [Fact]
        public void DorveNor_activation_asks_no_code_for_a_bad_form_and_stays_inactive_on_a_wrong_code()
        {
            using var app = new AppSession().SignIn("081100000005", "555555");
            var s = app.Screen;
            s.TapText("Rp50.000");
            s.TapText("Activate DorveNor Pay");
            s.TapText("Setuju");
            // Outbox size before submitting, so the check after the bad form proves no SMS code
            // was sent.
            int smsBefore = app.Server.Store.SmsOutbox.Count;

            // A 5-digit PIN with a different confirmation triggers both messages at once, and the
            // page stays on the form.
            FillDorvenorForm(s, "12345", "123457");
            Assert.IsType<RegisterBankDKIView>(s.CurrentPage);
            Assert.True(s.Shows("Panjang PIN harus 6 digit.") && s.Shows("PIN Konfirmasi tidak sesuai dengan PIN baru."), s.Render());
            Assert.Equal(smsBefore, app.Server.Store.SmsOutbox.Count);

            FillDorvenorForm(s, "123456", "123456");
            var code = app.LastCode("081100000005");
            // Picks a code that is sure to differ from the real one: "1111" if the sent code is
            // "0000", otherwise "0000".
            s.Type(1, code == "0000" ? "1111" : "0000");
            s.TapText("Submit");

            Assert.Equal("Kode verifikasi salah.", LastAlert());
            // A wrong code returns to the registration form rather than staying on verification,
            // and the wallet stays unlinked.
            Assert.IsType<RegisterBankDKIView>(s.CurrentPage);
            lock (app.Server.Store.Gate)
            {
                Assert.False(app.Server.Store.WalletOf("u-0005", "bankdki").IsLinked);
            }

            // With the network down, submitting again must end in the generic alert, leave IsBusy
            // false and record no errors.
            app.NetworkDown();
            FillDorvenorForm(s, "123456", "123456");
            Assert.Equal("Something Goes Wrong, Please Try Again.", LastAlert());
            Assert.False(((RegisterBankDKIViewModel)s.CurrentPage.BindingContext).IsBusy);
            Assert.Empty(s.Errors);
        }

        [Fact]
        public void Activating_Finnet_refuses_a_wrong_code_then_takes_the_SMS_code_and_lists_the_wallet_linked()
        {
            using var app = new AppSession().SignIn("081100000005", "555555");
            var s = app.Screen;
            s.TapText("Rp50.000");
            s.TapText("Activate Finnet");
            // Finnet activation needs no terms or form and goes straight to code verification.
            Assert.IsType<DeviceVerificationView>(s.CurrentPage);
            var code = app.LastCode("081100000005");

            // Same choice of a code that differs from the sent one, as in the DorveNor test.
            s.Type(1, code == "0000" ? "1111" : "0000");
            s.TapText("Submit");
            Assert.Equal("Aktivasi Finnet gagal, kode verifikasi tidak diterima.", LastAlert());
            lock (app.Server.Store.Gate)
            {
                Assert.False(app.Server.Store.WalletOf("u-0005", "finnet").IsLinked);
            }

            // The verification page stays open after a refusal, so the right code can be typed
            // into the same input.
            s.Type(1, code);
            s.TapText("Submit");
            Assert.Equal("Aktivasi Finnet Berhasil", LastAlert());
            Assert.IsType<WalletListView>(s.CurrentPage);
            Assert.False(s.Shows("Activate Finnet"), s.Render());
        }

        [Fact]
        public void Adding_a_bank_account_checks_the_number_asks_the_PIN_and_lists_it()
        {
            using var app = new AppSession().SignIn("081100000001", "111111");
            var s = app.Screen;
            s.TapText("Account");
            s.TapText("Account Bank");
            s.TapText("Tambah Rekening");
            // Number left empty so that the first Simpan shows the required-number message.
            s.TypeInto("Pilih Bank", "Bank Mandiri");
            s.TypeInto("Nama Pemilik", "Tari Pengguna");

            s.TapText("Simpan");
            Assert.True(s.Shows("Account number is required."), s.Render());
            s.TypeInto("Nomor Rekening", "12345");
            s.TapText("Simpan");
            // Five digits are refused as too short; the 13-digit number below is accepted.
            Assert.True(s.Shows("Invalid Account Number Length"), s.Render());
            Assert.IsType<AddBankingView>(s.CurrentPage);

            s.TypeInto("Nomor Rekening", "1180012345678");
            s.TapText("Simpan");
            Assert.IsType<PinView>(s.CurrentPage);
            app.EnterPin("111111");

            Assert.Equal("Data berhasil tersimpan.", LastAlert());
            Assert.IsType<BankingListView>(s.CurrentPage);
            // 1234567890 is u-0001's seeded account, still listed next to the new one.
            Assert.True(s.Shows("Bank Mandiri") && s.Shows("1180012345678") && s.Shows("1234567890"), s.Render());
            lock (app.Server.Store.Gate)
            {
                // The bank picked as "Bank Mandiri" is stored with vendor name "mandiri".
                Assert.Contains(app.Server.Store.Bankings, b => b.UserId == "u-0001" && b.Vendor.Name == "mandiri" && b.AccountNumber == "1180012345678");
            }
        }

        [Fact]
        public void Adding_a_bank_account_with_the_network_down_says_the_save_and_the_bank_list_failed()
        {
            using var app = new AppSession().SignIn("081100000001", "111111");
            var s = app.Screen;
            s.TapText("Account");
            s.TapText("Account Bank");
            s.TapText("Tambah Rekening");
            s.TypeInto("Pilih Bank", "Bank Mandiri");
            s.TypeInto("Nama Pemilik", "Tari Pengguna");
            s.TypeInto("Nomor Rekening", "1180012345678");
            s.TapText("Simpan");
            // Network taken down after the form is accepted, so the save behind the PIN is what
            // fails.
            app.NetworkDown();

            var shown = Dialogs.Shown.Count;
            app.EnterPin("111111");
            Assert.Equal(new[] { "Something Goes Wrong, Please Try Again." }, Dialogs.Shown.Skip(shown).Select(d => d.Message));
            // After the failed save the PIN page stays open rather than moving on.
            Assert.IsType<PinView>(s.CurrentPage);

            s.Back();
            s.Back();
            // Two Backs reach the bank list, whose refresh must not be left spinning after the
            // network failure.
            Assert.False(((BankingListViewModel)s.CurrentPage.BindingContext).IsRefreshing);
            shown = Dialogs.Shown.Count;
            s.TapText("Tambah Rekening");
            // Opening the add page again must show one failure alert from loading the bank list.
            Assert.Equal(new[] { "Something Goes Wrong, Please Try Again." }, Dialogs.Shown.Skip(shown).Select(d => d.Message));
        }

        [Fact]
        public void Deleting_a_bank_account_is_refused_with_a_wrong_PIN_and_done_with_the_right_one()
        {
            using var app = new AppSession().SignIn("081100000001", "111111");
            var s = app.Screen;
            s.TapText("Account");
            s.TapText("Account Bank");
            Assert.True(s.Shows("1234567890"), s.Render());

            // The delete button is found by its image name.
            s.TapText("ic_delete.png");
            app.EnterPin("999999");
            Assert.Equal("PIN yang Anda masukkan salah.", LastAlert());
            Assert.IsType<PinView>(s.CurrentPage);
            // A wrong PIN must leave u-0001's single account in place.
            Assert.Single(app.Server.Store.Bankings, b => b.UserId == "u-0001");

            app.EnterPin("111111");
            Assert.Equal("Data berhasil tersimpan.", LastAlert());
            Assert.IsType<BankingListView>(s.CurrentPage);
            Assert.False(s.Shows("1234567890"), s.Render());
            // The right PIN removes the account both from the list on screen and from the store.
            Assert.DoesNotContain(app.Server.Store.Bankings, b => b.UserId == "u-0001");
        }

        [Fact]
        public void Cashing_out_sends_the_amount_from_the_wallet_to_the_chosen_bank_account()
        {
            using var app = new AppSession().SignIn("081100000001", "111111");
            var s = app.Screen;

            s.TapText("Cash out");
            // Picks the seeded Bank Central Asia account; the page shows the Rp 500.000 available
            // to withdraw.
            s.TapText("Pilih");
            Assert.True(s.Shows("Bank Central Asia") && s.Shows(Rp(500000)), s.Render());
            s.TypeInto("Jumlah", "200000");
            s.TapText("Lanjut");
            app.EnterPin("111111");

            Assert.IsType<WithdrawalRequestedView>(s.CurrentPage);
            // 500000 minus the 200000 withdrawn leaves 300000 in the syriria wallet.
            Assert.Equal(300000, Balance(app, "u-0001", "syriria"));
            s.TapText("Tutup");
            Assert.IsType<HomeView>(s.CurrentPage);
        }

        [Fact]
        public void A_cash_out_is_capped_at_the_balance_needs_at_least_10000_and_the_right_PIN()
        {
            using var app = new AppSession().SignIn("081100000001", "111111");
            var s = app.Screen;
            s.TapText("Cash out");
            s.TapText("Pilih");

            s.TypeInto("Jumlah", "5000");
            s.TapText("Lanjut");
            // 5000 is below the 10000 minimum, so the page shows the message and does not move on.
            Assert.True(s.Shows("Min Amount Rp 10.000"), s.Render());
            Assert.IsType<RequestWithdrawalView>(s.CurrentPage);

            s.TypeInto("Jumlah", "900000");
            // The field caps any larger entry at the 500000 balance; 10000000000 checks that a
            // very large amount is capped the same way.
            Assert.Equal("500000", s.Elements.Single(e => e.Label == "Jumlah").Text);
            s.TypeInto("Jumlah", "10000000000");
            Assert.Equal("500000", s.Elements.Single(e => e.Label == "Jumlah").Text);

            s.TapText("Lanjut");
            app.EnterPin("999999");
            Assert.Equal("PIN yang Anda masukkan salah.", LastAlert());
            Assert.IsType<PinView>(s.CurrentPage);
            // A wrong PIN leaves the balance untouched at 500000.
            Assert.Equal(500000, Balance(app, "u-0001", "syriria"));
        }

        [Fact]
        public void A_cash_out_with_the_network_down_stops_the_list_spinner_and_still_asks_the_PIN()
        {
            using var app = new AppSession().SignIn("081100000001", "111111");
            var s = app.Screen;
            s.TapText("Cash out");
            // The account list is loaded while the network is still up, so Pilih still has an
            // account to choose after it goes down.
            Assert.True(s.Shows("Bank Central Asia"), s.Render());
            app.NetworkDown();

            s.TapText("Refresh");
            // The failed refresh must clear IsRefreshing.
            Assert.False(((SelectBankingViewModel)s.CurrentPage.BindingContext).IsRefreshing);
            s.TapText("Pilih");
            s.TypeInto("Jumlah", "50000");
            s.TapText("Lanjut");
            // Reaching the PIN page offline shows that choosing an account and an amount does not
            // depend on the network.
            Assert.IsType<PinView>(s.CurrentPage);
            Assert.Empty(s.Errors);
        }

        [Fact]
        public void With_the_network_down_the_history_and_the_wallet_list_stop_their_spinners()
        {
            using var app = new AppSession().SignIn("081100000001", "111111");
            var s = app.Screen;
            app.NetworkDown();

            s.TapText("History");
            Assert.False(((TransactionHistoryViewModel)s.CurrentPage.BindingContext).IsRefreshing);
            s.TapText("Home");
            s.TapText("Rp500.000");
            s.TapText("Refresh");
            var wallets = (WalletListViewModel)s.CurrentPage.BindingContext;
            // Both flags are checked, since the list may use either for its spinner.
            Assert.False(wallets.IsRefreshing || wallets.IsBusy);
            Assert.Empty(s.Errors);
        }

        [Fact]
        public void In_Indonesian_number_formats_the_wallet_list_finds_the_wallets()
        {
            // AppSession.Culture sets the culture for the using scope; Rp is called inside it, so
            // its N0 grouping follows the same culture.
            using (AppSession.Culture("id-ID"))
            {
                using var app = new AppSession().SignIn("081100000001", "111111");
                var s = app.Screen;
                // Tapped by element number rather than by text, because the balance text depends
                // on the culture.
                s.Tap(s.Elements.First(e => e.Kind == "tile").Number); // the wallet card
                Assert.IsType<WalletListView>(s.CurrentPage);
                Assert.True(s.Shows(Rp(500000)) && s.Shows(Rp(250000)), s.Render());
            }
        }

        [Fact]
        public void History_lists_the_newest_first_and_the_details_link_an_order_payment_or_a_PLN_token()
        {
            // The session is created before sign-in so that records can be seeded into the store
            // first.
            var app = new AppSession();
            using (app)
            {
                var store = app.Server.Store;
                string plnTrx;
                lock (store.Gate)
                {
                    var wallet = store.WalletOf("u-0001", "syriria");
                    var order = store.Record(wallet, "transaction", "OrderId=1001|PaymentMethod=wallet", 30000, true, "success", "wallet", Store.SyririaVendor);
                    // Backdated so the order is the oldest row: the order at -20 minutes, the PLN
                    // payment at -10, and the top-up made after sign-in is the newest.
                    order.TransactionTime = DateTime.UtcNow.AddMinutes(-20);
                    var pln = store.Record(wallet, "transaction", "BillerType=prepaid|Type=payment|BillerName=pln|BillerProduct=Prepaid PLN Token 20rb|CustomerNo=12345678901|CustomerName=SITI AMINAH",
                                           22500, true, "success", "wallet", Store.BillerVendor);
                    pln.TransactionTime = DateTime.UtcNow.AddMinutes(-10);
                    plnTrx = pln.TransactionId;
                    // Stores a prepaid receipt under the PLN transaction id so its details page
                    // can open the token view.
                    store.PrepaidReceipts[plnTrx] = (plnTrx, new { TransactionId = plnTrx, CustomerName = "SITI AMINAH", CustomerRefNo = "REF1", MeterNumber = "12345678901",
                                                                   Category = "R1/1300VA", PaidAmount = 22500m, Token = "1111-2222-3333-4444-5555", KWh = "13.8" });
                }
                app.SignIn("081100000001", "111111");
                BankTransfer(app, "9980081100000001", 75000);
                var s = app.Screen;

                s.TapText("History");
                var rows = s.Elements.Where(e => e.Kind == "tile").ToList();
                // Three rows, newest first: the top-up, then the PLN payment, then the order.
                Assert.Equal(3, rows.Count);
                Assert.StartsWith("topup", rows[0].Text);
                Assert.StartsWith("transaction", rows[1].Text);

                // A top-up's details show its vendor and offer neither an order nor a token link.
                s.Tap(rows[0].Number);
                Assert.IsType<TransactionHistoryDetailsView>(s.CurrentPage);
                Assert.True(s.Shows("Vendor: bankdki"), s.Render());
                Assert.False(s.Shows("Lihat Pesanan") || s.Shows("Lihat Token Listrik"), s.Render());
                s.Back();

                // Tiles are looked up again after Back; index 2 is the order, whose details link
                // to it.
                s.Tap(s.Elements.Where(e => e.Kind == "tile").ElementAt(2).Number);
                Assert.True(s.Shows("Order: 1001") && s.Shows("Lihat Pesanan") && !s.Shows("Lihat Token Listrik"), s.Render());
                s.Back();

                // Index 1 is the PLN payment, whose details link to the token stored in
                // PrepaidReceipts.
                s.Tap(s.Elements.Where(e => e.Kind == "tile").ElementAt(1).Number);
                Assert.True(s.Shows(plnTrx) && s.Shows("Type: payment") && !s.Shows("Lihat Pesanan"), s.Render());
                s.TapText("Lihat Token Listrik");
                Assert.True(s.Shows("1111-2222-3333-4444-5555"), s.Render());
            }
        }
    }
}
