// Stands in for the app's backend (identity, wallet, biller, ordering, catalog, news, locations):
// the in-memory state every endpoint works on, with its seed data.
using System.Security.Cryptography;
using System.Text;

namespace Syriria.Server;

public class Account
{
    public string Id { get; set; } = Guid.NewGuid().ToString();
    public string Phone { get; set; } = "";
    public string PinSalt { get; set; } = "";
    public string PinHash { get; set; } = "";
    public string DkiPinSalt { get; set; }
    public string DkiPinHash { get; set; }
    public string FirstName { get; set; } = "";
    public string Surname { get; set; } = "";
    public string Email { get; set; } = "";
    public string Role { get; set; } = "tp";
    public string ICNumber { get; set; }
    public string LabelLocation { get; set; }
    public string Address { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public string VehicleNo { get; set; }
    public string AreaLevel3 { get; set; }
    public string FullName => $"{FirstName} {Surname}".Trim();

    public void SetPin(string pin)
    {
        PinSalt = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        PinHash = HashPin(pin, PinSalt);
    }

    public bool CheckPin(string pin) =>
        !string.IsNullOrEmpty(pin) &&
        CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(HashPin(pin, PinSalt)), Encoding.ASCII.GetBytes(PinHash));

    public void SetDkiPin(string pin)
    {
        DkiPinSalt = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        DkiPinHash = HashPin(pin, DkiPinSalt);
    }

    public bool CheckDkiPin(string pin) =>
        !string.IsNullOrEmpty(pin) && DkiPinHash != null &&
        CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(HashPin(pin, DkiPinSalt)), Encoding.ASCII.GetBytes(DkiPinHash));

    private static string HashPin(string pin, string salt) =>
        Convert.ToHexString(Rfc2898DeriveBytes.Pbkdf2(pin, Encoding.ASCII.GetBytes(salt), 10000, HashAlgorithmName.SHA256, 32));
}

public class Wallet
{
    public string Id { get; set; } = Guid.NewGuid().ToString("N")[..12];
    public string UserId { get; set; } = "";
    public string Provider { get; set; } = "syriria";
    public bool IsLinked { get; set; }
    public decimal Balance { get; set; }
}

public record NameId(string Name, int Id);
public record Vendor(string Name, int Id, string FullName);

public class Transaction
{
    public string TransactionId { get; set; } = "";
    public string WalletId { get; set; } = "";
    public string UserId { get; set; } = "";
    public NameId TransactionType { get; set; }
    public string TransactionDetail { get; set; } = "";
    public decimal Amount { get; set; }
    public DateTime TransactionTime { get; set; } = DateTime.UtcNow;
    public bool Debit { get; set; }
    public DateTime ApprovalTime { get; set; }
    public string ApprovedBy { get; set; }
    public string ApprovalNote { get; set; }
    public NameId TransactionStatus { get; set; }
    public NameId PaymentMethod { get; set; }
    public Vendor Vendor { get; set; }
}

public class UserBanking
{
    public int Id { get; set; }
    public string WalletId { get; set; } = "";
    public string UserId { get; set; } = "";
    public Vendor Vendor { get; set; }
    public string AccountNumber { get; set; } = "";
    public string OwnerName { get; set; } = "";
    public bool IsEditMode { get; set; }
}

public class OrderItem
{
    public string Id { get; set; } = Guid.NewGuid().ToString("N")[..10];
    public int OrderId { get; set; }
    public string Type { get; set; }
    public string SubType { get; set; }
    public string Name { get; set; }
    public string OptionName { get; set; }
    public string Description { get; set; }
    public DateTime TimeStamp { get; set; } = DateTime.UtcNow;
    public int Quantity { get; set; }
    public string Identifier { get; set; }
    public decimal PricePerQuantity { get; set; }
    public string ImageUri { get; set; }
    public string LabelName { get; set; }
    public string PriceType { get; set; }
    public decimal Csr { get; set; }
    public decimal TippingFeeAmount { get; set; }
    public decimal TippingFeePercentage { get; set; }
    public int WeightInGram { get; set; }
    public decimal TotalAmount => Quantity * PricePerQuantity;
}

public class SchedulePickup
{
    public NameId SchedulePickupStatus { get; set; }
    public string Address { get; set; }
    public string Area { get; set; }
    public string PickupAlias { get; set; }
    public DateTime ScheduledDate { get; set; }
    public string ScheduledTime { get; set; }
    public string Notes { get; set; }
}

