// Stands in for the app's identity server internals: signed tokens, sign-in sessions,
// authorization codes, refresh tokens and SMS one-time codes.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Syriria.Server;

public record Client(string ClientId, string Secret, string RedirectUri, string PostLogoutRedirectUri);

public class PendingAuthorize
{
    public string Id { get; set; } = "";
    public Client Client { get; set; }
    public string ResponseType { get; set; } = "";
    public string ResponseMode { get; set; }
    public string Scope { get; set; } = "";
    public string State { get; set; }
    public string Nonce { get; set; }
    public string UserId { get; set; }
    public DateTime Created { get; set; } = DateTime.UtcNow;
}

public record CodeGrant(string Code, string ClientId, string UserId, string Scope, string Nonce, string SessionId, DateTime Expires);
public record RefreshGrant(string Token, string ClientId, string UserId, string Scope, string SessionId);
public record Otp(string Sid, string Hash, string Code, string Phone, string Action, DateTime Expires)
{
    public int Attempts { get; set; }
    public bool Used { get; set; }
}

public class Auth
{
    public const int AccessTokenLifetimeSeconds = 3600;
    private readonly byte[] _key = RandomNumberGenerator.GetBytes(32);
    private readonly Store _store;
    public Dictionary<string, PendingAuthorize> Pending { get; } = new();
    public Dictionary<string, CodeGrant> Codes { get; } = new();
    public Dictionary<string, RefreshGrant> Refresh { get; } = new();
    public HashSet<string> EndedSessions { get; } = new();
    public Dictionary<string, Otp> Otps { get; } = new();
    public List<Client> Clients { get; }

    public Auth(Store store)
    {
        _store = store;
        Clients = new()
        {
            new("tpxamarin", "secret", "syriria://callback", null),
            new("tpxamarinios", "secret", "syriria://callback", null),
        };
    }

    public const string Issuer = "syriria-identity";

    public static string NewId(int bytes = 24) => Base64Url(RandomNumberGenerator.GetBytes(bytes));
    public static string Base64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    private static byte[] FromBase64Url(string s)
    {
        s = s.Replace('-', '+').Replace('_', '/');
        return Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '='));
    }

    public static long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    public string Sign(JsonObject payload)
    {
        string head = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
        string body = Base64Url(Encoding.UTF8.GetBytes(payload.ToJsonString()));
        using var h = new HMACSHA256(_key);
        return $"{head}.{body}.{Base64Url(h.ComputeHash(Encoding.ASCII.GetBytes($"{head}.{body}")))}";
    }

    /// <summary>Checks the signature, and the time window unless ignoreLifetime; gives the claims or null.</summary>
    public JsonObject Read(string jwt, bool ignoreLifetime = false)
    {
        try
        {
            var parts = (jwt ?? "").Split('.');
            if (parts.Length != 3) return null;
            using var h = new HMACSHA256(_key);
            var sig = h.ComputeHash(Encoding.ASCII.GetBytes($"{parts[0]}.{parts[1]}"));
            if (!CryptographicOperations.FixedTimeEquals(sig, FromBase64Url(parts[2]))) return null;
            var claims = JsonNode.Parse(FromBase64Url(parts[1])) as JsonObject;
            if (claims == null) return null;
            long now = Now();
            if (!ignoreLifetime && (claims["exp"]!.GetValue<long>() < now || claims["nbf"]!.GetValue<long>() > now + 60)) return null;
            return claims;
        }
        catch (Exception) { return null; }
    }

    /// <summary>The account behind a bearer access token, while its session is open.</summary>
    public Account UserOfAccessToken(string token)
    {
        var claims = Read(token);
        if (claims == null || (string)claims["token_use"] != "access") return null;
        lock (_store.Gate)
        {
            if (EndedSessions.Contains((string)claims["sid"])) return null;
            return _store.AccountById((string)claims["sub"]);
        }
    }

    public (string AccessToken, string RefreshToken) IssueTokens(string clientId, Account user, string scope, string sessionId)
    {
        long now = Now();
        var access = Sign(new JsonObject
        {
            ["iss"] = Issuer, ["aud"] = "syriria", ["client_id"] = clientId, ["sub"] = user.Id, ["name"] = user.FullName,
            ["phone_number"] = user.Phone, ["role"] = user.Role, ["scope"] = scope, ["sid"] = sessionId, ["token_use"] = "access",
            ["iat"] = now, ["nbf"] = now, ["exp"] = now + AccessTokenLifetimeSeconds,
        });
        string refresh = null;
        if (scope.Split(' ').Contains("offline_access"))
        {
            refresh = NewId(32);
            Refresh[refresh] = new RefreshGrant(refresh, clientId, user.Id, scope, sessionId);
        }
        return (access, refresh);
    }

    public string IssueIdToken(string clientId, Account user, string nonce, string sessionId)
    {
        long now = Now();
        var claims = new JsonObject
        {
            ["iss"] = Issuer, ["aud"] = clientId, ["sub"] = user.Id, ["name"] = user.FullName, ["phone_number"] = user.Phone,
            ["sid"] = sessionId, ["token_use"] = "id", ["auth_time"] = now, ["iat"] = now, ["nbf"] = now, ["exp"] = now + 300,
        };
        if (!string.IsNullOrEmpty(nonce)) claims["nonce"] = nonce;
        return Sign(claims);
    }

    public string OtpHash(string sid, string phone, string code)
    {
        using var h = new HMACSHA256(_key);
        return Base64Url(h.ComputeHash(Encoding.UTF8.GetBytes($"otp|{sid}|{phone}|{code}")));
    }

    /// <summary>Creates a 4-digit code, sends it by SMS and gives back the request's Sid and Hash.</summary>
    public Otp SendOtp(string phone, string action, string appHash)
    {
        string code = RandomNumberGenerator.GetInt32(0, 10000).ToString("D4");
        string sid = NewId(12);
        var otp = new Otp(sid, OtpHash(sid, phone, code), code, phone, action ?? "", DateTime.UtcNow.AddMinutes(5));
        Otps[sid] = otp;
        string text = $"<#> Kode verifikasi Syriria Anda: {code}. Berlaku 5 menit. Jangan berikan kode ini kepada siapa pun.";
        if (!string.IsNullOrWhiteSpace(appHash)) text += " " + appHash.Trim();
        _store.SmsOutbox.Add((phone, text, DateTime.UtcNow));
        return otp;
    }

    /// <summary>Null when the code is right; otherwise the reason. A request is used once, with at most five tries.</summary>
    public string CheckOtp(string sid, string hash, string phone, string code)
    {
        if (string.IsNullOrEmpty(sid) || !Otps.TryGetValue(sid, out var otp) || otp.Hash != hash || otp.Phone != phone)
            return "Permintaan kode verifikasi tidak dikenal. Silakan kirim ulang kode.";
        if (otp.Used || otp.Expires < DateTime.UtcNow || otp.Attempts >= 5)
            return "Kode verifikasi sudah tidak berlaku. Silakan kirim ulang kode.";
        otp.Attempts++;
        if (!CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(code ?? ""), Encoding.ASCII.GetBytes(otp.Code)))
            return "Kode verifikasi salah.";
        otp.Used = true;
        return null;
    }
}
