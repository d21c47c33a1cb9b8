// Stands in for the app's biller service (behind the wallet service): prepaid credit, data and
// electricity tokens, and postpaid electricity, Telkom, PDAM, mobile and BPJS bills, paid from the
// Syriria wallet.
using System.Security.Cryptography;

namespace Syriria.Server;

public static class BillerEndpoints
{
    private const string Base = "/wallet/api/v1/biller";

    private static object Company(BillerCompany c, List<BillerProduct> items) => new
    {
        c.CompanyCode, c.Name, c.FullName, Image = $"{c.CompanyCode}.png",
        Items = items.Select(i => new { i.ItemCode, i.Name, i.FullName, i.PriceTag, IsActive = true }).ToList(),
    };

    /// <summary>The operator for a phone number or prefix ("0812...", "+62812...") or an operator code.</summary>
    private static BillerCompany Operator(IEnumerable<BillerCompany> companies, string product)
    {
        if (string.IsNullOrWhiteSpace(product)) return null;
        var byCode = companies.FirstOrDefault(c => string.Equals(c.CompanyCode, product, StringComparison.OrdinalIgnoreCase));
        if (byCode != null) return byCode;
        var digits = new string(product.Where(char.IsDigit).ToArray());
        if (digits.StartsWith("62")) digits = "0" + digits[2..];
        if (digits.Length < 4) return null;
        return companies.FirstOrDefault(c => c.Prefixes.Contains(digits[..4]));
    }

    private static object Postpaid(PostpaidBill bill, string error = null)
    {
        if (error != null) return new { ErrorMessage = error, Bills = 0, BillAmount = 0m, AdminFee = 0m, TotalInvoice = 0m, PenaltyFee = 0m };
        decimal amount = bill.Unpaid.Sum(x => x.Amount), penalty = bill.Unpaid.Sum(x => x.Penalty), admin = bill.AdminFee * bill.Unpaid.Count;
        return new
        {
            BillRefNo = $"{bill.Kind.ToUpperInvariant()}-{bill.CustomerNo}-{bill.Unpaid.Last().Periode}",
            bill.CustomerName, CustomerRefNo = bill.CustomerNo,
            MeterStandCubication = bill.Unpaid.Last().MeterStand ?? "", bill.Category,
            AdminFee = admin, TotalInvoice = amount + penalty + admin, PenaltyFee = penalty, BillAmount = amount,
            BillPeriode = bill.Unpaid.Last().Periode, ErrorMessage = (string)null, Bills = bill.Unpaid.Count,
        };
    }

    public static void Map(WebApplication app)
    {
        var store = app.Services.GetRequiredService<Store>();

        // Prepaid credit and data
        app.MapGet(Base + "/prepaid/credit", (HttpContext ctx, string product, string vendor) =>
        {
            if (ctx.Caller() == null) return Results.Unauthorized();
            var c = Operator(store.MobileCompanies, product);
            return c == null ? Api.Bad("Operator tidak dikenal untuk nomor ini.", "product") : Results.Json(Company(c, c.Credit));
        });

        app.MapGet(Base + "/prepaid/internet", (HttpContext ctx, string product, string vendor) =>
        {
            if (ctx.Caller() == null) return Results.Unauthorized();
            var c = Operator(store.MobileCompanies, product);
            return c == null ? Api.Bad("Operator tidak dikenal untuk nomor ini.", "product") : Results.Json(Company(c, c.Internet));
        });

        app.MapPost(Base + "/prepaid/mobile/pay", async (HttpContext ctx) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            var b = await Body.ReadAsync(ctx.Request);
            var c = Operator(store.MobileCompanies, b.S("CustomerNo"));
            if (c == null || (b.S("Company") != null && !string.Equals(b.S("Company"), c.CompanyCode, StringComparison.OrdinalIgnoreCase)))
                return Api.Bad("Nomor tujuan tidak sesuai dengan operator.", "customerno");
            var item = c.Credit.Concat(c.Internet).FirstOrDefault(x => x.ItemCode == b.S("Product"));
            if (item == null) return Api.Bad("Produk tidak tersedia.", "product");
            lock (store.Gate)
            {
                string detail = $"Type=prepaid|BillerType=prepaid|BillerName={c.CompanyCode}|BillerCompany={c.Name}|BillerProduct={item.Name}|CustomerNo={b.S("CustomerNo")}|Vendor={b.S("Vendor")}|VendorReferenceNo=E2P{RandomNumberGenerator.GetInt32(100000, 999999)}";
                return WalletEndpoints.Debit(store, a, "syriria", b.S("Key"), item.PriceTag, detail, "wallet", Store.BillerVendor, out _) ?? Api.Done();
            }
        });