public class Order
{
    public int Id { get; set; }
    public int OrderId => Id;
    public List<OrderItem> OrderItems { get; set; } = new();
    public SchedulePickup SchedulePickup { get; set; }
    public int PromoId { get; set; }
    public int CouponId { get; set; }
    public string Name { get; set; } = "";
    public string Description { get; set; } = "";
    public DateTime IssuedTime { get; set; } = DateTime.UtcNow;
    public string PayerId { get; set; }
    public string RecipientId { get; set; }
    public string Username { get; set; }
    public string PayerUsername { get; set; }
    public string PaymentMethod { get; set; }
    public string AreaLevel1 { get; set; }
    public string AreaLevel2 { get; set; }
    public string AreaLevel3 { get; set; }
    public string AreaLevel4 { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public NameId OrderStatus { get; set; }
    public decimal Amount => OrderItems.Sum(x => x.PricePerQuantity * x.Quantity);
    public decimal Fee => OrderItems.Sum(x => x.TippingFeeAmount * x.Quantity);
    public decimal Csr => OrderItems.Sum(x => x.Csr * x.Quantity);
    public decimal TotalAmount => Amount + Fee;
}

public class Subscription
{
    public int Id { get; set; }
    public string UserId { get; set; } = "";
    public string Username { get; set; }
    public string Phone { get; set; }
    public string Address { get; set; }
    public string AreaLevel1 { get; set; }
    public string AreaLevel2 { get; set; }
    public string AreaLevel3 { get; set; }
    public string AreaLevel4 { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public bool IsAutoPayment { get; set; }
    public DateTime ValidTillDate { get; set; }
    public bool IsActive { get; set; }
    public List<(DateTime Time, string MCUserId)> Pickups { get; } = new();
}

public record Place(string Id, string Name, string Street, string AreaLevel4, string AreaLevel3, string AreaLevel2, string AreaLevel1, string PostalCode, double Lat, double Lng)
{
    public string FormattedAddress => $"{Street}, {AreaLevel4}, Kec. {AreaLevel3}, {AreaLevel2}, {AreaLevel1} {PostalCode}, Indonesia";
}

public record CatalogOption(string Id, string Name, string Quantifier, int WeightInGram, decimal TpPrice, decimal MpPrice, decimal McpPrice, decimal TippingFee, decimal Csr);
public record CatalogItem(string Id, string Type, string SubType, string Name, string Description, List<CatalogOption> Options);
public record CatalogLabel(string Id, string Type, string SubType, string Name, string Description, string Quantifier, int WeightInGram, decimal TpPrice, decimal MpPrice, decimal McpPrice, decimal TippingFee, decimal Csr);

public record BillerProduct(string ItemCode, string Name, string FullName, decimal PriceTag);
public record BillerCompany(string CompanyCode, string Name, string FullName, string[] Prefixes, List<BillerProduct> Credit, List<BillerProduct> Internet);
public record PrepaidMeter(string MeterNumber, string CustomerName, string Category, decimal TariffPerKWh);

public class PostpaidBill
{
    public string Kind { get; set; } = "";       // electricity, telkom, pdam, mobile, bpjs
    public string Company { get; set; }           // pdam company / mobile company
    public string CustomerNo { get; set; } = "";
    public string CustomerName { get; set; } = "";
    public string Category { get; set; }
    public List<(string Periode, decimal Amount, decimal Penalty, string MeterStand)> Unpaid { get; set; } = new();
    public decimal AdminFee { get; set; }
    public decimal MonthlyPremium { get; set; }   // bpjs, per month for the whole family
}

public record NewsItem(int Id, string Title, string Description, string ImageUrl, DateTime PublishedDate, string Body);

public class Store
{
    public readonly object Gate = new();
    public List<Account> Accounts { get; } = new();
    public List<Wallet> Wallets { get; } = new();
    public List<Transaction> Transactions { get; } = new();
    public List<UserBanking> Bankings { get; } = new();
    public List<Order> Orders { get; } = new();
    public List<Subscription> Subscriptions { get; } = new();
    public List<PostpaidBill> Bills { get; } = new();
    public Dictionary<string, (string TrxId, object Receipt)> PrepaidReceipts { get; } = new();
    public List<(string Phone, string Message, DateTime SentAt)> SmsOutbox { get; } = new();
    public Dictionary<string, (string OrderId, string UserId, decimal Amount, string Remark, DateTime Created, bool Done)> VirtualAccounts { get; } = new();
    public decimal SubscriptionPrice { get; } = 25000m;
    private int _nextOrderId = 1000, _nextBankingId = 1, _nextSubscriptionId = 500, _nextTrx = 1;

