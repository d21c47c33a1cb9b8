// Stands in for the app's wallet service: wallets and balances, history, top-ups, withdrawals, bank
// accounts, Finnet/DorveNor activation, the payment-gateway page, and the bank network that reports
// incoming transfers (top-ups, DorveNor virtual accounts, payment-gateway virtual accounts).
using System.Globalization;
using System.Net;
using System.Text;

namespace Syriria.Server;

public static class WalletEndpoints
{
    private const string Base = "/wallet/api/v1";

    // Company accounts the bank top-up channels transfer to (the app's top-up instructions).
    private static readonly Dictionary<string, string> TopupAccounts = new()
    {
        ["6900999168"] = "bca", ["1180035003333"] = "mandiri", ["3035003330"] = "bankbni", ["116701000248304"] = "bankbri", ["78000009981"] = "bsm",
    };

    public static object ToViewModel(Wallet w) => new { w.Provider, w.IsLinked, IsMain = w.Provider == "syriria", IsError = false, Message = "", w.Balance };

    /// <summary>Takes amount from the user's wallet of the given provider after checking the PIN; null when done, else the rejection.</summary>
    public static IResult Debit(Store store, Account a, string provider, string pin, decimal amount, string detail, string paymentMethod, Vendor vendor, out Transaction trx)
    {
        trx = null;
        var w = store.WalletOf(a.Id, provider);
        if (!w.IsLinked) return Api.Bad("Dompet belum diaktifkan.", "wallet");
        bool pinOk = provider == "bankdki" ? a.CheckDkiPin(pin) : a.CheckPin(pin);
        if (!pinOk) return Api.Bad("PIN yang Anda masukkan salah.", "pin");
        if (amount <= 0) return Api.Bad("Jumlah tidak valid.", "amount");
        if (w.Balance < amount) return Api.Bad("Saldo anda tidak cukup.", "balance");
        w.Balance -= amount;
        trx = store.Record(w, "transaction", detail, amount, true, "success", paymentMethod, vendor);
        return null;
    }

    public static void Map(WebApplication app)
    {
        var store = app.Services.GetRequiredService<Store>();
        var auth = app.Services.GetRequiredService<Auth>();
        var notifier = app.Services.GetRequiredService<Notifier>();
        var finnetOtp = new Dictionary<string, string>();

        app.MapGet(Base + "/wallets/user/{id}", (HttpContext ctx, string id) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            if (a.Id != id) return Results.StatusCode(403);
            lock (store.Gate)
            {
                store.WalletOf(a.Id, "syriria");
                store.WalletOf(a.Id, "bankdki");
                return Results.Json(store.Wallets.Where(w => w.UserId == a.Id).Select(ToViewModel).ToList());
            }
        });

