// Stands in for the app's ordering and catalog services: direct orders (QR), schedule pickups,
// pickup subscriptions, mobile collectors, and material prices by area and role.
using System.Globalization;

namespace Syriria.Server;

public static class OrderingEndpoints
{
    private const string Base = "/ordering/api/v1";
    private const string DirectOrdering = "direct ordering";
    private static readonly string[] Open = { "submitted", "inprogress", "waitingpayment" };

    public static NameId Status(string name) => new(name, name switch
    {
        "submitted" => 1, "inprogress" => 2, "waitingpayment" => 3, "completed" => 4, "cancelled" => 5, _ => 0,
    });

    /// <summary>Null when the account may pay the order now, else why not.</summary>
    public static string CanPay(Order order, Account payer)
    {
        if (!Open.Contains(order.OrderStatus.Name)) return "Pesanan sudah selesai atau dibatalkan.";
        if (order.PayerId != null && order.PayerId != payer.Id) return "Pesanan ini milik pembeli lain.";
        if (order.RecipientId == null) return "Pesanan belum memiliki penjual.";
        if (order.RecipientId == payer.Id) return "Anda tidak bisa membayar pesanan Anda sendiri.";
        if (order.OrderItems.Count == 0) return "Pesanan belum memiliki barang.";
        return null;
    }

    public static void SetPayer(Order order, Account payer, string payerName, Dictionary<string, string> area)
    {
        order.PayerId = payer.Id;
        order.PayerUsername = string.IsNullOrWhiteSpace(payerName) ? payer.FullName : payerName;
        if (area.TryGetValue("AreaLevel1", out var l1) && !string.IsNullOrEmpty(l1))
        {
            order.AreaLevel1 = l1; order.AreaLevel2 = area.GetValueOrDefault("AreaLevel2"); order.AreaLevel3 = area.GetValueOrDefault("AreaLevel3"); order.AreaLevel4 = area.GetValueOrDefault("AreaLevel4");
            order.Latitude = ParseDouble(area.GetValueOrDefault("Latitude"));
            order.Longitude = ParseDouble(area.GetValueOrDefault("Longitude"));
        }
    }

    private static double ParseDouble(string s) =>
        double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;

    /// <summary>Pays the seller (amount plus CSR), closes the order and tells both sides.</summary>
    public static void CompleteDirectOrder(Store store, Notifier notifier, Order order, Account payer, string method, Transaction payerTrx)
    {
        if (payerTrx == null)
        {
            store.Record(store.WalletOf(payer.Id, "syriria"), "transaction", $"OrderId={order.Id}|PaymentMethod={method}|{order.Description}", order.TotalAmount, true, "success", method, Store.SyririaVendor);
        }
        string provider = method == "bankdkiwallet" && store.WalletOf(order.RecipientId, "bankdki").IsLinked ? "bankdki" : "syriria";
        var sellerWallet = store.WalletOf(order.RecipientId, provider);
        sellerWallet.Balance += order.Amount + order.Csr;
        store.Record(sellerWallet, "transaction", $"OrderId={order.Id}|PaymentMethod={method}", order.Amount + order.Csr, false, "success", method, Store.SyririaVendor);
        order.PaymentMethod = method;
        order.OrderStatus = Status("completed");
        if (order.SchedulePickup != null) order.SchedulePickup.SchedulePickupStatus = Status("completed");
        var evt = new { OrderId = order.Id, order.Amount, order.Fee, order.Csr, PaymentMethod = method, order.PayerId, order.RecipientId };
        notifier.Send(order.PayerId, "PaymentSucceeded", evt);
        notifier.Send(order.RecipientId, "OrderCompleted", evt);
    }

    private static List<OrderItem> ReadItems(Body b, int orderId) => b.List("Items").Select(i => new OrderItem
    {
        OrderId = orderId, Type = i.S("Type"), SubType = i.S("SubType"), Name = i.S("Name"), OptionName = i.S("OptionName"),
        Description = i.S("Description"), Quantity = i.I("Quantity"), Identifier = i.S("Identifier"), PricePerQuantity = i.D("PricePerQuantity"),
        ImageUri = i.S("ImageUri"), LabelName = i.S("LabelName"), PriceType = i.S("PriceType"), Csr = i.D("Csr"),
        TippingFeeAmount = i.D("AmountFee"), TippingFeePercentage = i.D("PercentageFee"), WeightInGram = i.I("WeightInGram"),
    }).ToList();