    public int NextOrderId() => ++_nextOrderId;
    public int NextBankingId() => _nextBankingId++;
    public int NextSubscriptionId() => ++_nextSubscriptionId;
    public string NextTrxId() => $"TRX{DateTime.UtcNow:yyMMdd}{_nextTrx++:D5}";

    public static readonly Vendor SyririaVendor = new("Syriria", 1, "Syriria");
    public static readonly Vendor BillerVendor = new("e2pay", 2, "E2Pay Biller");
    public List<Vendor> BankingVendors { get; } = new()
    {
        new("bca", 10, "Bank Central Asia"),
        new("mandiri", 11, "Bank Mandiri"),
        new("bankbni", 12, "Bank Negara Indonesia"),
        new("bankbri", 13, "Bank Rakyat Indonesia"),
        new("bsm", 14, "Bank Syariah Mandiri"),
        new("bankdki", 15, "Bank DKI"),
        new("permatava", 16, "Permata Virtual Account"),
    };

    public static readonly string Jakarta = "Daerah Khusus Ibukota Jakarta";
    public List<Place> Places { get; } = new()
    {
        new("pl-monas", "Monumen Nasional", "Jl. Medan Merdeka Barat", "Gambir", "Gambir", "Kota Jakarta Pusat", Jakarta, "10110", -6.1754, 106.8272),
        new("pl-thamrin", "Bundaran HI", "Jl. M.H. Thamrin", "Menteng", "Menteng", "Kota Jakarta Pusat", Jakarta, "10310", -6.1950, 106.8230),
        new("pl-senayan", "Gelora Bung Karno", "Jl. Pintu Satu Senayan", "Gelora", "Tanah Abang", "Kota Jakarta Pusat", Jakarta, "10270", -6.2183, 106.8020),
        new("pl-kotatua", "Kota Tua", "Jl. Taman Fatahillah", "Pinangsia", "Taman Sari", "Kota Jakarta Barat", Jakarta, "11110", -6.1352, 106.8133),
        new("pl-grogol", "Grogol", "Jl. Kyai Tapa", "Tomang", "Grogol Petamburan", "Kota Jakarta Barat", Jakarta, "11440", -6.1676, 106.7901),
        new("pl-blokm", "Blok M", "Jl. Melawai Raya", "Melawai", "Kebayoran Baru", "Kota Jakarta Selatan", Jakarta, "12160", -6.2443, 106.8006),
        new("pl-kemang", "Kemang", "Jl. Kemang Raya", "Bangka", "Mampang Prapatan", "Kota Jakarta Selatan", Jakarta, "12730", -6.2607, 106.8136),
        new("pl-gading", "Kelapa Gading", "Jl. Boulevard Raya", "Kelapa Gading Timur", "Kelapa Gading", "Kota Jakarta Utara", Jakarta, "14240", -6.1579, 106.9086),
        new("pl-priok", "Tanjung Priok", "Jl. Enggano", "Tanjung Priok", "Tanjung Priok", "Kota Jakarta Utara", Jakarta, "14310", -6.1084, 106.8826),
        new("pl-rawamangun", "Rawamangun", "Jl. Pemuda", "Rawamangun", "Pulo Gadung", "Kota Jakarta Timur", Jakarta, "13220", -6.1939, 106.8894),
        new("pl-kramatjati", "Kramat Jati", "Jl. Raya Bogor", "Kramat Jati", "Kramat Jati", "Kota Jakarta Timur", Jakarta, "13510", -6.2704, 106.8679),
        new("pl-depok", "Margonda", "Jl. Margonda Raya", "Kemiri Muka", "Beji", "Kota Depok", "Jawa Barat", "16423", -6.3725, 106.8341),
        new("pl-bogor", "Kebun Raya Bogor", "Jl. Ir. H. Juanda", "Paledang", "Bogor Tengah", "Kota Bogor", "Jawa Barat", "16122", -6.5971, 106.7996),
        new("pl-bekasi", "Bekasi", "Jl. Jend. Ahmad Yani", "Marga Jaya", "Bekasi Selatan", "Kota Bekasi", "Jawa Barat", "17141", -6.2487, 106.9925),
        new("pl-tangerang", "Tangerang", "Jl. Jend. Sudirman", "Sukarasa", "Tangerang", "Kota Tangerang", "Banten", "15111", -6.1783, 106.6319),
    };