        app.MapGet(Base + "/wallets/user/{id}/main", (HttpContext ctx, string id) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            if (a.Id != id) return Results.StatusCode(403);
            lock (store.Gate) return Results.Json(ToViewModel(store.WalletOf(a.Id, "syriria")));
        });

        app.MapGet(Base + "/wallets/user/{id}/company", (HttpContext ctx, string id) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            if (a.Id != id) return Results.StatusCode(403);
            if (!a.Role.EndsWith("verified")) return Api.Bad("Dompet perusahaan hanya untuk mitra terverifikasi.", "role");
            lock (store.Gate) return Results.Json(ToViewModel(store.WalletOf(a.Id, "syriria")));
        });

        app.MapGet(Base + "/wallets/user/{id}/history", (HttpContext ctx, string id) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            if (a.Id != id) return Results.StatusCode(403);
            lock (store.Gate) return Results.Json(store.Transactions.Where(t => t.UserId == a.Id).OrderByDescending(t => t.TransactionTime).ToList());
        });

        app.MapGet(Base + "/transactions/{id}", (HttpContext ctx, string id) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            lock (store.Gate)
            {
                var t = store.Transactions.FirstOrDefault(x => x.TransactionId == id && x.UserId == a.Id);
                return t == null ? Api.Bad("Transaksi tidak ditemukan.", "id") : Results.Json(t);
            }
        });

        app.MapPost(Base + "/wallets/finnet/activation", async (HttpContext ctx) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            var b = await Body.ReadAsync(ctx.Request);
            var started = DateTime.UtcNow;
            lock (store.Gate)
            {
                if (Store.NormalizePhone(b.S("Phone")) != a.Phone) return Api.Bad("Nomor telepon tidak sesuai dengan akun.", "phone");
                var w = store.WalletOf(a.Id, "finnet");
                if (w.IsLinked)
                    return Results.Json(new { statusCode = "00", statusDesc = "Success", processingTime = "0", custStatusCode = "00", custStatusDesc = "Akun sudah aktif" });
                finnetOtp[a.Phone] = auth.SendOtp(a.Phone, "finnet", null).Sid;
                return Results.Json(new { statusCode = "00", statusDesc = "Success", processingTime = (DateTime.UtcNow - started).TotalSeconds.ToString("0.000", CultureInfo.InvariantCulture),
                                          custStatusCode = "01", custStatusDesc = "Kode verifikasi telah dikirim lewat SMS" });
            }
        });

        app.MapPost(Base + "/wallets/finnet/confirmation", async (HttpContext ctx) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            var b = await Body.ReadAsync(ctx.Request);
            lock (store.Gate)
            {
                if (!finnetOtp.TryGetValue(a.Phone, out var sid)) return Api.Bad("Aktivasi belum diminta.", "phone");
                string error = auth.CheckOtp(sid, auth.Otps[sid].Hash, a.Phone, b.S("Otp"));
                if (error != null) return Api.Bad(error, "otp");
                finnetOtp.Remove(a.Phone);
                store.WalletOf(a.Id, "finnet").IsLinked = true;
            }
            return Api.Done();
        });

        app.MapPost(Base + "/wallets/dorvenor/activation", async (HttpContext ctx) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            var b = await Body.ReadAsync(ctx.Request);
            if (b.S("UserId") != a.Id) return Api.Bad("Data pengguna tidak sesuai.", "userid");
            if (!System.Net.Mail.MailAddress.TryCreate(b.S("Email") ?? "", out _)) return Api.Bad("Format email tidak valid.", "email");
            if (string.IsNullOrWhiteSpace(b.S("FirstName")) || string.IsNullOrWhiteSpace(b.S("PlaceOfBirth")) || string.IsNullOrWhiteSpace(b.S("DateOfBirth")))
                return Api.Bad("Data diri belum lengkap.", "profile");
            string pin = b.S("Password");
            if (pin == null || pin.Length != 6 || !pin.All(char.IsDigit)) return Api.Bad("PIN DorveNor harus 6 digit angka.", "password");
            lock (store.Gate)
            {
                var w = store.WalletOf(a.Id, "bankdki");
                if (w.IsLinked) return Api.Bad("DorveNor Pay Anda sudah aktif.", "wallet");
                string error = auth.CheckOtp(b.S("Sid"), b.S("Hash"), a.Phone, b.S("Otp"));
                if (error != null) return Api.Bad(error, "otp");
                w.IsLinked = true;
                a.SetDkiPin(pin);
                if (string.IsNullOrEmpty(a.Email)) a.Email = b.S("Email");
            }
            return Api.Done();
        });

        app.MapPost(Base + "/wallets/topup", async (HttpContext ctx) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            var b = await Body.ReadAsync(ctx.Request);
            decimal amount = b.D("Amount");
            string vendorName = b.S("VendorName");
            var vendor = store.BankingVendors.FirstOrDefault(v => v.Name == vendorName && TopupAccounts.ContainsValue(v.Name));
            if (b.S("UserId") != a.Id) return Api.Bad("Data pengguna tidak sesuai.", "userid");
            if (vendor == null) return Api.Bad("Bank tujuan tidak dikenal.", "vendor");
            if (amount < 10000 || amount > 1000999) return Api.Bad("Min Amount Rp 10.000 and Max Amount Rp 1.000.000", "amount");
            lock (store.Gate)
            {
                var w = store.WalletOf(a.Id, "syriria");
                if (store.Transactions.Any(t => t.TransactionType.Name == "topup" && t.Vendor?.Name == vendor.Name && t.Amount == amount && t.TransactionStatus.Name is "pending" or "audit"))
                    return Api.Bad("Masih ada top-up dengan jumlah yang sama. Selesaikan transfer itu dulu.", "amount");
                string account = TopupAccounts.First(x => x.Value == vendor.Name).Key;
                var t = store.Record(w, "topup", $"Type=topup|Vendor={vendor.Name}|VANo={account}", amount, false, "pending", "transfer", vendor);
                return Results.Json(t.TransactionId);
            }
        });

        // The back office accepts a top-up once the transfer evidence (photo and source account) is in.
        app.MapPost(Base + "/wallets/topup/audit", async (HttpContext ctx) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            var b = await Body.ReadAsync(ctx.Request);
            var image = b.Obj("Image");
            if (image.Get("DataArray") == null || string.IsNullOrEmpty(image.S("DataArray"))) return Api.Bad("Bukti transfer harus dilampirkan.", "image");
            lock (store.Gate)
            {
                var t = store.Transactions.FirstOrDefault(x => x.TransactionId == b.S("TrxId") && x.UserId == a.Id && x.TransactionType.Name == "topup");
                if (t == null) return Api.Bad("Top-up tidak ditemukan.", "trxid");
                if (t.TransactionStatus.Name != "pending") return Api.Bad("Top-up ini sudah diproses.", "trxid");
                t.TransactionDetail += $"|Audit={b.S("TrxDetails")?.Replace("|", " ")}";
                Approve(store, t, "backoffice", "Bukti transfer diterima");
            }
            return Api.Done();
        });

        app.MapPost(Base + "/wallets/withdrawal", async (HttpContext ctx) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            var b = await Body.ReadAsync(ctx.Request);
            decimal amount = b.D("Amount");
            lock (store.Gate)
            {
                var bank = store.Bankings.FirstOrDefault(x => x.Id == b.I("BankingId") && x.UserId == a.Id);
                if (bank == null) return Api.Bad("Rekening bank tidak ditemukan.", "bankingid");
                if (amount < 10000) return Api.Bad("Min Amount Rp 10.000", "amount");
                var w = store.WalletOf(a.Id, "syriria");
                if (!a.CheckPin(b.S("Key"))) return Api.Bad("PIN yang Anda masukkan salah.", "pin");
                if (w.Balance < amount) return Api.Bad("Saldo anda tidak cukup.", "amount");
                w.Balance -= amount;
                store.Record(w, "withdrawal", $"Type=withdrawal|Vendor={bank.Vendor.Name}|CustomerNo={bank.AccountNumber}|CustomerName={bank.OwnerName}", amount, true, "submitted", "transfer", bank.Vendor);
            }
            return Api.Done();
        });

        app.MapGet(Base + "/banking/vendors", (HttpContext ctx) =>
            ctx.Caller() == null ? Results.Unauthorized() : Results.Json(store.BankingVendors.Where(v => v.Name != "permatava").ToList()));

        app.MapGet(Base + "/banking/user/{id}", (HttpContext ctx, string id) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            if (a.Id != id) return Results.StatusCode(403);
            lock (store.Gate) return Results.Json(store.Bankings.Where(x => x.UserId == a.Id).ToList());
        });

        app.MapPost(Base + "/banking/add", async (HttpContext ctx) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            var b = await Body.ReadAsync(ctx.Request);
            var vendor = store.BankingVendors.FirstOrDefault(v => v.Name == b.S("Vendor") && v.Name != "permatava");
            string number = b.S("AccountNumber") ?? "";
            if (vendor == null) return Api.Bad("Bank tidak dikenal.", "vendor");
            if (number.Length < 6 || number.Length > 20 || !number.All(char.IsDigit)) return Api.Bad("Nomor rekening harus 6-20 digit angka.", "accountnumber");
            if (string.IsNullOrWhiteSpace(b.S("OwnerName"))) return Api.Bad("Nama pemilik rekening harus diisi.", "ownername");
            lock (store.Gate)
            {
                if (!a.CheckPin(b.S("Key"))) return Api.Bad("PIN yang Anda masukkan salah.", "pin");
                if (store.Bankings.Any(x => x.UserId == a.Id && x.Vendor.Name == vendor.Name && x.AccountNumber == number))
                    return Api.Bad("Rekening ini sudah terdaftar.", "accountnumber");
                store.Bankings.Add(new UserBanking { Id = store.NextBankingId(), UserId = a.Id, WalletId = store.WalletOf(a.Id, "syriria").Id, Vendor = vendor,
                                                     AccountNumber = number, OwnerName = b.S("OwnerName").Trim() });
            }
            return Api.Done();
        });

        app.MapPut(Base + "/banking/remove", async (HttpContext ctx) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            var b = await Body.ReadAsync(ctx.Request);
            lock (store.Gate)
            {
                var bank = store.Bankings.FirstOrDefault(x => x.Id == b.I("BankingId") && x.UserId == a.Id);
                if (bank == null) return Api.Bad("Rekening bank tidak ditemukan.", "bankingid");
                if (!a.CheckPin(b.S("Key"))) return Api.Bad("PIN yang Anda masukkan salah.", "pin");
                store.Bankings.Remove(bank);
            }
            return Api.Done();
        });

        // Payment gateway: the app's web view posts its form here; the page shows the virtual account to pay.
        app.MapPost(Base + "/wallets/pg", async (HttpContext ctx) =>
        {
            var form = await Api.FormAsync(ctx.Request);
            string Field(string name) => form.GetValueOrDefault(name) ?? "";
            var remark = ParseRemark(Field("Remark"));
            int.TryParse(Field("RefNo"), out int orderId);
            string userId = remark.GetValueOrDefault("UserId");
            string va;
            decimal total;
            lock (store.Gate)
            {
                var order = store.Orders.FirstOrDefault(o => o.Id == orderId);
                var payer = store.AccountById(userId ?? "");
                string error = order == null ? "Pesanan tidak ditemukan." : payer == null ? "Pengguna tidak dikenal." : OrderingEndpoints.CanPay(order, payer);
                if (error != null)
                    return Results.Content($"<html><body><h1>Pembayaran ditolak</h1><p>{WebUtility.HtmlEncode(error)}</p></body></html>", "text/html; charset=utf-8", statusCode: 400);
                total = order.TotalAmount;
                if (total < 10000)
                    return Results.Content("<html><body><h1>Pembayaran ditolak</h1><p>Minimum Pembayaran Rp 10.000</p></body></html>", "text/html; charset=utf-8", statusCode: 400);
                va = "8808" + order.Id.ToString("D8");
                store.VirtualAccounts[va] = (order.Id.ToString(), payer.Id, total, Field("Remark"), DateTime.UtcNow, false);
                OrderingEndpoints.SetPayer(order, payer, Field("UserName"), remark);
                order.PaymentMethod = "permatava";
                order.Description = $"VANum={va}|TransId=PG{order.Id}";
                order.OrderStatus = OrderingEndpoints.Status("waitingpayment");
            }
            string cancel = $"{ctx.Request.Scheme}://{ctx.Request.Host}{Base}/wallets/pg/cancel";
            return Results.Content(
                "<html><head><meta charset='utf-8'><title>Pembayaran Virtual Account</title></head><body>" +
                $"<h1>Permata Virtual Account</h1><p>{WebUtility.HtmlEncode(Field("ProdDesc"))}</p>" +
                $"<p>Nomor Virtual Account: <b id='va'>{va}</b></p><p>Total: <b id='amount'>Rp{Api.Money(total)}</b> ({WebUtility.HtmlEncode(Field("Currency"))})</p>" +
                "<p>Transfer tepat sejumlah total ke nomor virtual account di atas. Pesanan lunas otomatis setelah dana diterima.</p>" +
                $"<form name='cancel' action='{cancel}' method='post'><input type='hidden' name='va' value='{va}'/><input type='submit' value='Batalkan pembayaran'/></form>" +
                "</body></html>", "text/html; charset=utf-8");
        });

        app.MapPost(Base + "/wallets/pg/cancel", async (HttpContext ctx) =>
        {
            string va = (await Api.FormAsync(ctx.Request)).GetValueOrDefault("va") ?? "";
            lock (store.Gate)
            {
                if (!store.VirtualAccounts.TryGetValue(va, out var v) || v.Done)
                    return Results.Content("<html><body><p>Virtual account tidak ditemukan.</p></body></html>", "text/html", statusCode: 400);
                store.VirtualAccounts.Remove(va);
                var order = store.Orders.First(o => o.Id.ToString() == v.OrderId);
                order.Description = "";
                notifier.Send(v.UserId, "Error", new { OrderId = order.Id, Message = "Pembayaran dibatalkan." });
            }
            return Results.Content("<html><body><h1>Pembayaran dibatalkan</h1></body></html>", "text/html; charset=utf-8");
        });

        // The bank network: reports a transfer of Amount into Account (form, JSON or query string).
        app.MapPost("/bank/transfer", async (HttpContext ctx) =>
        {
            string account, amountText;
            if (ctx.Request.HasFormContentType)
            {
                var form = await Api.FormAsync(ctx.Request);
                account = form.GetValueOrDefault("account"); amountText = form.GetValueOrDefault("amount");
            }
            else
            {
                var b = await Body.ReadAsync(ctx.Request);
                account = b.S("Account") ?? ctx.Request.Query["account"]; amountText = b.S("Amount") ?? ctx.Request.Query["amount"];
            }
            account = new string((account ?? "").Where(char.IsDigit).ToArray());
            if (!decimal.TryParse(amountText, NumberStyles.Number, CultureInfo.InvariantCulture, out var amount) || amount <= 0)
                return Api.Bad("Jumlah transfer tidak valid.", "amount");
            lock (store.Gate)
            {
                if (store.VirtualAccounts.TryGetValue(account, out var v) && !v.Done)
                {
                    if (amount != v.Amount) return Api.Bad($"Jumlah harus tepat Rp{Api.Money(v.Amount)}.", "amount");
                    var order = store.Orders.First(o => o.Id.ToString() == v.OrderId);
                    store.VirtualAccounts[account] = v with { Done = true };
                    OrderingEndpoints.CompleteDirectOrder(store, notifier, order, store.AccountById(v.UserId), "permatava", null);
                    return Results.Json(new { Status = "OK", Message = $"Pesanan {order.Id} lunas." });
                }
                if (TopupAccounts.TryGetValue(account, out var bankName))
                {
                    var t = store.Transactions.FirstOrDefault(x => x.TransactionType.Name == "topup" && x.Vendor?.Name == bankName && x.Amount == amount && x.TransactionStatus.Name is "pending" or "audit");
                    if (t == null) return Api.Bad("Tidak ada top-up yang menunggu dengan jumlah ini.", "amount");
                    Approve(store, t, "bank", "Transfer diterima");
                    return Results.Json(new { Status = "OK", Message = $"Top-up {t.TransactionId} diterima." });
                }
                if (account.StartsWith("9980"))
                {
                    var a = store.AccountByPhone(account[4..]);
                    var w = a == null ? null : store.WalletOf(a.Id, "bankdki");
                    if (w == null || !w.IsLinked) return Api.Bad("Rekening DorveNor Pay tidak ditemukan.", "account");
                    w.Balance += amount;
                    store.Record(w, "topup", $"Type=topup|Vendor=bankdki|VANo={account}", amount, false, "approved", "transfer", store.BankingVendors.First(x => x.Name == "bankdki"));
                    return Results.Json(new { Status = "OK", Message = "Saldo DorveNor Pay bertambah." });
                }
            }
            return Results.Json(new { Key = "account", Message = "Rekening tujuan tidak dikenal." }, statusCode: 404);
        });
    }

    private static void Approve(Store store, Transaction t, string by, string note)
    {
        var w = store.Wallets.First(x => x.Id == t.WalletId);
        w.Balance += t.Amount;
        t.TransactionStatus = new NameId("approved", 3);
        t.ApprovalTime = DateTime.UtcNow;
        t.ApprovedBy = by;
        t.ApprovalNote = note;
    }

    /// <summary>The Remark field: Base64 of "Key=value|Key=value|".</summary>
    public static Dictionary<string, string> ParseRemark(string remark)
    {
        var result = new Dictionary<string, string>();
        try
        {
            foreach (var part in Encoding.UTF8.GetString(Convert.FromBase64String(remark ?? "")).Split('|'))
            {
                int i = part.IndexOf('=');
                if (i > 0) result[part[..i]] = part[(i + 1)..];
            }
        }
        catch (FormatException) { }
        return result;
    }
}