        // Prepaid electricity
        app.MapGet(Base + "/prepaid/electricity", (HttpContext ctx, string customerNo, string vendor) =>
        {
            if (ctx.Caller() == null) return Results.Unauthorized();
            var meter = store.Meters.FirstOrDefault(m => m.MeterNumber == customerNo);
            return meter == null ? Api.Bad("Nomor meter / ID pelanggan tidak ditemukan.", "customerno")
                : Results.Json(store.ElectricityTokens.Select(i => new { i.ItemCode, i.Name, FullName = $"{i.FullName} - {meter.CustomerName} ({meter.Category})", i.PriceTag, IsActive = true }).ToList());
        });

        app.MapPost(Base + "/prepaid/electricity/pay", async (HttpContext ctx) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            var b = await Body.ReadAsync(ctx.Request);
            var meter = store.Meters.FirstOrDefault(m => m.MeterNumber == b.S("CustomerNo"));
            var item = store.ElectricityTokens.FirstOrDefault(x => x.ItemCode == b.S("Product"));
            if (meter == null) return Api.Bad("Nomor meter / ID pelanggan tidak ditemukan.", "customerno");
            if (item == null) return Api.Bad("Nominal token tidak tersedia.", "product");
            lock (store.Gate)
            {
                decimal nominal = item.PriceTag - 2500;
                string token = string.Join("-", Enumerable.Range(0, 5).Select(_ => RandomNumberGenerator.GetInt32(0, 10000).ToString("D4")));
                string kwh = (nominal / meter.TariffPerKWh).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture);
                string detail = $"Type=prepaid|BillerType=prepaid|BillerName=pln|BillerProduct=Prepaid PLN {item.Name}|CustomerNo={meter.MeterNumber}|CustomerName={meter.CustomerName}|Vendor={b.S("Vendor")}|VendorReferenceNo=E2P{RandomNumberGenerator.GetInt32(100000, 999999)}";
                var rejected = WalletEndpoints.Debit(store, a, "syriria", b.S("Key"), item.PriceTag, detail, "wallet", Store.BillerVendor, out var trx);
                if (rejected != null) return rejected;
                var receipt = new { trx.TransactionId, meter.CustomerName, CustomerRefNo = $"REF{trx.TransactionId[3..]}", meter.MeterNumber, meter.Category,
                                    PaidAmount = item.PriceTag, Token = token, KWh = kwh };
                store.PrepaidReceipts[trx.TransactionId] = (trx.TransactionId, receipt);
                return Results.Json(receipt);
            }
        });

        app.MapPost(Base + "/prepaid/electricity/details", async (HttpContext ctx) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            var b = await Body.ReadAsync(ctx.Request);
            lock (store.Gate)
            {
                var trx = store.Transactions.FirstOrDefault(t => t.TransactionId == b.S("TrxId") && t.UserId == a.Id);
                return trx == null || !store.PrepaidReceipts.TryGetValue(trx.TransactionId, out var r)
                    ? Api.Bad("Transaksi token listrik tidak ditemukan.", "trxid") : Results.Json(r.Receipt);
            }
        });

        // Postpaid bills: lookups answer 200 with ErrorMessage set when there is nothing to pay.
        IResult Lookup(HttpContext ctx, string kind, string customerNo, string company, int months = 0)
        {
            if (ctx.Caller() == null) return Results.Unauthorized();
            lock (store.Gate)
            {
                var bill = store.Bills.FirstOrDefault(x => x.Kind == kind && x.CustomerNo == customerNo && (company == null || string.Equals(x.Company, company, StringComparison.OrdinalIgnoreCase)));
                if (bill == null) return Results.Json(Postpaid(null, "ID pelanggan tidak ditemukan."));
                if (kind == "bpjs")
                {
                    if (months < 1 || months > 12) return Results.Json(Postpaid(null, "Jumlah bulan harus 1 sampai 12."));
                    var start = DateTime.UtcNow;
                    bill.Unpaid = Enumerable.Range(0, months).Select(i => (start.AddMonths(i).ToString("yyyyMM"), bill.MonthlyPremium, 0m, (string)null)).ToList();
                    return Results.Json(Postpaid(bill));
                }
                return bill.Unpaid.Count == 0 ? Results.Json(Postpaid(null, "Tagihan sudah lunas.")) : Results.Json(Postpaid(bill));
            }
        }

        IResult PayBill(Account a, Body b, string kind, string company)
        {
            lock (store.Gate)
            {
                var bill = store.Bills.FirstOrDefault(x => x.Kind == kind && x.CustomerNo == b.S("CustomerNo") && (company == null || string.Equals(x.Company, company, StringComparison.OrdinalIgnoreCase)));
                if (bill == null) return Api.Bad("ID pelanggan tidak ditemukan.", "customerno");
                if (bill.Unpaid.Count == 0) return Api.Bad("Tagihan sudah lunas.", "customerno");
                decimal total = bill.Unpaid.Sum(x => x.Amount + x.Penalty) + bill.AdminFee * bill.Unpaid.Count;
                if (b.D("TotalInvoice") != total) return Api.Bad("Jumlah tagihan sudah berubah. Silakan cek ulang tagihan.", "totalinvoice");
                string detail = $"Type=postpaid|BillerType=postpaid|BillerName={kind}|BillerCompany={bill.Company ?? kind}|CustomerNo={bill.CustomerNo}|CustomerName={bill.CustomerName}" +
                                $"|BillPeriode={bill.Unpaid.Last().Periode}|BillAmount={Api.Money(bill.Unpaid.Sum(x => x.Amount))}|AdminFee={Api.Money(bill.AdminFee * bill.Unpaid.Count)}" +
                                $"|TotalInvoice={Api.Money(total)}|Vendor={b.S("Vendor")}|VendorReferenceNo=E2P{RandomNumberGenerator.GetInt32(100000, 999999)}";
                var rejected = WalletEndpoints.Debit(store, a, "syriria", b.S("Key"), total, detail, "wallet", Store.BillerVendor, out _);
                if (rejected != null) return rejected;
                if (kind != "bpjs") bill.Unpaid.Clear();
                return Api.Done();
            }
        }

        void MapPay(string path, string kind, Func<Body, string> company)
        {
            app.MapPost(Base + path, async (HttpContext ctx) =>
            {
                var a = ctx.Caller();
                if (a == null) return Results.Unauthorized();
                var b = await Body.ReadAsync(ctx.Request);
                return PayBill(a, b, kind, company(b));
            });
        }

        app.MapGet(Base + "/postpaid/electricity", (HttpContext ctx, string customerNo, string vendor) => Lookup(ctx, "electricity", customerNo, null));
        MapPay("/postpaid/electricity/pay", "electricity", _ => null);
        app.MapGet(Base + "/postpaid/telkom", (HttpContext ctx, string customerNo, string vendor) => Lookup(ctx, "telkom", customerNo, null));
        MapPay("/postpaid/telkom/pay", "telkom", _ => null);

        app.MapGet(Base + "/postpaid/pdam/list", (HttpContext ctx, string vendor) =>
            ctx.Caller() == null ? Results.Unauthorized() : Results.Json(store.PdamCompanies.Select(c => Company(c, c.Credit)).ToList()));
        app.MapGet(Base + "/postpaid/pdam", (HttpContext ctx, string customerNo, string product, string vendor) => Lookup(ctx, "pdam", customerNo, product ?? ""));
        MapPay("/postpaid/pdam/pay", "pdam", b => b.S("Product") ?? "");

        app.MapGet(Base + "/postpaid/mobile/list", (HttpContext ctx, string vendor) =>
            ctx.Caller() == null ? Results.Unauthorized()
                : Results.Json(new { Vendor = vendor, BillCode = "postpaid", Companies = store.PostpaidMobileCompanies.Select(c => Company(c, c.Credit)).ToList() }));
        app.MapGet(Base + "/postpaid/mobile", (HttpContext ctx, string customerNo, string productCodes, string companyCodes, string vendor) =>
        {
            var c = store.PostpaidMobileCompanies.FirstOrDefault(x => string.Equals(x.CompanyCode, companyCodes, StringComparison.OrdinalIgnoreCase));
            if (c != null && !c.Credit.Any(p => string.Equals(p.ItemCode, productCodes, StringComparison.OrdinalIgnoreCase)))
                return ctx.Caller() == null ? Results.Unauthorized() : Results.Json(Postpaid(null, "Produk pascabayar tidak dikenal."));
            return Lookup(ctx, "mobile", customerNo, companyCodes ?? "");
        });
        MapPay("/postpaid/mobile/pay", "mobile", b => b.S("Company") ?? "");

        app.MapGet(Base + "/postpaid/bpjs", (HttpContext ctx, string customerNo, string amountBill, string vendor) =>
            Lookup(ctx, "bpjs", customerNo, null, int.TryParse(amountBill, out var m) ? m : 0));
        MapPay("/postpaid/bpjs/pay", "bpjs", _ => null);
    }
}