    // Areas (AreaLevel3) where pickup subscriptions are served.
    public List<(string AreaLevel1, string AreaLevel2, string AreaLevel3)> Coverage { get; } = new()
    {
        (Jakarta, "Kota Jakarta Pusat", "Gambir"),
        (Jakarta, "Kota Jakarta Pusat", "Menteng"),
        (Jakarta, "Kota Jakarta Pusat", "Tanah Abang"),
        (Jakarta, "Kota Jakarta Selatan", "Kebayoran Baru"),
        (Jakarta, "Kota Jakarta Selatan", "Mampang Prapatan"),
        (Jakarta, "Kota Jakarta Utara", "Kelapa Gading"),
    };

    public List<(string Group, string SubType)> CatalogGroups { get; } = new()
    {
        ("Plastik", "PET"), ("Plastik", "HDPE"), ("Kertas", "Kardus"), ("Kertas", "HVS"),
        ("Logam", "Aluminium"), ("Logam", "Besi"), ("Kaca", "Botol Kaca"),
    };

    public List<CatalogItem> CatalogItems { get; } = new()
    {
        new("ci-pet-botol", "Plastik", "PET", "Botol PET", "Botol minuman bening", new() {
            new("co-pet-kg", "Curah", "kg", 1000, 3000, 3500, 4200, 300, 200),
            new("co-pet-karung", "Karung 10kg", "karung", 10000, 29000, 34000, 41000, 2500, 1500) }),
        new("ci-pet-gelas", "Plastik", "PET", "Gelas PET", "Gelas air mineral", new() {
            new("co-gelas-kg", "Curah", "kg", 1000, 4000, 4600, 5400, 300, 200) }),
        new("ci-hdpe-galon", "Plastik", "HDPE", "Galon & Jerigen", "Wadah HDPE tebal", new() {
            new("co-hdpe-kg", "Curah", "kg", 1000, 3500, 4000, 4800, 300, 200),
            new("co-hdpe-pcs", "Galon utuh", "pcs", 700, 2500, 2900, 3400, 200, 100) }),
        new("ci-kardus", "Kertas", "Kardus", "Kardus Bekas", "Kardus cokelat kering", new() {
            new("co-kardus-kg", "Curah", "kg", 1000, 1800, 2100, 2600, 200, 100),
            new("co-kardus-ikat", "Ikat 20kg", "ikat", 20000, 35000, 41000, 50000, 3000, 1500) }),
        new("ci-hvs", "Kertas", "HVS", "Kertas HVS", "Kertas putih bekas kantor", new() {
            new("co-hvs-kg", "Curah", "kg", 1000, 2500, 2900, 3500, 200, 100) }),
        new("ci-alu", "Logam", "Aluminium", "Kaleng Aluminium", "Kaleng minuman", new() {
            new("co-alu-kg", "Curah", "kg", 1000, 12000, 14000, 16500, 1000, 500) }),
        new("ci-besi", "Logam", "Besi", "Besi Tua", "Potongan besi", new() {
            new("co-besi-kg", "Curah", "kg", 1000, 4000, 4700, 5500, 400, 200) }),
        new("ci-kaca", "Kaca", "Botol Kaca", "Botol Kaca", "Botol kaca utuh", new() {
            new("co-kaca-pcs", "Per botol", "pcs", 400, 300, 400, 500, 50, 25) }),
    };

    public List<CatalogLabel> CatalogLabels { get; } = new()
    {
        new("cl-pet-a", "Plastik", "PET", "PET Bersih", "PET bening tanpa label", "kg", 1000, 3500, 4000, 4800, 300, 200),
        new("cl-pet-b", "Plastik", "PET", "PET Campur", "PET berwarna dengan label", "kg", 1000, 2500, 3000, 3600, 300, 200),
        new("cl-hdpe-a", "Plastik", "HDPE", "HDPE Natural", "HDPE warna natural", "kg", 1000, 4000, 4500, 5300, 300, 200),
        new("cl-kardus-a", "Kertas", "Kardus", "Kardus Kering", "Kardus kering terlipat", "kg", 1000, 2000, 2300, 2800, 200, 100),
        new("cl-hvs-a", "Kertas", "HVS", "HVS Putih", "HVS putih tanpa tinta", "kg", 1000, 2800, 3200, 3800, 200, 100),
        new("cl-alu-a", "Logam", "Aluminium", "Aluminium Press", "Kaleng aluminium dipres", "kg", 1000, 13000, 15000, 17500, 1000, 500),
        new("cl-besi-a", "Logam", "Besi", "Besi A", "Besi tebal tanpa karat", "kg", 1000, 4500, 5200, 6000, 400, 200),
        new("cl-kaca-a", "Kaca", "Botol Kaca", "Kaca Bening", "Botol kaca bening", "kg", 1000, 800, 1000, 1300, 50, 25),
    };

