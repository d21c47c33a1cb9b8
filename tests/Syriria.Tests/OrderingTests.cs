/*
 * Drives direct orders, payments, pickup subscriptions and the collector's pickups end to end,
 * with a fresh AppSession per test and users switched by signing out and in on the same session,
 * so one server store holds the order throughout. Orders are either built through the Jual and
 * Beli screens or put straight into the store by SeedOrder. Each test then checks the screen, the
 * last dialog through LastAlert, and the store's orders, wallets and subscriptions. Results that
 * come back over the hub later are awaited with WaitFor. Tests that set SYRIRIA_GPS clear it in a
 * finally block because the variable is shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Module.Core.Views;
using Module.Core.Views.Maps;
using Module.Identity.Views;
using Module.Ordering.Views;
using Module.Ordering.Views.Orders;
using Module.Ordering.Views.Payment;
using Module.Ordering.Views.Pickup;
using Module.Ordering.Views.Subscription;
using Syriria.Launcher;
using Syriria.Server;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace Syriria.Tests
{
    /// <summary>
    /// Direct orders by QR (sell, buy, edit, scan, pay), the waiting-payment list, pickup subscriptions
    /// and the collector's pickup, driven from the screen. Hub results (payment succeeded, order
    /// completed, subscription paid or failed) arrive a moment after the request, so those steps wait.
    /// </summary>
    [Collection("App")]
    public class OrderingTests
    {
        /// <summary>
        /// Account ids of the users signed in with 081100000002, 081100000005 and 081100000004; the
        /// store's fields are compared against them.
        /// </summary>
        private const string Budi = "u-0002", Eko = "u-0005", Dewi = "u-0004";
        /// <summary>
        /// A latitude,longitude pair set as SYRIRIA_GPS to place the device outside Jakarta, where
        /// the Syriria wallet may pay.
        /// </summary>
        private const string Depok = "-6.3725,106.8341";

        /// <summary>
        /// The direct-order QR payload: order 12 gives {"Name":"DirectOrdering","Data":"12"}, the
        /// id written as a string.
        /// </summary>
        private static string Qr(int orderId) => "{\"Name\":\"DirectOrdering\",\"Data\":\"" + orderId + "\"}";

        /// <summary>
        /// Null when no dialog has been shown yet.
        /// </summary>
        private static string LastAlert() => Dialogs.Shown.LastOrDefault()?.Message;

        /// <summary>
        /// Polls every 100 ms for up to 15 seconds, then lets the screen settle and checks once
        /// more, so a condition met late still passes and a timeout fails with the rendered screen
        /// as its message.
        /// </summary>
        private static void WaitFor(Screen screen, Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed < TimeSpan.FromSeconds(15))
            {
                Thread.Sleep(100);
            }
            screen.WaitIdle();
            Assert.True(done(), screen.Render());
        }

        private static void SignOut(AppSession app)
        {
            // Backs out until the tab bar shows, since the Account tab is only reachable from a
            // tab page.
            while (!app.Screen.Elements.Any(e => e.Kind == "tab"))
            {
                app.Screen.Back();
            }
            app.Screen.TapText("Account");
            app.Screen.TapText("Sign Out");
        }

        /// <summary>An open order of PET Bersih (mcpprice 4800, fee 300, CSR 200 a kg).</summary>
        private static Order SeedOrder(AppSession app, string payerId, string sellerId, string status, int kilos)
        {
            var store = app.Server.Store;
            // Locked because the server may use the same store at the same time.
            lock (store.Gate)
            {
                var order = new Order
                {
                    Id = store.NextOrderId(), Name = "direct ordering", OrderStatus = OrderingEndpoints.Status(status),
                    PayerId = payerId, PayerUsername = store.AccountById(payerId ?? "")?.FullName,
                    RecipientId = sellerId, Username = store.AccountById(sellerId ?? "")?.FullName,
                };
                // One item only; at these prices 3 kg comes to 3 × 4800 = 14400 for the goods, 3 ×
                // 300 = 900 in fees and 3 × 200 = 600 in CSR.
                order.OrderItems.Add(new OrderItem { OrderId = order.Id, Type = "Plastik", SubType = "PET", Name = "PET Bersih", Quantity = kilos, PricePerQuantity = 4800, TippingFeeAmount = 300, Csr = 200, PriceType = "mcpprice" });
                store.Orders.Add(order);
                return order;
            }
        }

        /// <summary>
        /// Scans the order's QR and confirms its details, leaving the signed-in user on the payment
        /// methods.
        /// </summary>
        private static void OpenPaymentMethods(AppSession app, Order order)
        {
            app.Screen.TapText("Scan QR");
            app.Screen.Scan(Qr(order.Id));
            app.Screen.TapText("Konfirmasi");
            Assert.IsType<PaymentMethodView>(app.Screen.CurrentPage);
        }

        [Fact]
        public void A_seller_sells_by_QR_and_the_buyer_scans_it_and_pays_with_DorvenorPay()
        {
            using var app = new AppSession().SignIn("081100000002", "222222");
            var screen = app.Screen;
            screen.TapText("Jual");
            screen.TapText("Tambah Barang");
            screen.TapText("PET");
            screen.TapText("PET Bersih");
            screen.TapText("+");
            screen.TapText("Konfirmasi");

            // A single + after picking PET Bersih makes the quantity 2, as the edit test's count
            // shows.
            Assert.IsType<QRView>(screen.CurrentPage);
            var order = app.Server.Store.Orders.Single();
            Assert.True(screen.Shows(Qr(order.Id)), screen.Render());

            // Same session and store: the buyer signs in afterwards on the same screen and finds
            // the order by its QR.
            SignOut(app);
            app.SignIn("081100000004", "444444");
            OpenPaymentMethods(app, order);
            // In Jakarta only DorvenorPay (and the virtual account) may pay.
            Assert.Contains("<Bayar dengan Syriria Wallet> (disabled)", screen.Render());
            screen.TapText("Bayar dengan DorvenorPay");
            // The PIN confirms the payment; its result comes over the hub, hence the wait.
            app.EnterPin("444444");

            WaitFor(screen, () => screen.CurrentPage is PaymentSuccessView);
            // 2 kg × 4800 = 9600 is the amount shown.
            Assert.True(screen.Shows("Jumlah: Rp 9,600"), screen.Render());
            Assert.Equal("completed", order.OrderStatus.Name);
            // The payer's drop of 10200 matches 9600 + 2 × 300 in fees, and the seller's gain of
            // 10000 matches 9600 + 2 × 200 in CSR, both in bankdki wallets.
            Assert.Equal(1000000m - 10200m, app.Server.Store.WalletOf(Dewi, "bankdki").Balance);
            Assert.Equal(500000m + 10000m, app.Server.Store.WalletOf(Budi, "bankdki").Balance);
            Assert.Empty(screen.Errors);
        }

        [Fact]
        public void A_basket_confirmed_while_the_network_is_down_is_not_left_busy()
        {
            using var app = new AppSession().SignIn("081100000002", "222222");
            var screen = app.Screen;
            screen.TapText("Jual");
            screen.TapText("Tambah Barang");
            screen.TapText("PET");
            screen.TapText("PET Bersih");
            // Cut just before confirming, so only the basket's server call fails.
            app.NetworkDown();
            screen.TapText("Konfirmasi");

            Assert.IsType<OrderBasketView>(screen.CurrentPage);
            // The basket stays open and its view model must not be left busy.
            Assert.False(((Module.Ordering.ViewModels.Orders.OrderBasketViewModel)screen.CurrentPage.BindingContext).IsBusy);
        }

        [Fact]
        public void A_seller_edits_the_order_from_its_QR_and_the_same_order_changes()
        {
            using var app = new AppSession().SignIn("081100000002", "222222");
            var screen = app.Screen;
            screen.TapText("Jual");
            screen.TapText("Tambah Barang");
            screen.TapText("PET");
            screen.TapText("PET Bersih");
            screen.TapText("Konfirmasi");

            // Edit on the QR page reopens the basket with the order's item in it.
            screen.TapText("Edit");
            Assert.IsType<OrderBasketView>(screen.CurrentPage);
            Assert.True(screen.Shows("PET Bersih"), screen.Render());
            screen.TapText("+");
            screen.TapText("Konfirmasi");

            Assert.IsType<QRView>(screen.CurrentPage);
            // Single() also checks that the edit changed the existing order rather than adding a
            // second one.
            var order = app.Server.Store.Orders.Single();
            Assert.Equal(2, order.OrderItems.Single().Quantity);
            Assert.Equal(Budi, order.RecipientId);

            // A second Edit with the network cut must also leave the basket not busy.
            app.NetworkDown();
            screen.TapText("Edit");
            Assert.False(((Module.Ordering.ViewModels.Orders.OrderBasketViewModel)screen.CurrentPage.BindingContext).IsBusy);
        }

        [Fact]
        public void A_buyer_orders_and_the_seller_who_scans_it_takes_the_order_and_waits_for_payment()
        {
            using var app = new AppSession().SignIn("081100000004", "444444");
            var screen = app.Screen;
            screen.TapText("Beli");
            screen.TapText("Tambah Barang");
            screen.TapText("PET");
            screen.TapText("PET Campur");
            screen.TapText("Konfirmasi");
            var order = app.Server.Store.Orders.Single();
            // An order built from Beli names the signed-in buyer as payer.
            Assert.Equal(Dewi, order.PayerId);

            SignOut(app);
            app.SignIn("081100000002", "222222");
            screen.TapText("Scan QR");
            screen.Scan(Qr(order.Id));
            Assert.IsType<PaymentDetailsView>(screen.CurrentPage);
            Assert.True(screen.Shows("Pembeli: Dewi Pabrik"), screen.Render());
            // Konfirmasi by a different user takes the order as its seller and moves it to
            // waitingpayment.
            screen.TapText("Konfirmasi");

            Assert.IsType<WaitingPaymentView>(screen.CurrentPage);
            Assert.Equal(Budi, order.RecipientId);
            Assert.Equal("waitingpayment", order.OrderStatus.Name);
        }

        [Fact]
        public void A_buyer_pays_a_waiting_order_by_virtual_account_and_the_seller_sees_it_completed_when_the_transfer_arrives()
        {
            using var app = new AppSession();
            // Dewi is payer and Budi seller, 3 kg already waiting for payment before Dewi signs
            // in.
            var order = SeedOrder(app, Dewi, Budi, "waitingpayment", 3);
            app.SignIn("081100000004", "444444");
            var screen = app.Screen;
            // The notification icon opens the list of orders waiting for payment.
            screen.TapText("ic_notifications.png");
            Assert.IsType<OrderView>(screen.CurrentPage);
            screen.TapText("Detail");
            Assert.IsType<OrderDetailsView>(screen.CurrentPage);
            Assert.True(screen.Shows("Penjual: Budi Mitra"), screen.Render());
            screen.TapText("Lihat Barang");
            Assert.IsType<OrderDetailsItemView>(screen.CurrentPage);
            Assert.True(screen.Shows("Jumlah: 3"), screen.Render());
            screen.Back();
            screen.TapText("Bayar");
            screen.TapText("Bayar dengan Virtual Account");

            // The VA number is the prefix followed by the order id padded to eight digits, so
            // order 7 gives 880800000007.
            var va = "8808" + order.Id.ToString("D8");
            Assert.True(screen.Shows("Nomor Virtual Account: " + va), screen.Render());
            SignOut(app);
            app.SignIn("081100000002", "222222");
            // Posting to the server's bank endpoint plays the incoming transfer; .Result blocks
            // until the server answers.
            using (var bank = new HttpClient())
            {
                // 15300 = 3 × (4800 + 300), the goods plus the fees of the order.
                var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["account"] = va, ["amount"] = "15300" });
                Assert.True(bank.PostAsync(app.Server.BaseUrl + "/bank/transfer", form).Result.IsSuccessStatusCode);
            }

            // The seller, signed in by now, is moved to the completed page once the hub reports
            // the payment.
            WaitFor(screen, () => screen.CurrentPage is OrderCompletedView);
            Assert.True(screen.Shows("CSR: Rp 600"), screen.Render());
            Assert.Equal("permatava", order.PaymentMethod);
            // The seller's syriria wallet gains 15000 = 3 × (4800 + 200), goods plus CSR, which
            // matches the CSR of Rp 600 shown.
            Assert.Equal(1000000m + 15000m, app.Server.Store.WalletOf(Budi, "syriria").Balance);
        }

        [Fact]
        public void The_waiting_payment_list_stops_refreshing_when_the_network_is_down()
        {
            using var app = new AppSession().SignIn("081100000004", "444444");
            app.Screen.TapText("ic_notifications.png");
            // Cut after the list has loaded, so only the refresh fails.
            app.NetworkDown();
            app.Screen.TapText("Refresh");

            Assert.False(((Module.Ordering.ViewModels.Orders.OrderViewModel)app.Screen.CurrentPage.BindingContext).IsRefreshing);
        }

        [Fact]
        public void Cancelling_the_virtual_account_page_reports_it_and_goes_back_to_the_payment_methods()
        {
            using var app = new AppSession();
            // No payer and status submitted, so whoever signs in can scan and pay it.
            var order = SeedOrder(app, null, Budi, "submitted", 3);
            app.SignIn("081100000005", "555555");
            OpenPaymentMethods(app, order);
            app.Screen.TapText("Bayar dengan Virtual Account");
            app.Screen.TapText("Batalkan pembayaran");

            // The cancellation alert and the return to the payment methods are awaited one after
            // the other, since each may come after the tap.
            WaitFor(app.Screen, () => LastAlert() == "Pembayaran dibatalkan.");
            WaitFor(app.Screen, () => app.Screen.CurrentPage is PaymentMethodView);
            Assert.NotEqual("completed", order.OrderStatus.Name);
        }

        /// <summary>Outside Jakarta the Syriria wallet may pay, but not more than its balance; a virtual account
        /// takes no less than Rp 10.000.</summary>
        [Theory]
        [InlineData("Bayar dengan Syriria Wallet", 11, "Saldo anda tidak cukup")]
        [InlineData("Bayar dengan Virtual Account", 1, "Minimum Pembayaran Rp 10.000")]
        public void A_payment_the_app_refuses_stays_on_the_payment_methods(string method, int kilos, string alert)
        {
            // Places the device outside Jakarta; the finally block clears the variable whatever
            // the outcome, since later tests share it.
            Environment.SetEnvironmentVariable("SYRIRIA_GPS", Depok);
            try
            {
                using var app = new AppSession();
                // 11 kg costs 11 × (4800 + 300) = 56100, more than the 50000 in Eko's wallet; 1 kg
                // by VA is 5100, under the 10000 minimum.
                var order = SeedOrder(app, null, Budi, "submitted", kilos);
                app.SignIn("081100000005", "555555");
                OpenPaymentMethods(app, order);
                app.Screen.TapText(method);

                Assert.Equal(alert, LastAlert());
                Assert.IsType<PaymentMethodView>(app.Screen.CurrentPage);
                // Nothing is taken from the wallet when the app refuses.
                Assert.Equal(50000m, app.Server.Store.WalletOf(Eko, "syriria").Balance);
            }
            finally
            {
                Environment.SetEnvironmentVariable("SYRIRIA_GPS", null);
            }
        }

        [Fact]
        public void A_wrong_PIN_is_refused_by_the_server_and_the_PIN_page_stays()
        {
            Environment.SetEnvironmentVariable("SYRIRIA_GPS", Depok);
            try
            {
                using var app = new AppSession();
                var order = SeedOrder(app, null, Budi, "submitted", 1);
                app.SignIn("081100000005", "555555");
                OpenPaymentMethods(app, order);
                app.Screen.TapText("Bayar dengan Syriria Wallet");
                // 123456 is not Eko's PIN; the server refuses it and leaves the order and wallet
                // untouched.
                app.EnterPin("123456");

                Assert.Equal("PIN yang Anda masukkan salah.", LastAlert());
                Assert.IsType<PinView>(app.Screen.CurrentPage);
                Assert.Equal("submitted", order.OrderStatus.Name);
                Assert.Equal(50000m, app.Server.Store.WalletOf(Eko, "syriria").Balance);

                // Then the right PIN with the network cut: the generic error shows and the PIN
                // page must not be left loading.
                app.NetworkDown();
                app.EnterPin("555555");
                Assert.Equal("Something gone wrong. restart your app and try again. if error persist contact your admin.", LastAlert());
                Assert.IsType<PinView>(app.Screen.CurrentPage);
                Assert.False(app.Screen.Shows("(loading)"), app.Screen.Render());
            }
            finally
            {
                Environment.SetEnvironmentVariable("SYRIRIA_GPS", null);
            }
        }

        /// <summary>The order cannot be read again on the payment methods: the network is down, or another
        /// buyer has paid it meanwhile.</summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void The_payment_methods_are_not_left_loading_when_the_order_cannot_be_read(bool networkDown)
        {
            using var app = new AppSession();
            var order = SeedOrder(app, null, Budi, "submitted", 1);
            app.SignIn("081100000005", "555555");
            app.Screen.TapText("Scan QR");
            app.Screen.Scan(Qr(order.Id));
            // Either the network is cut, or Dewi is made to have paid the order in the store
            // between the scan and Konfirmasi, so the order cannot be read again on the payment
            // methods.
            if (networkDown)
            {
                app.NetworkDown();
            }
            else
            {
                order.PayerId = Dewi;
                order.OrderStatus = OrderingEndpoints.Status("completed");
            }
            app.Screen.TapText("Konfirmasi");

            Assert.IsType<PaymentMethodView>(app.Screen.CurrentPage);
            Assert.False(app.Screen.Shows("(loading)"), app.Screen.Render());
        }

        [Fact]
        public void The_payment_methods_load_the_wallets_on_a_phone_set_to_Indonesian()
        {
            using var app = new AppSession();
            var order = SeedOrder(app, null, Budi, "submitted", 1);
            app.SignIn("081100000004", "444444");
            using (AppSession.Culture("id-ID"))
            {
                OpenPaymentMethods(app, order);
                // Under id-ID the wallets still load, so DorvenorPay is offered enabled.
                Assert.DoesNotContain("<Bayar dengan DorvenorPay> (disabled)", app.Screen.Render());
                Assert.False(app.Screen.Shows("(loading)"), app.Screen.Render());
            }
        }

        /// <summary>A collector takes a scheduled pickup from its QR, then pays for it, while the network is down.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void A_scheduled_pickup_that_cannot_be_taken_or_paid_is_reported(bool taken)
        {
            using var app = new AppSession();
            var order = SeedOrder(app, null, "u-0001", "submitted", 3);
            // Turns the order into a scheduled pickup with u-0001 as the recipient.
            order.Name = "Schedule Pickup";
            order.SchedulePickup = new SchedulePickup { SchedulePickupStatus = OrderingEndpoints.Status("submitted"), Address = "Jl. Kemang Raya", ScheduledDate = DateTime.Today, ScheduledTime = "Noon 11AM-2PM" };
            app.SignIn("081100000004", "444444");
            OpenPaymentMethods(app, order);
            // When taken, the virtual account is chosen and its confirmation page awaited first,
            // so the cut hits the final Bayar; otherwise it hits choosing the virtual account.
            if (taken)
            {
                app.Screen.TapText("Bayar dengan Virtual Account");
                WaitFor(app.Screen, () => app.Screen.CurrentPage is PaymentConfirmationView);
            }
            app.NetworkDown();
            app.Screen.TapText(taken ? "Bayar" : "Bayar dengan Virtual Account");

            Assert.Equal("Something gone wrong. restart your app and try again. if error persist contact your admin.", LastAlert());
            Assert.False(app.Screen.Shows("(loading)"), app.Screen.Render());
        }

        [Fact]
        public void A_buyer_who_scans_their_own_order_cannot_take_it_as_seller()
        {
            using var app = new AppSession();
            // Dewi is payer with no seller, and she is the one who scans it.
            var order = SeedOrder(app, Dewi, null, "submitted", 1);
            app.SignIn("081100000004", "444444");
            app.Screen.TapText("Scan QR");
            app.Screen.Scan(Qr(order.Id));
            app.Screen.TapText("Konfirmasi");

            Assert.Equal("Anda tidak bisa menjual kepada diri sendiri.", LastAlert());
            Assert.IsType<PaymentDetailsView>(app.Screen.CurrentPage);
            // Refused before the server records her as seller.
            Assert.Null(order.RecipientId);
        }

        /// <summary>The network goes down before the scanned order is read, or before the seller takes it.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void The_payment_details_report_a_lost_network_and_are_not_left_loading(bool read)
        {
            using var app = new AppSession();
            var order = SeedOrder(app, Dewi, null, "submitted", 1);
            app.SignIn("081100000002", "222222");
            app.Screen.TapText("Scan QR");
            // When read, the order loads and the cut hits the seller's Konfirmasi; otherwise the
            // cut comes before the scan, so reading the order fails.
            if (read)
            {
                app.Screen.Scan(Qr(order.Id));
                app.NetworkDown();
                app.Screen.TapText("Konfirmasi");
            }
            else
            {
                app.NetworkDown();
                app.Screen.Scan(Qr(order.Id));
            }

            Assert.Equal("Something gone wrong. restart your app and try again. if error persist contact your admin.", LastAlert());
            Assert.IsType<PaymentDetailsView>(app.Screen.CurrentPage);
            Assert.False(app.Screen.Shows("(loading)"), app.Screen.Render());
        }

        /// <summary>A code that is not the app's JSON, and a pickup code scanned by anyone but a verified collector.</summary>
        [Theory]
        [InlineData("hello", "Selain QR Syriria, App ini belum supported.")]
        [InlineData("{\"Name\":\"SubscriptionPickup\",\"Data\":\"501\"}", "Mohon maaf anda tidak dapat memproses QR ini. Role anda tidak valid.")]
        public void The_QR_tab_refuses_codes_it_does_not_handle(string code, string alert)
        {
            using var app = new AppSession().SignIn("081100000001", "111111");
            app.Screen.TapText("Scan QR");
            app.Screen.Scan(code);

            Assert.Equal(alert, LastAlert());
            Assert.IsType<QRScanView>(app.Screen.CurrentPage);
            // The single subscription in the store gets no pickup from a refused scan.
            Assert.Empty(app.Server.Store.Subscriptions.Single().Pickups);
        }

        [Fact]
        public void A_user_subscribes_to_pickup_at_an_address_and_pays_for_it()
        {
            using var app = new AppSession().SignIn("081100000005", "555555");
            var screen = app.Screen;
            // Eko has no subscription yet, so the dashboard shows it inactive.
            screen.TapText("MounTPS");
            Assert.True(screen.Shows("Status Langganan: Tidak Aktif"), screen.Render());
            screen.TapText("Berlangganan");
            Assert.IsType<SelectLocationView>(screen.CurrentPage);
            screen.TapText("Add Location");
            Assert.IsType<SubscriptionPaymentMethodView>(screen.CurrentPage);
            screen.TapText("Bayar Otomatis");
            // Bayar Otomatis turns automatic payment on; the PIN sends the request and the hub's
            // answer is awaited below.
            app.EnterPin("555555");

            WaitFor(screen, () => LastAlert() == "Anda berhasil subscribe pickup sampah.");
            var subscription = app.Server.Store.Subscriptions.Single(s => s.UserId == Eko);
            Assert.Equal("Menteng", subscription.AreaLevel3);
            Assert.True(subscription.IsAutoPayment);
            // The wallet goes from 50000, the balance the refused-payment tests find untouched, to
            // 25000 after paying.
            Assert.Equal(25000m, app.Server.Store.WalletOf(Eko, "syriria").Balance);
            screen.TapText("MounTPS");
            Assert.True(screen.Shows("Status Langganan: Aktif"), screen.Render());
        }

        /// <summary>An address outside the served areas is refused before payment; a payment the wallet
        /// cannot cover comes back over the hub and returns to the payment choice.</summary>
        [Theory]
        [InlineData(Depok, 50000, "Maaf, Area ini tidak dalam cakupan service kami.", typeof(SelectLocationView))]
        [InlineData(null, 10000, "Pembayaran langganan gagal: saldo Syriria Anda tidak cukup.", typeof(SubscriptionPaymentMethodView))]
        public void A_subscription_that_cannot_be_served_or_paid_is_not_made(string gps, int balance, string alert, Type page)
        {
            // A null gps removes the variable, so the second row runs without the location
            // override.
            Environment.SetEnvironmentVariable("SYRIRIA_GPS", gps);
            try
            {
                using var app = new AppSession().SignIn("081100000005", "555555");
                // 10000 is below the 25000 the subscription takes in the paying test, so the hub
                // reports a failure; the Depok row keeps 50000 so only its area can refuse it.
                app.Server.Store.WalletOf(Eko, "syriria").Balance = balance;
                app.Screen.TapText("MounTPS");
                app.Screen.TapText("Berlangganan");
                app.Screen.TapText("Add Location");
                // Only the row whose location is accepted goes on to pay once and enter the PIN.
                if (page == typeof(SubscriptionPaymentMethodView))
                {
                    app.Screen.TapText("Bayar Sekali");
                    app.EnterPin("555555");
                }

                // The alert and the page are awaited together, since the payment failure comes
                // back over the hub.
                WaitFor(app.Screen, () => LastAlert() == alert && page.IsInstanceOfType(app.Screen.CurrentPage));
                Assert.DoesNotContain(app.Server.Store.Subscriptions, s => s.UserId == Eko);
            }
            finally
            {
                Environment.SetEnvironmentVariable("SYRIRIA_GPS", null);
            }
        }

        [Fact]
        public void A_subscription_that_cannot_be_sent_is_reported_and_the_PIN_page_stays()
        {
            using var app = new AppSession().SignIn("081100000005", "555555");
            app.Screen.TapText("MounTPS");
            app.Screen.TapText("Berlangganan");
            app.Screen.TapText("Add Location");
            app.Screen.TapText("Bayar Sekali");
            app.NetworkDown();
            app.EnterPin("555555");

            Assert.Equal("Something gone wrong. restart your app and try again. if error persist contact your admin.", LastAlert());
            Assert.IsType<PinView>(app.Screen.CurrentPage);
            Assert.False(app.Screen.Shows("(loading)"), app.Screen.Render());
        }

        [Fact]
        public void A_subscriber_moves_the_pickup_address_and_stopping_keeps_the_paid_period()
        {
            using var app = new AppSession().SignIn("081100000001", "111111");
            var screen = app.Screen;
            // u-0001 already holds the one subscription in the store.
            var subscription = app.Server.Store.Subscriptions.Single();
            screen.TapText("MounTPS");
            screen.TapText("Ubah Lokasi");
            screen.TapText("Search Location");
            screen.TypeInto("Search Location", "Kemang");
            screen.TapText("Kemang");
            screen.TapText("Add Location");

            Assert.IsType<SubscriptionDashboardView>(screen.CurrentPage);
            // The area of the picked place, Kemang, is stored on the subscription.
            Assert.Equal("Mampang Prapatan", subscription.AreaLevel3);
            screen.TapText("Berhenti Berlangganan");
            // Stopping keeps the status active for the paid period but turns automatic payment off
            // and hides the stop button.
            Assert.True(screen.Shows("Status Langganan: Aktif"), screen.Render());
            Assert.True(screen.Shows("Pembayaran otomatis: False"), screen.Render());
            Assert.False(screen.Shows("Berhenti Berlangganan"), screen.Render());
        }

        /// <summary>The network goes down before the dashboard loads, or before stopping the subscription.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void The_subscription_dashboard_is_not_left_loading_when_the_network_is_down(bool opened)
        {
            using var app = new AppSession().SignIn("081100000001", "111111");
            // When opened, the dashboard loads first and the cut hits stopping; otherwise the cut
            // hits loading the dashboard, which shows no alert.
            if (opened)
            {
                app.Screen.TapText("MounTPS");
            }
            app.NetworkDown();
            app.Screen.TapText(opened ? "Berhenti Berlangganan" : "MounTPS");

            Assert.IsType<SubscriptionDashboardView>(app.Screen.CurrentPage);
            Assert.False(app.Screen.Shows("(loading)"), app.Screen.Render());
            if (opened)
            {
                Assert.Equal("Something gone wrong. restart your app and try again. if error persist contact your admin.", LastAlert());
            }
        }

        [Fact]
        public void A_subscription_paid_meanwhile_no_longer_offers_subscribing_when_the_dashboard_shows_again()
        {
            using var app = new AppSession().SignIn("081100000001", "111111");
            var subscription = app.Server.Store.Subscriptions.Single();
            // Made inactive so the dashboard offers Berlangganan, then active again while the
            // location page is open; going back must read it afresh.
            subscription.IsActive = false;
            app.Screen.TapText("MounTPS");
            app.Screen.TapText("Berlangganan");
            subscription.IsActive = true;
            app.Screen.Back();

            Assert.True(app.Screen.Shows("Status Langganan: Aktif"), app.Screen.Render());
            Assert.False(app.Screen.Shows("<Berlangganan>"), app.Screen.Render());
        }

        /// <summary>The map is moved, then a searched place is taken; an earlier date may still be chosen
        /// after a later one; no time slot, no next step.</summary>
        [Fact]
        public void A_user_schedules_a_pickup_at_a_searched_place_on_a_chosen_date_and_time_slot()
        {
            using var app = new AppSession().SignIn("081100000001", "111111");
            var screen = app.Screen;
            // Types into the first element of the given kind, addressed by its number, for inputs
            // that have no label to tap.
            void TypeIn(string kind, string text) => screen.Type(screen.Elements.First(e => e.Kind == kind).Number, text);
            screen.TapText("Schedule Pickup");
            Assert.True(screen.Shows("Jl. M.H. Thamrin"), screen.Render());
            // Moving the map to these coordinates changes the address shown.
            TypeIn("map", "-6.2443,106.8006");
            Assert.True(screen.Shows("Jl. Melawai Raya"), screen.Render());
            screen.TapText("Search Location");
            screen.TypeInto("Search Location", "Kemang");
            screen.TapText("Kemang");
            Assert.True(screen.Shows("Jl. Kemang Raya"), screen.Render());
            screen.TapText("Schedule");

            // A later date, then an earlier one, to show the earlier one is still taken; without a
            // time slot Schedule stays disabled.
            TypeIn("date", DateTime.Today.AddDays(3).ToString("yyyy-MM-dd"));
            TypeIn("date", DateTime.Today.AddDays(2).ToString("yyyy-MM-dd"));
            Assert.Contains("<Schedule> (disabled)", screen.Render());
            screen.TypeInto("Select a pickup time", "Noon 11AM-2PM");
            screen.TypeInto("Notes", "Dua karung PET");
            // The first Schedule opens the confirmation and the second sends the order.
            screen.TapText("Schedule");
            Assert.True(screen.Shows("Confirm pickup schedule"), screen.Render());
            screen.TapText("Schedule");

            Assert.Equal("Thanks, Your order has been scheduled.", LastAlert());
            Assert.IsType<Syriria.Views.HomeView>(screen.CurrentPage);
            var order = app.Server.Store.Orders.Single();
            // The recipient is the signed-in user, and the area is Kemang's.
            Assert.Equal(("u-0001", "Mampang Prapatan"), (order.RecipientId, order.AreaLevel3));
            Assert.StartsWith("Jl. Kemang Raya", order.SchedulePickup.Address);
            Assert.Equal((DateTime.Today.AddDays(2), "Noon 11AM-2PM", "Dua karung PET"),
                (order.SchedulePickup.ScheduledDate, order.SchedulePickup.ScheduledTime, order.SchedulePickup.Notes));
        }

        [Fact]
        public void A_phone_in_Indonesian_number_formats_finds_the_pickup_address_on_the_map()
        {
            // The culture is set before the session is made, so the whole app runs in id-ID.
            using (AppSession.Culture("id-ID"))
            {
                using var app = new AppSession().SignIn("081100000001", "111111");
                app.Screen.TapText("Schedule Pickup");
                Assert.True(app.Screen.Shows("Jl. M.H. Thamrin"), app.Screen.Render());
            }
        }

        [Fact]
        public void A_collector_finds_a_subscriber_nearby_and_records_the_pickup_by_scanning_their_QR_once_a_day()
        {
            using var app = new AppSession().SignIn("081100000003", "333333");
            var screen = app.Screen;
            var subscription = app.Server.Store.Subscriptions.Single();
            screen.TapText("Pickup");
            Assert.IsType<MCPickupView>(screen.CurrentPage);
            screen.TapText("Refresh");
            Assert.True(screen.Shows("Ada pelanggan di sekitar: True"), screen.Render());
            Assert.True(screen.Shows(subscription.Address), screen.Render());

            screen.TapText("Scan QR");
            // Each scan passes the camera-access prompt first.
            screen.TapText("Allow camera access");
            screen.Scan("{\"Name\":\"SubscriptionPickup\",\"Data\":\"" + subscription.Id + "\"}");
            Assert.Equal("Pickup berhasil", LastAlert());
            Assert.IsType<MCPickupView>(screen.CurrentPage);
            // The pickup is recorded against the collector's own id.
            Assert.Equal("u-0003", subscription.Pickups.Single().MCUserId);

            screen.TapText("Scan QR");
            screen.TapText("Allow camera access");
            // A second scan the same day is refused and adds no pickup.
            screen.Scan("{\"Name\":\"SubscriptionPickup\",\"Data\":\"" + subscription.Id + "\"}");
            Assert.Equal("Sampah pelanggan ini sudah dijemput hari ini.", LastAlert());
            Assert.Single(subscription.Pickups);

            // With the network cut a third scan shows the generic error.
            app.NetworkDown();
            screen.TapText("Scan QR");
            screen.TapText("Allow camera access");
            screen.Scan("{\"Name\":\"SubscriptionPickup\",\"Data\":\"" + subscription.Id + "\"}");
            Assert.Equal("Something gone wrong. restart your app and try again. if error persist contact your admin.", LastAlert());
        }

        [Fact]
        public void A_collector_whose_phone_uses_Indonesian_number_formats_finds_a_subscriber_nearby()
        {
            using (AppSession.Culture("id-ID"))
            {
                // The session is made inside the id-ID culture, so finding nearby subscribers runs
                // with Indonesian number formats.
                using var app = new AppSession().SignIn("081100000003", "333333");
                app.Screen.TapText("Pickup");
                app.Screen.TapText("Refresh");
                Assert.True(app.Screen.Shows("Ada pelanggan di sekitar: True"), app.Screen.Render());
            }
        }
    }
}