    private static string CheckItems(Store store, List<OrderItem> items)
    {
        if (items.Count == 0) return "Pesanan belum memiliki barang.";
        foreach (var i in items)
        {
            if (i.Quantity < 1) return $"Jumlah {i.Name} tidak valid.";
            if (i.PricePerQuantity <= 0) return $"Harga {i.Name} tidak valid.";
            if (!store.CatalogItems.Any(c => c.Name == i.Name) && !store.CatalogLabels.Any(l => l.Name == i.Name))
                return $"Material {i.Name} tidak ada di katalog.";
        }
        return null;
    }

    private static (double Lat, double Lng)? ParseGeocoding(string geocoding)
    {
        var parts = (geocoding ?? "").Split(',');
        if (parts.Length != 2) return null;
        return (ParseDouble(parts[0]), ParseDouble(parts[1]));
    }

    public static void Map(WebApplication app)
    {
        var store = app.Services.GetRequiredService<Store>();
        var notifier = app.Services.GetRequiredService<Notifier>();

        // Orders
        app.MapGet(Base + "/orders/{id:int}", (HttpContext ctx, int id) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            lock (store.Gate)
            {
                var o = store.Orders.FirstOrDefault(x => x.Id == id);
                bool visible = o != null && (o.PayerId == a.Id || o.RecipientId == a.Id || (Open.Contains(o.OrderStatus.Name) && (o.PayerId == null || o.RecipientId == null)));
                return visible ? Results.Json(o) : Api.Bad("Pesanan tidak ditemukan.", "orderid");
            }
        });