    public List<BillerCompany> MobileCompanies { get; } = new()
    {
        new("telkomsel", "Telkomsel", "PT Telekomunikasi Selular", new[] { "0811", "0812", "0813", "0821", "0822", "0823", "0851", "0852", "0853" },
            Pulsa("TSEL"), Data("TSEL")),
        new("indosat", "Indosat", "PT Indosat Ooredoo", new[] { "0814", "0815", "0816", "0855", "0856", "0857", "0858" },
            Pulsa("ISAT"), Data("ISAT")),
        new("xl", "XL", "PT XL Axiata", new[] { "0817", "0818", "0819", "0859", "0877", "0878" },
            Pulsa("XL"), Data("XL")),
        new("tri", "Tri", "PT Hutchison 3 Indonesia", new[] { "0895", "0896", "0897", "0898", "0899" },
            Pulsa("TRI"), Data("TRI")),
    };

    private static List<BillerProduct> Pulsa(string code) => new[] { 5000m, 10000m, 20000m, 50000m, 100000m }
        .Select(n => new BillerProduct($"{code}{n / 1000}", $"Pulsa {n / 1000:0}rb", $"Pulsa {code} Rp{n:0}", n + 1500)).ToList();
    private static List<BillerProduct> Data(string code) => new List<BillerProduct>
    {
        new($"{code}D1", "Data 1GB / 7 hari", $"Paket data {code} 1GB 7 hari", 15000),
        new($"{code}D5", "Data 5GB / 30 hari", $"Paket data {code} 5GB 30 hari", 55000),
        new($"{code}D15", "Data 15GB / 30 hari", $"Paket data {code} 15GB 30 hari", 105000),
    };

    public List<BillerProduct> ElectricityTokens { get; } = new[] { 20000m, 50000m, 100000m, 200000m, 500000m }
        .Select(n => new BillerProduct($"PLN{n / 1000:0}", $"Token {n / 1000:0}rb", $"Token Listrik Rp{n:0}", n + 2500)).ToList();

    public List<PrepaidMeter> Meters { get; } = new()
    {
        new("12345678901", "SITI AMINAH", "R1/1300VA", 1444.70m),
        new("98765432109", "BAMBANG SUSILO", "R1/2200VA", 1444.70m),
    };

    public List<BillerCompany> PdamCompanies { get; } = new()
    {
        new("PAMJAYA", "PAM Jaya", "Perusahaan Air Minum Jaya (DKI Jakarta)", Array.Empty<string>(), new(), new()),
        new("TIRTAPAKUAN", "Tirta Pakuan", "PDAM Tirta Pakuan Kota Bogor", Array.Empty<string>(), new(), new()),
        new("TIRTABHAGASASI", "Tirta Bhagasasi", "PDAM Tirta Bhagasasi Bekasi", Array.Empty<string>(), new(), new()),
    };

    public List<BillerCompany> PostpaidMobileCompanies { get; } = new()
    {
        new("telkomsel", "Telkomsel Halo", "Kartu Halo Telkomsel", new[] { "0811", "0812", "0813", "0821", "0822", "0823" },
            new() { new("HALO", "Kartu Halo", "Tagihan Kartu Halo", 0) }, new()),
        new("indosat", "Indosat Matrix", "Indosat Ooredoo Pascabayar", new[] { "0814", "0815", "0816", "0855", "0856", "0857", "0858" },
            new() { new("MATRIX", "Matrix", "Tagihan Indosat Matrix", 0) }, new()),
        new("xl", "XL Prioritas", "XL Pascabayar", new[] { "0817", "0818", "0819", "0859", "0877", "0878" },
            new() { new("XLPRIO", "XL Prioritas", "Tagihan XL Prioritas", 0) }, new()),
    };

    public List<NewsItem> News { get; } = new()
    {
        new(1, "Pilah Sampah dari Rumah", "Tiga langkah mudah memilah sampah plastik, kertas dan logam.", "news_pilah.png", new DateTime(2024, 5, 2),
            "Pisahkan sampah basah dan kering. Bilas botol plastik lalu keringkan. Lipat kardus agar hemat tempat."),
        new(2, "Harga Plastik PET Naik", "Harga beli PET bersih di Jakarta naik minggu ini.", "news_pet.png", new DateTime(2024, 5, 9),
            "Bank sampah mitra membeli PET bersih dengan harga lebih tinggi. Cek harga terbaru di menu Katalog."),
        new(3, "Langganan Pickup Sampah", "Sampah rumah Anda dijemput pengepul tiap minggu.", "news_pickup.png", new DateTime(2024, 5, 16),
            "Berlangganan pickup dari menu MounTPS. Pengepul di area Anda akan datang sesuai jadwal."),
    };

    public Store()
    {
        Seed("u-0001", "+6281100000001", "111111", "Tari", "Pengguna", "tari@example.com", "tp", 500000, 250000, true);
        Seed("u-0002", "+6281100000002", "222222", "Budi", "Mitra", "budi@example.com", "mpverified", 1000000, 500000, true,
             "Bank Sampah Kemang", "Jl. Kemang Raya No. 10, Jakarta Selatan", -6.2610, 106.8130);
        Seed("u-0003", "+6281100000003", "333333", "Citra", "Pengepul", "citra@example.com", "mcverified", 300000, 0, false,
             "Pengepul Gambir", "Jl. Medan Merdeka Barat, Jakarta Pusat", -6.1760, 106.8260, "Gambir", "B 1234 XYZ");
        Seed("u-0004", "+6281100000004", "444444", "Dewi", "Pabrik", "dewi@example.com", "mcpverified", 5000000, 1000000, true,
             "Pabrik Daur Ulang Gading", "Jl. Boulevard Raya, Jakarta Utara", -6.1575, 106.9080);
        Seed("u-0005", "+6281100000005", "555555", "Eko", "Baru", "eko@example.com", "tp", 50000, 0, false);
        Seed("u-0006", "+6281100000006", "666666", "Fitri", "Mitra", "fitri@example.com", "mpverified", 200000, 0, false,
             "Bank Sampah Rawamangun", "Jl. Pemuda No. 5, Jakarta Timur", -6.1945, 106.8890);

        Bankings.Add(new UserBanking { Id = NextBankingId(), UserId = "u-0001", WalletId = WalletOf("u-0001", "syriria").Id, Vendor = BankingVendors[0], AccountNumber = "1234567890", OwnerName = "Tari Pengguna" });

        var now = DateTime.UtcNow;
        string P(int monthsAgo) => now.AddMonths(-monthsAgo).ToString("yyyyMM");
        Bills.Add(new PostpaidBill { Kind = "electricity", CustomerNo = "532110000001", CustomerName = "AHMAD FAUZI", Category = "R1/900VA", AdminFee = 2500,
            Unpaid = { (P(2), 185000, 5000, "01250-01390"), (P(1), 172500, 0, "01390-01520") } });
        Bills.Add(new PostpaidBill { Kind = "electricity", CustomerNo = "532110000002", CustomerName = "RINA WATI", Category = "R1/1300VA", AdminFee = 2500,
            Unpaid = { (P(1), 245000, 0, "04410-04580") } });
        Bills.Add(new PostpaidBill { Kind = "telkom", CustomerNo = "0215550001", CustomerName = "HENDRA GUNAWAN", Category = "Indihome", AdminFee = 2500,
            Unpaid = { (P(1), 385000, 0, null) } });
        Bills.Add(new PostpaidBill { Kind = "pdam", Company = "PAMJAYA", CustomerNo = "10000001", CustomerName = "YULIA SARI", Category = "Rumah Tangga", AdminFee = 2500,
            Unpaid = { (P(1), 96000, 0, "0342-0361") } });
        Bills.Add(new PostpaidBill { Kind = "pdam", Company = "TIRTAPAKUAN", CustomerNo = "20000001", CustomerName = "DODI HERMAWAN", Category = "Rumah Tangga", AdminFee = 2500,
            Unpaid = { (P(2), 78000, 5000, "1120-1138"), (P(1), 81000, 0, "1138-1157") } });
        Bills.Add(new PostpaidBill { Kind = "mobile", Company = "telkomsel", CustomerNo = "081299990001", CustomerName = "ANDI PRATAMA", Category = "HALO", AdminFee = 2500,
            Unpaid = { (P(1), 150000, 0, null) } });
        Bills.Add(new PostpaidBill { Kind = "bpjs", CustomerNo = "8888801234567890", CustomerName = "KELUARGA SUTRISNO (3 JIWA)", Category = "Kelas 3", AdminFee = 2500, MonthlyPremium = 3 * 35000 });

        var sub = new Subscription { Id = NextSubscriptionId(), UserId = "u-0001", Username = "Tari Pengguna", Phone = "+6281100000001",
            Address = "Jl. Medan Merdeka Barat, Gambir", AreaLevel1 = Jakarta, AreaLevel2 = "Kota Jakarta Pusat", AreaLevel3 = "Gambir", AreaLevel4 = "Gambir",
            Latitude = -6.1748, Longitude = 106.8265, IsAutoPayment = true, ValidTillDate = now.AddDays(20), IsActive = true };
        Subscriptions.Add(sub);
    }