        app.MapPost(Base + "/orders/direct/issue", async (HttpContext ctx) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            var b = await Body.ReadAsync(ctx.Request);
            lock (store.Gate)
            {
                bool buying = !string.IsNullOrEmpty(b.S("PayerId"));
                if ((buying ? b.S("PayerId") : b.S("RecipientId")) != a.Id) return Api.Bad("Data pengguna tidak sesuai.", "userid");
                Order order;
                if (b.I("OrderId") > 0)
                {
                    order = store.Orders.FirstOrDefault(x => x.Id == b.I("OrderId") && x.Name == DirectOrdering);
                    if (order == null || (order.PayerId != a.Id && order.RecipientId != a.Id)) return Api.Bad("Pesanan tidak ditemukan.", "orderid");
                    if (!Open.Contains(order.OrderStatus.Name)) return Api.Bad("Pesanan sudah selesai.", "orderid");
                }
                else
                {
                    order = new Order { Id = store.NextOrderId(), Name = DirectOrdering, OrderStatus = Status("submitted") };
                    if (buying) { order.PayerId = a.Id; order.PayerUsername = b.S("PayerUsername") ?? a.FullName; }
                    else { order.RecipientId = a.Id; order.Username = b.S("RecipientUsername") ?? a.FullName; }
                }
                var items = ReadItems(b, order.Id);
                string error = CheckItems(store, items);
                if (error != null) return Api.Bad(error, "items");
                order.OrderItems = items;
                if (!store.Orders.Contains(order)) store.Orders.Add(order);
                return Results.Json(order.Id.ToString());
            }
        });

        app.MapPost(Base + "/orders/direct/seller", async (HttpContext ctx) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            var b = await Body.ReadAsync(ctx.Request);
            if (b.S("SellerId") != a.Id) return Api.Bad("Data pengguna tidak sesuai.", "sellerid");
            lock (store.Gate)
            {
                var order = store.Orders.FirstOrDefault(x => x.Id == b.I("OrderId") && x.Name == DirectOrdering);
                if (order == null) return Api.Bad("Pesanan tidak ditemukan.", "orderid");
                if (!Open.Contains(order.OrderStatus.Name)) return Api.Bad("Pesanan sudah selesai.", "orderid");
                if (order.PayerId == a.Id) return Api.Bad("Anda tidak bisa menjual kepada diri sendiri.", "sellerid");
                if (order.RecipientId != null && order.RecipientId != a.Id) return Api.Bad("Pesanan ini sudah memiliki penjual.", "sellerid");
                order.RecipientId = a.Id;
                order.Username = b.S("SellerUsername") ?? a.FullName;
                order.OrderStatus = Status("waitingpayment");
            }
            return Api.Done();
        });

        app.MapPost(Base + "/orders/direct/confirm", async (HttpContext ctx) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            var b = await Body.ReadAsync(ctx.Request);
            lock (store.Gate)
            {
                var order = store.Orders.FirstOrDefault(x => x.Id == b.I("OrderId") && x.Name == DirectOrdering);
                if (order == null) return Api.Bad("Pesanan tidak ditemukan.", "orderid");
                string error = CanPay(order, a);
                if (error != null) return Api.Bad(error, "orderid");
                string method = b.S("PaymentMethod");
                string provider = method switch { "wallet" => "syriria", "bankdkiwallet" => "bankdki", _ => null };
                if (provider == null) return Api.Bad("Metode pembayaran tidak dikenal.", "paymentmethod");
                var rejected = WalletEndpoints.Debit(store, a, provider, b.S("Pin"), order.TotalAmount, $"OrderId={order.Id}|PaymentMethod={method}", method, Store.SyririaVendor, out var trx);
                if (rejected != null) return rejected;
                SetPayer(order, a, b.S("PayerUsername"), new()
                {
                    ["AreaLevel1"] = b.S("AreaLevel1"), ["AreaLevel2"] = b.S("AreaLevel2"), ["AreaLevel3"] = b.S("AreaLevel3"), ["AreaLevel4"] = b.S("AreaLevel4"),
                    ["Latitude"] = b.F("Latitude").ToString(CultureInfo.InvariantCulture), ["Longitude"] = b.F("Longitude").ToString(CultureInfo.InvariantCulture),
                });
                CompleteDirectOrder(store, notifier, order, a, method, trx);
            }
            return Api.Done();
        });

        IResult OrdersOf(HttpContext ctx, string id, Func<Order, Account, bool> which)
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            if (a.Id != id) return Results.StatusCode(403);
            lock (store.Gate) return Results.Json(store.Orders.Where(o => which(o, a)).OrderByDescending(o => o.IssuedTime).ToList());
        }

        app.MapGet(Base + "/orders/user/{id}/waiting-payment", (HttpContext ctx, string id) => OrdersOf(ctx, id, (o, a) =>
            o.PayerId == a.Id && o.RecipientId != null && o.OrderItems.Count > 0 && (o.OrderStatus.Name == "waitingpayment" || (o.Name == DirectOrdering && o.OrderStatus.Name == "submitted"))));
        app.MapGet(Base + "/orders/user/{id}/ongoing", (HttpContext ctx, string id) => OrdersOf(ctx, id, (o, a) =>
            (o.PayerId == a.Id || o.RecipientId == a.Id) && Open.Contains(o.OrderStatus.Name)));
        app.MapGet(Base + "/orders/user/{id}/history", (HttpContext ctx, string id) => OrdersOf(ctx, id, (o, a) =>
            (o.PayerId == a.Id || o.RecipientId == a.Id) && !Open.Contains(o.OrderStatus.Name)));

        // Schedule pickups
        app.MapPost(Base + "/schedule-pickups/create", async (HttpContext ctx) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            var b = await Body.ReadAsync(ctx.Request);
            if (b.S("RecipientId") != a.Id) return Api.Bad("Data pengguna tidak sesuai.", "recipientid");
            if (string.IsNullOrWhiteSpace(b.S("Address"))) return Api.Bad("Alamat penjemputan harus diisi.", "address");
            if (string.IsNullOrWhiteSpace(b.S("ScheduledTime"))) return Api.Bad("Waktu penjemputan harus dipilih.", "scheduledtime");
            if (!DateTime.TryParse(b.S("ScheduledDate"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var date) || date.Date < DateTime.UtcNow.Date.AddDays(-1))
                return Api.Bad("Tanggal penjemputan tidak valid.", "scheduleddate");
            var area = (b.S("Area") ?? "").Split(", ");
            var alias = (b.S("PickupAlias") ?? "").Split(", ");
            lock (store.Gate)
            {
                var order = new Order
                {
                    Id = store.NextOrderId(), Name = string.IsNullOrWhiteSpace(b.S("Name")) ? "Schedule Pickup" : b.S("Name"), Description = b.S("Description") ?? "",
                    RecipientId = a.Id, Username = b.S("Username") ?? a.FullName, OrderStatus = Status("submitted"),
                    AreaLevel1 = area.ElementAtOrDefault(0), AreaLevel2 = area.ElementAtOrDefault(1), AreaLevel4 = alias.ElementAtOrDefault(0), AreaLevel3 = alias.ElementAtOrDefault(1),
                    Latitude = b.F("Latitude"), Longitude = b.F("Longitude"),
                    SchedulePickup = new SchedulePickup
                    {
                        SchedulePickupStatus = Status("submitted"), Address = b.S("Address"), Area = b.S("Area"), PickupAlias = b.S("PickupAlias"),
                        ScheduledDate = date.Date, ScheduledTime = b.S("ScheduledTime"), Notes = b.S("Description"),
                    },
                };
                store.Orders.Add(order);
            }
            return Api.Done();
        });

        app.MapPut(Base + "/schedule-pickups/process", async (HttpContext ctx) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            var b = await Body.ReadAsync(ctx.Request);
            if (b.S("PayerId") != a.Id) return Api.Bad("Data pengguna tidak sesuai.", "payerid");
            lock (store.Gate)
            {
                var order = store.Orders.FirstOrDefault(x => x.Id == b.I("OrderId") && x.SchedulePickup != null);
                if (order == null) return Api.Bad("Jadwal penjemputan tidak ditemukan.", "orderid");
                if (!Open.Contains(order.OrderStatus.Name) || (order.PayerId != null && order.PayerId != a.Id)) return Api.Bad("Jadwal ini sudah diproses pengepul lain.", "orderid");
                if (order.RecipientId == a.Id) return Api.Bad("Anda tidak bisa memproses jadwal Anda sendiri.", "payerid");
                var items = ReadItems(b, order.Id);
                string error = CheckItems(store, items);
                if (error != null) return Api.Bad(error, "items");
                order.OrderItems = items;
                order.PayerId = a.Id;
                order.PayerUsername = b.S("PayerUsername") ?? a.FullName;
                order.PaymentMethod = string.IsNullOrEmpty(b.S("PaymentMethod")) ? "wallet" : b.S("PaymentMethod");
                order.OrderStatus = Status("waitingpayment");
                order.SchedulePickup.SchedulePickupStatus = Status("waitingpayment");
                notifier.Send(a.Id, "SchedulePickupValidateSuccess", new { OrderId = order.Id, Amount = order.TotalAmount, order.PaymentMethod });
            }
            return Api.Done();
        });

        app.MapPut(Base + "/schedule-pickups/process-payment", async (HttpContext ctx) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            var b = await Body.ReadAsync(ctx.Request);
            lock (store.Gate)
            {
                var order = store.Orders.FirstOrDefault(x => x.Id == b.I("OrderId") && x.SchedulePickup != null);
                if (order == null) return Api.Bad("Jadwal penjemputan tidak ditemukan.", "orderid");
                if (order.PayerId != a.Id || order.OrderStatus.Name != "waitingpayment") return Api.Bad("Jadwal ini tidak menunggu pembayaran Anda.", "orderid");
                string method = string.IsNullOrEmpty(b.S("PaymentMethod")) ? order.PaymentMethod : b.S("PaymentMethod");
                var w = store.WalletOf(a.Id, method == "bankdkiwallet" ? "bankdki" : "syriria");
                if (!w.IsLinked) return Api.Bad("Dompet belum diaktifkan.", "wallet");
                if (w.Balance < order.TotalAmount) return Api.Bad("Saldo anda tidak cukup.", "balance");
                w.Balance -= order.TotalAmount;
                var trx = store.Record(w, "transaction", $"OrderId={order.Id}|PaymentMethod={method}", order.TotalAmount, true, "success", method, Store.SyririaVendor);
                CompleteDirectOrder(store, notifier, order, a, method, trx);
            }
            return Api.Done();
        });

        app.MapGet(Base + "/schedule-pickups/{orderId:int}", (HttpContext ctx, int orderId) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            lock (store.Gate)
            {
                var o = store.Orders.FirstOrDefault(x => x.Id == orderId && x.SchedulePickup != null);
                return o == null ? Api.Bad("Jadwal penjemputan tidak ditemukan.", "orderid") : Results.Json(o);
            }
        });

        app.MapGet(Base + "/schedule-pickups/ongoing", (HttpContext ctx, string geocoding, DateTime startDate, DateTime endDate) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            var at = ParseGeocoding(geocoding);
            if (at == null) return Api.Bad("Lokasi tidak valid.", "geocoding");
            lock (store.Gate)
                return Results.Json(store.Orders
                    .Where(o => o.SchedulePickup != null && o.OrderStatus.Name == "submitted" && o.RecipientId != a.Id
                                && o.SchedulePickup.ScheduledDate >= startDate.Date && o.SchedulePickup.ScheduledDate <= endDate.Date)
                    .OrderBy(o => MiscEndpoints.DistanceKm(at.Value.Lat, at.Value.Lng, o.Latitude, o.Longitude)).ToList());
        });

        // Pickup subscriptions
        Subscription ActiveSubscription(string userId) =>
            store.Subscriptions.FirstOrDefault(s => s.UserId == userId && s.IsActive && s.ValidTillDate > DateTime.UtcNow);

        app.MapGet(Base + "/subscriptions/coverage", (HttpContext ctx) =>
            ctx.Caller() == null ? Results.Unauthorized() : Results.Json(store.Coverage.Select(c => new { c.AreaLevel1, c.AreaLevel2, c.AreaLevel3 }).ToList()));

        app.MapGet(Base + "/subscriptions/price", (HttpContext ctx) => ctx.Caller() == null ? Results.Unauthorized() : Results.Json(store.SubscriptionPrice));

        app.MapPost(Base + "/subscriptions/create", async (HttpContext ctx) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            var b = await Body.ReadAsync(ctx.Request);
            if (b.S("PayerId") != a.Id) return Api.Bad("Data pengguna tidak sesuai.", "payerid");
            if (!store.Coverage.Any(c => c.AreaLevel3 == b.S("AreaLevel3"))) return Api.Bad("Maaf, Area ini tidak dalam cakupan service kami.", "area");
            if (string.IsNullOrWhiteSpace(b.S("Address"))) return Api.Bad("Alamat harus diisi.", "address");
            lock (store.Gate)
            {
                if (ActiveSubscription(a.Id) != null) return Api.Bad("Anda sudah berlangganan pickup.", "subscription");
                if (!a.CheckPin(b.S("Pin"))) return Api.Bad("PIN yang Anda masukkan salah.", "pin");
                var w = store.WalletOf(a.Id, "syriria");
                if (w.Balance < store.SubscriptionPrice)
                {
                    notifier.Send(a.Id, "Error", new { UserId = a.Id, Message = "Pembayaran langganan gagal: saldo Syriria Anda tidak cukup." });
                    return Api.Done();
                }
                var s = store.Subscriptions.FirstOrDefault(x => x.UserId == a.Id) ?? new Subscription { Id = store.NextSubscriptionId(), UserId = a.Id };
                if (!store.Subscriptions.Contains(s)) store.Subscriptions.Add(s);
                s.Username = b.S("Username") ?? a.FullName; s.Phone = Store.NormalizePhone(b.S("Phone")) ?? a.Phone; s.Address = b.S("Address");
                s.AreaLevel1 = b.S("AreaLevel1"); s.AreaLevel2 = b.S("AreaLevel2"); s.AreaLevel3 = b.S("AreaLevel3"); s.AreaLevel4 = b.S("AreaLevel4");
                s.Latitude = b.F("Latitude"); s.Longitude = b.F("Longitude"); s.IsAutoPayment = b.B("IsRecurringPayment");
                s.IsActive = true; s.ValidTillDate = DateTime.UtcNow.AddDays(30);
                w.Balance -= store.SubscriptionPrice;
                store.Record(w, "transaction", $"SubscriptionId={s.Id}|PaymentMethod=wallet", store.SubscriptionPrice, true, "success", "wallet", Store.SyririaVendor);
                notifier.Send(a.Id, "Success", new { SubscriptionId = s.Id, UserId = a.Id, Amount = store.SubscriptionPrice, s.ValidTillDate });
            }
            return Api.Done();
        });

        app.MapPut(Base + "/subscriptions/location", async (HttpContext ctx) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            var b = await Body.ReadAsync(ctx.Request);
            if (b.S("UserId") != a.Id) return Api.Bad("Data pengguna tidak sesuai.", "userid");
            if (!store.Coverage.Any(c => c.AreaLevel3 == b.S("AreaLevel3"))) return Api.Bad("Maaf, Area ini tidak dalam cakupan service kami.", "area");
            lock (store.Gate)
            {
                var s = ActiveSubscription(a.Id);
                if (s == null) return Api.Bad("Anda belum berlangganan pickup.", "subscription");
                s.Address = b.S("Address"); s.AreaLevel1 = b.S("AreaLevel1"); s.AreaLevel2 = b.S("AreaLevel2"); s.AreaLevel3 = b.S("AreaLevel3"); s.AreaLevel4 = b.S("AreaLevel4");
                s.Latitude = b.F("Latitude"); s.Longitude = b.F("Longitude");
            }
            return Api.Done();
        });

        app.MapPut(Base + "/subscriptions/unsubscribe", async (HttpContext ctx) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            var b = await Body.ReadAsync(ctx.Request);
            if (b.S("PayerId") != a.Id) return Api.Bad("Data pengguna tidak sesuai.", "payerid");
            lock (store.Gate)
            {
                var s = ActiveSubscription(a.Id);
                if (s == null) return Api.Bad("Anda belum berlangganan pickup.", "subscription");
                // Stops the automatic renewal; the period already paid stays active until ValidTillDate.
                s.IsAutoPayment = false;
            }
            return Api.Done();
        });

        app.MapGet(Base + "/subscriptions/user/{id}/info", (HttpContext ctx, string id) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            if (a.Id != id) return Results.StatusCode(403);
            lock (store.Gate)
            {
                var s = ActiveSubscription(a.Id);
                return s == null ? Api.Bad("Tidak ada langganan aktif.", "subscription")
                    : Results.Json(new { s.Id, s.UserId, s.IsAutoPayment, s.ValidTillDate, s.Address, s.AreaLevel3, s.Latitude, s.Longitude });
            }
        });

        app.MapGet(Base + "/subscriptions/user/{id}/id", (HttpContext ctx, string id) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            if (a.Id != id) return Results.StatusCode(403);
            lock (store.Gate)
            {
                var s = ActiveSubscription(a.Id);
                return s == null ? Api.Bad("Tidak ada langganan aktif.", "subscription") : Results.Json(s.Id);
            }
        });

        app.MapGet(Base + "/subscriptions/nearby", (HttpContext ctx, string geocoding, string area) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            if (a.Role != "mcverified") return Api.Bad("Hanya pengepul terverifikasi.", "role");
            var at = ParseGeocoding(geocoding);
            if (at == null) return Api.Bad("Lokasi tidak valid.", "geocoding");
            lock (store.Gate)
                return Results.Json(store.Subscriptions
                    .Where(s => s.IsActive && s.ValidTillDate > DateTime.UtcNow && s.AreaLevel3 == area
                                && !s.Pickups.Any(p => p.Time.Date == DateTime.UtcNow.Date)
                                && MiscEndpoints.DistanceKm(at.Value.Lat, at.Value.Lng, s.Latitude, s.Longitude) <= 5)
                    .OrderBy(s => MiscEndpoints.DistanceKm(at.Value.Lat, at.Value.Lng, s.Latitude, s.Longitude))
                    .Select(s => new { s.Id, s.UserId, s.Username, s.Phone, s.Address, s.Latitude, s.Longitude }).ToList());
        });

        app.MapPost(Base + "/subscriptions/pickup", async (HttpContext ctx) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            var b = await Body.ReadAsync(ctx.Request);
            if (b.S("MCUserId") != a.Id) return Api.Bad("Data pengguna tidak sesuai.", "mcuserid");
            if (a.Role != "mcverified") return Api.Bad("Mohon maaf anda tidak dapat memproses QR ini. Role anda tidak valid.", "role");
            lock (store.Gate)
            {
                var s = store.Subscriptions.FirstOrDefault(x => x.Id == b.I("SubscriptionSettingId"));
                if (s == null || !s.IsActive || s.ValidTillDate <= DateTime.UtcNow) return Api.Bad("Langganan tidak aktif.", "subscriptionsettingid");
                if (s.Pickups.Any(p => p.Time.Date == DateTime.UtcNow.Date)) return Api.Bad("Sampah pelanggan ini sudah dijemput hari ini.", "subscriptionsettingid");
                s.Pickups.Add((DateTime.UtcNow, a.Id));
            }
            return Api.Done();
        });

        app.MapGet(Base + "/mc/user/{id}", (HttpContext ctx, string id) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            lock (store.Gate)
            {
                var mc = store.AccountById(id);
                if (mc == null || !mc.Role.StartsWith("mc") || mc.Role.StartsWith("mcp")) return Api.Bad("Pengepul tidak ditemukan.", "userid");
                var cov = store.Coverage.FirstOrDefault(c => c.AreaLevel3 == mc.AreaLevel3);
                return Results.Json(new
                {
                    UserId = mc.Id, Name = mc.FullName, Phone = mc.Phone, cov.AreaLevel1, cov.AreaLevel2, mc.AreaLevel3, mc.VehicleNo,
                    IsVerified = mc.Role == "mcverified",
                });
            }
        });

        // Catalog
        const string Cat = "/catalog/api/v1/catalog";
        decimal Price(string priceType, decimal tp, decimal mp, decimal mcp) => priceType switch { "tpprice" => tp, "mpprice" => mp, "mcpprice" => mcp, _ => -1 };
        decimal AreaFactor(string area) => area == Store.Jakarta ? 1m : area is "Jawa Barat" or "Banten" ? 0.95m : 0.9m;
        // The catalog templates load images from absolute addresses (new Uri(ImageUri)).
        string Img(HttpContext ctx, string name) => $"{ctx.Request.Scheme}://{ctx.Request.Host}/catalog/images/{Uri.EscapeDataString(name)}.png";
        app.MapGet("/catalog/images/{name}", (string name) => Results.Bytes(Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="), "image/png"));

        app.MapGet(Cat + "/groups", (HttpContext ctx) =>
        {
            if (ctx.Caller() == null) return Results.Unauthorized();
            return Results.Json(store.CatalogGroups.GroupBy(g => g.Group).Select(g => new
            {
                GroupName = g.Key, ImageUri = Img(ctx, $"cat_{g.Key.ToLowerInvariant()}"),
                CatalogSubTypes = g.Select(s => new { SubTypeGroup = s.SubType, ImageUri = Img(ctx, $"sub_{s.SubType.ToLowerInvariant().Replace(' ', '_')}"), CatalogItems = new List<object>() }).ToList(),
            }).ToList());
        });

        app.MapGet(Cat + "/items", (HttpContext ctx, string subType, string areaName, string priceType) =>
        {
            if (ctx.Caller() == null) return Results.Unauthorized();
            if (Price(priceType, 0, 0, 0) < 0) return Api.Bad("Jenis harga tidak dikenal.", "pricetype");
            decimal f = AreaFactor(areaName);
            return Results.Json(store.CatalogItems.Where(i => i.SubType == subType).Select(i => new
            {
                CatalogItemId = i.Id, i.Description, Editor = "system", LastUpdated = "2024-05-01", CatalogName = i.Name, ImageUri = Img(ctx, i.Id),
                CatalogOptions = i.Options.Select(o => new
                {
                    CatalogOptionId = o.Id, CatalogOptionName = o.Name, Description = $"{i.Name} {o.Name}", AreaName = areaName, PriceType = priceType,
                    Editor = "system", LastUpdated = "2024-05-01", PricePerUnit = Math.Round(Price(priceType, o.TpPrice, o.MpPrice, o.McpPrice) * f),
                    PercentTippingFee = 0m, AmountTippingFee = o.TippingFee, o.Quantifier, ImageUri = Img(ctx, i.Id), o.WeightInGram, i.Type, i.SubType,
                    TotalAmount = Math.Round(Price(priceType, o.TpPrice, o.MpPrice, o.McpPrice) * f) + o.TippingFee, o.Csr, LabelName = "",
                }).ToList(),
            }).ToList());
        });

        app.MapGet(Cat + "/labels", (HttpContext ctx, string subType, string areaName, string priceType) =>
        {
            if (ctx.Caller() == null) return Results.Unauthorized();
            if (Price(priceType, 0, 0, 0) < 0) return Api.Bad("Jenis harga tidak dikenal.", "pricetype");
            decimal f = AreaFactor(areaName);
            return Results.Json(new
            {
                SubType = subType,
                Labels = store.CatalogLabels.Where(l => l.SubType == subType).Select(l => new
                {
                    l.Type, l.SubType, CatalogLabelId = l.Id, l.Description, Editor = "system", LastUpdated = "2024-05-01", l.Name, AreaName = areaName, PriceType = priceType,
                    PricePerUnit = Math.Round(Price(priceType, l.TpPrice, l.MpPrice, l.McpPrice) * f), PercentTippingFee = 0m, AmountTippingFee = l.TippingFee,
                    TotalPrice = Math.Round(Price(priceType, l.TpPrice, l.MpPrice, l.McpPrice) * f) + l.TippingFee, l.Quantifier, l.Csr, l.WeightInGram, ImageUri = Img(ctx, l.Id),
                }).ToList(),
            });
        });
    }
}