    private void Seed(string id, string phone, string pin, string first, string last, string email, string role, decimal balance, decimal dkiBalance, bool dkiLinked,
                      string label = null, string address = null, double lat = 0, double lng = 0, string area3 = null, string vehicle = null)
    {
        var a = new Account { Id = id, Phone = phone, FirstName = first, Surname = last, Email = email, Role = role,
                              LabelLocation = label, Address = address, Latitude = lat, Longitude = lng, AreaLevel3 = area3, VehicleNo = vehicle };
        a.SetPin(pin);
        if (dkiLinked) a.SetDkiPin(pin);
        Accounts.Add(a);
        Wallets.Add(new Wallet { UserId = id, Provider = "syriria", IsLinked = true, Balance = balance });
        Wallets.Add(new Wallet { UserId = id, Provider = "bankdki", IsLinked = dkiLinked, Balance = dkiLinked ? dkiBalance : 0 });
    }

    public Account AccountById(string id) => Accounts.FirstOrDefault(x => x.Id == id);
    public Account AccountByPhone(string phone) { var p = NormalizePhone(phone); return p == null ? null : Accounts.FirstOrDefault(x => x.Phone == p); }

    public Wallet WalletOf(string userId, string provider)
    {
        var w = Wallets.FirstOrDefault(x => x.UserId == userId && x.Provider == provider);
        if (w == null)
        {
            w = new Wallet { UserId = userId, Provider = provider, IsLinked = provider == "syriria" };
            Wallets.Add(w);
        }
        return w;
    }

    /// <summary>"0812-3456 789", "62812..." and "+62812..." all give "+62812...". Anything else gives null.</summary>
    public static string NormalizePhone(string phone)
    {
        if (string.IsNullOrWhiteSpace(phone)) return null;
        var digits = new string(phone.Where(char.IsDigit).ToArray());
        if (digits.StartsWith("62")) digits = digits[2..];
        else if (digits.StartsWith("0")) digits = digits[1..];
        if (digits.Length < 8 || digits.Length > 13 || !digits.StartsWith("8")) return null;
        return "+62" + digits;
    }

    public Transaction Record(Wallet wallet, string type, string detail, decimal amount, bool debit, string status, string paymentMethod, Vendor vendor)
    {
        var t = new Transaction
        {
            TransactionId = NextTrxId(), WalletId = wallet.Id, UserId = wallet.UserId,
            TransactionType = new NameId(type, type switch { "topup" => 1, "withdrawal" => 2, _ => 3 }),
            TransactionDetail = detail, Amount = amount, Debit = debit,
            TransactionStatus = new NameId(status, status switch { "pending" => 1, "audit" => 2, "approved" => 3, "submitted" => 4, "rejected" => 5, _ => 6 }),
            PaymentMethod = new NameId(paymentMethod, paymentMethod switch { "wallet" => 1, "bankdkiwallet" => 2, "permatava" => 3, "transfer" => 4, _ => 5 }),
            Vendor = vendor,
        };
        if (status == "approved" || status == "success") { t.ApprovalTime = DateTime.UtcNow; t.ApprovedBy = "system"; }
        Transactions.Add(t);
        return t;
    }
}
