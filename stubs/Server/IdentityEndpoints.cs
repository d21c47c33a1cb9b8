// Stands in for the app's identity server: authorize, the mobile login page, token, userinfo,
// end-session, and the account API (phone checks, SMS codes, registration, PIN changes, upgrades).
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace Syriria.Server;

/// <summary>
/// Runs an in-memory sign-in flow. Authorize checks the client and redirect address, stores a
/// PendingAuthorize under store.Gate, and sends the browser to the login page. That page's
/// authenticateMobile script posts phone and PIN to loginmobile, which attaches the account to the
/// pending request. The callback then removes the request, stores a one-time code valid for five
/// minutes, and redirects to the client. The token endpoint consumes that code or a refresh token,
/// and endsession marks the session ended and drops its refresh tokens. The account routes check
/// phone, PIN and OTP input before changing Store accounts under the same lock.
/// </summary>
public static class IdentityEndpoints
{
    private const string Base = "/identity";
    private static readonly string[] UpgradeRoles = { "mpanonymous", "mcanonymous", "mcpanonymous" };

    private static string Origin(HttpContext ctx) => $"{ctx.Request.Scheme}://{ctx.Request.Host}";
    private static IResult Page(string title, string body, string script = "") =>
        Results.Content($"<html><head><meta charset='utf-8'><title>{WebUtility.HtmlEncode(title)}</title><script>{script}</script></head><body>{body}</body></html>", "text/html; charset=utf-8");
    private static bool IsPin(string pin) => pin != null && pin.Length == 6 && pin.All(char.IsDigit);

    public static object UserInfo(Account a) => new Dictionary<string, object>
    {
        ["sub"] = a.Id, ["UserId"] = a.Id,
        ["name"] = a.FullName, ["FullName"] = a.FullName, ["preferred_username"] = a.Phone,
        ["given_name"] = a.FirstName, ["FirstName"] = a.FirstName, ["family_name"] = a.Surname, ["Surname"] = a.Surname,
        ["phone_number"] = a.Phone, ["PhoneNumber"] = a.Phone, ["phone_number_verified"] = true,
        ["email"] = a.Email, ["role"] = a.Role, ["Roles"] = a.Role,
    };

    public static void Map(WebApplication app)
    {
        var store = app.Services.GetRequiredService<Store>();
        var auth = app.Services.GetRequiredService<Auth>();

        app.MapGet(Base + "/", () => Page("Syriria Identity", "<h1>Syriria Identity</h1>"));
        app.MapGet(Base + "/account/loggedout", () => Page("Keluar", "<p>Anda telah keluar.</p>"));

        app.MapGet(Base + "/connect/authorize", (HttpContext ctx) =>
        {
            var q = ctx.Request.Query;
            var client = auth.Clients.FirstOrDefault(c => c.ClientId == q["client_id"].ToString());
            if (client == null || q["redirect_uri"].ToString() != client.RedirectUri)
                return Results.Content("<html><body><p>Permintaan masuk tidak valid (client_id / redirect_uri).</p></body></html>", "text/html", statusCode: 400);
            string responseType = q["response_type"].ToString();
            string scope = q["scope"].ToString();
            if (!responseType.Split(' ').Contains("code") || !scope.Split(' ').Contains("openid"))
                return Results.Redirect($"{client.RedirectUri}?error=unsupported_response_type&state={Uri.EscapeDataString(q["state"].ToString())}");
            var pending = new PendingAuthorize
            {
                Id = Auth.NewId(), Client = client, ResponseType = responseType, ResponseMode = q["response_mode"].ToString(),
                Scope = scope, State = q["state"].ToString(), Nonce = q["nonce"].ToString(),
            };
            lock (store.Gate) auth.Pending[pending.Id] = pending;
            string returnUrl = $"/connect/authorize/callback?request={pending.Id}";
            return Results.Redirect($"{Origin(ctx)}{Base}/account/login?ReturnUrl={Uri.EscapeDataString(returnUrl)}");
        });

        app.MapGet(Base + "/connect/authorize/callback", (HttpContext ctx) =>
        {
            PendingAuthorize p;
            lock (store.Gate)
            {
                if (!auth.Pending.TryGetValue(ctx.Request.Query["request"].ToString(), out p) || p.Created < DateTime.UtcNow.AddMinutes(-30))
                    return Results.Content("<html><body><p>Permintaan masuk sudah tidak berlaku.</p></body></html>", "text/html", statusCode: 400);
                if (p.UserId == null)
                    return Results.Redirect($"{Origin(ctx)}{Base}/account/login?ReturnUrl={Uri.EscapeDataString($"/connect/authorize/callback?request={p.Id}")}");
                auth.Pending.Remove(p.Id);
            }
            string sessionId = Auth.NewId(12);
            string code = Auth.NewId(32);
            var user = store.AccountById(p.UserId);
            lock (store.Gate) auth.Codes[code] = new CodeGrant(code, p.Client.ClientId, p.UserId, p.Scope, p.Nonce, sessionId, DateTime.UtcNow.AddMinutes(5));
            var parts = new List<string> { "code=" + Uri.EscapeDataString(code) };
            if (p.ResponseType.Split(' ').Contains("id_token")) parts.Add("id_token=" + auth.IssueIdToken(p.Client.ClientId, user, p.Nonce, sessionId));
            parts.Add("scope=" + Uri.EscapeDataString(p.Scope));
            if (!string.IsNullOrEmpty(p.State)) parts.Add("state=" + Uri.EscapeDataString(p.State));
            parts.Add("session_state=" + sessionId);
            string mode = string.IsNullOrEmpty(p.ResponseMode) ? (p.ResponseType == "code" ? "query" : "fragment") : p.ResponseMode;
            return Results.Redirect(p.Client.RedirectUri + (mode == "fragment" ? "#" : "?") + string.Join("&", parts));
        });

        // The login page of the phone app. The app calls authenticateMobile({Phone, Pin, ReturnUrl}) once
        // the page has loaded: an empty result means signed in (the app then opens the return address),
        // anything else is a ValidationViewModel object, which reaches the app as JSON text.
        app.MapGet(Base + "/account/login", (HttpContext ctx) =>
        {
            string loginUrl = $"{Origin(ctx)}{Base}/account/loginmobile";
            string script =
                "function authenticateMobile(model) {" +
                " var xhr = new XMLHttpRequest();" +
                $" xhr.open('POST', '{loginUrl}', false);" +
                " xhr.setRequestHeader('Content-Type', 'application/json');" +
                " xhr.send(JSON.stringify(model));" +
                " if (xhr.status == 200) { return ''; }" +
                " return xhr.responseText ? JSON.parse(xhr.responseText) : { Key: '', Message: 'Login gagal (' + xhr.status + ').' };" +
                "}";
            return Page("Masuk", "<h1>Masuk ke Syriria</h1><p>Memverifikasi nomor telepon dan PIN...</p>", script);
        });

        app.MapPost(Base + "/account/loginmobile", async (HttpContext ctx) =>
        {
            var b = await Body.ReadAsync(ctx.Request);
            string returnUrl = b.S("ReturnUrl") ?? "";
            string requestId = returnUrl.Contains("request=") ? returnUrl[(returnUrl.IndexOf("request=") + 8)..].Split('&')[0] : "";
            lock (store.Gate)
            {
                if (!auth.Pending.TryGetValue(requestId, out var p))
                    return Api.Bad("Sesi masuk sudah tidak berlaku. Silakan ulangi.", "returnurl");
                var user = store.AccountByPhone(b.S("Phone"));
                if (user == null)
                    return Api.Bad("Nomor telepon belum terdaftar.", "phone");
                if (!user.CheckPin(b.S("Pin")))
                    return Api.Bad("PIN yang Anda masukkan salah.", "pin");
                p.UserId = user.Id;
            }
            return Api.Done();
        });

        app.MapPost(Base + "/connect/token", async (HttpContext ctx) =>
        {
            string text;
            using (var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8)) text = await reader.ReadToEndAsync();
            var form = System.Web.HttpUtility.ParseQueryString(text);
            string clientId = form["client_id"], secret = form["client_secret"];
            string header = ctx.Request.Headers.Authorization.ToString();
            if (header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header[6..].Trim())).Split(':', 2);
                    clientId = Uri.UnescapeDataString(pair[0]);
                    secret = Uri.UnescapeDataString(pair[1]);
                }
                catch (FormatException) { return Results.Json(new { error = "invalid_client" }, statusCode: 401); }
            }
            var client = auth.Clients.FirstOrDefault(c => c.ClientId == clientId && c.Secret == secret);
            if (client == null) return Results.Json(new { error = "invalid_client" }, statusCode: 401);

            Account user;
            string scope, sessionId, nonce = null;
            lock (store.Gate)
            {
                switch (form["grant_type"])
                {
                    case "authorization_code":
                        // A token request without redirect_uri is accepted here, and a present one
                        // is compared with the client's registered address. RFC 6749 instead
                        // requires redirect_uri whenever the authorization request carried one,
                        // and it must match that request's value.
                        if (!auth.Codes.Remove(form["code"] ?? "", out var grant) || grant.ClientId != client.ClientId || grant.Expires < DateTime.UtcNow
                            || (form["redirect_uri"] != null && form["redirect_uri"] != client.RedirectUri))
                            return Results.Json(new { error = "invalid_grant" }, statusCode: 400);
                        user = store.AccountById(grant.UserId); scope = grant.Scope; sessionId = grant.SessionId; nonce = grant.Nonce;
                        break;
                    case "refresh_token":
                        if (!auth.Refresh.Remove(form["refresh_token"] ?? "", out var refresh) || refresh.ClientId != client.ClientId || auth.EndedSessions.Contains(refresh.SessionId))
                            return Results.Json(new { error = "invalid_grant" }, statusCode: 400);
                        user = store.AccountById(refresh.UserId); scope = refresh.Scope; sessionId = refresh.SessionId;
                        break;
                    default:
                        return Results.Json(new { error = "unsupported_grant_type" }, statusCode: 400);
                }
            }
            var (access, refreshToken) = auth.IssueTokens(client.ClientId, user, scope, sessionId);
            string idToken = auth.IssueIdToken(client.ClientId, user, nonce, sessionId);
            return Results.Json(new Dictionary<string, object>
            {
                ["access_token"] = access, ["AccessToken"] = access,
                ["refresh_token"] = refreshToken, ["RefreshToken"] = refreshToken,
                ["id_token"] = idToken, ["IdToken"] = idToken,
                ["token_type"] = "Bearer", ["TokenType"] = "Bearer",
                ["expires_in"] = Auth.AccessTokenLifetimeSeconds, ["ExpiresIn"] = Auth.AccessTokenLifetimeSeconds,
                ["scope"] = scope,
            });
        });

        app.MapMethods(Base + "/connect/userinfo", new[] { "GET", "POST" }, (HttpContext ctx) =>
            ctx.Caller() is { } a ? Results.Json(UserInfo(a)) : Results.Unauthorized());

        app.MapGet(Base + "/connect/endsession", (HttpContext ctx) =>
        {
            var claims = auth.Read(ctx.Request.Query["id_token_hint"].ToString(), ignoreLifetime: true);
            if (claims != null)
            {
                lock (store.Gate)
                {
                    string sid = (string)claims["sid"];
                    auth.EndedSessions.Add(sid);
                    foreach (var r in auth.Refresh.Values.Where(r => r.SessionId == sid).ToList()) auth.Refresh.Remove(r.Token);
                }
            }
            string target = ctx.Request.Query["post_logout_redirect_uri"].ToString();
            string loggedOut = $"{Origin(ctx)}{Base}/account/loggedout";
            // Any post_logout_redirect_uri other than this server's own logged-out page is
            // ignored, and no state is passed back. OpenID Connect RP-initiated logout instead
            // returns to a client's registered post-logout address, carrying the state.
            return Results.Redirect(claims != null && target == loggedOut ? loggedOut : $"{Origin(ctx)}{Base}/");
        });

        // Access-token check for the app's infrastructure service: the token's claims, or 401.
        app.MapGet(Base + "/api/v1/identity", (HttpContext ctx) =>
        {
            string header = ctx.Request.Headers.Authorization.ToString();
            if (ctx.Caller() == null) return Results.Unauthorized();
            var claims = auth.Read(header[7..].Trim())!;
            long nbf = claims["nbf"]!.GetValue<long>(), exp = claims["exp"]!.GetValue<long>();
            return Results.Json(new Dictionary<string, object>
            {
                ["sub"] = (string)claims["sub"], ["name"] = (string)claims["name"], ["role"] = (string)claims["role"],
                ["client_id"] = (string)claims["client_id"], ["scope"] = (string)claims["scope"],
                ["nbf"] = nbf, ["Nbf"] = nbf, ["exp"] = exp, ["Exp"] = exp, ["iat"] = claims["iat"]!.GetValue<long>(),
            });
        });

        const string Acc = Base + "/api/v1/account";

        app.MapPost(Acc + "/verify-login-phone", async (HttpContext ctx) =>
        {
            var b = await Body.ReadAsync(ctx.Request);
            if (Store.NormalizePhone(b.S("Phone")) == null) return Api.Bad("Format nomor telepon tidak valid.", "phone");
            lock (store.Gate) return store.AccountByPhone(b.S("Phone")) != null ? Api.Done() : Api.Bad("Nomor telepon belum terdaftar. Silakan daftar terlebih dahulu.", "phone");
        });

        app.MapPost(Acc + "/verify-phone", async (HttpContext ctx) =>
        {
            var b = await Body.ReadAsync(ctx.Request);
            if (Store.NormalizePhone(b.S("Phone")) == null) return Api.Bad("Format nomor telepon tidak valid.", "phone");
            lock (store.Gate) return store.AccountByPhone(b.S("Phone")) == null ? Api.Done() : Api.Bad("Nomor telepon sudah terdaftar.", "phone");
        });

        app.MapPost(Acc + "/verify-unregistered-device", async (HttpContext ctx) =>
        {
            var b = await Body.ReadAsync(ctx.Request);
            string phone = Store.NormalizePhone(b.S("Phone"));
            if (phone == null) return Api.Bad("Format nomor telepon tidak valid.", "phone");
            lock (store.Gate)
            {
                if (store.AccountByPhone(phone) != null) return Api.Bad("Nomor telepon sudah terdaftar.", "phone");
                var otp = auth.SendOtp(phone, b.S("ActionType"), b.S("AppHash"));
                return Results.Json(new { otp.Sid, otp.Hash });
            }
        });

        app.MapPost(Acc + "/verify-device", async (HttpContext ctx) =>
        {
            var b = await Body.ReadAsync(ctx.Request);
            string phone = Store.NormalizePhone(b.S("Phone"));
            if (phone == null) return Api.Bad("Format nomor telepon tidak valid.", "phone");
            lock (store.Gate)
            {
                if (store.AccountByPhone(phone) == null) return Api.Bad("Nomor telepon belum terdaftar.", "phone");
                var otp = auth.SendOtp(phone, b.S("ActionType"), b.S("AppHash"));
                return Results.Json(new { otp.Sid, otp.Hash });
            }
        });

        app.MapPost(Acc + "/register", async (HttpContext ctx) =>
        {
            var b = await Body.ReadAsync(ctx.Request);
            string phone = Store.NormalizePhone(b.S("Phone"));
            if (phone == null) return Api.Bad("Format nomor telepon tidak valid.", "phone");
            if (string.IsNullOrWhiteSpace(b.S("FirstName"))) return Api.Bad("Nama depan harus diisi.", "firstname");
            if (!IsPin(b.S("Pin"))) return Api.Bad("PIN harus 6 digit angka.", "pin");
            lock (store.Gate)
            {
                if (store.AccountByPhone(phone) != null) return Api.Bad("Nomor telepon sudah terdaftar.", "phone");
                string error = auth.CheckOtp(b.S("Sid"), b.S("Hash"), phone, b.S("Otp"));
                if (error != null) return Api.Bad(error, "otp");
                var a = new Account { Phone = phone, FirstName = b.S("FirstName").Trim(), Surname = (b.S("Surname") ?? "").Trim(), Role = "tp" };
                a.SetPin(b.S("Pin"));
                store.Accounts.Add(a);
                store.WalletOf(a.Id, "syriria");
            }
            return Api.Done();
        });

        app.MapPost(Acc + "/forget-pin", async (HttpContext ctx) =>
        {
            var b = await Body.ReadAsync(ctx.Request);
            string phone = Store.NormalizePhone(b.S("Phone"));
            if (!IsPin(b.S("NewPin"))) return Api.Bad("PIN harus 6 digit angka.", "pin");
            lock (store.Gate)
            {
                var a = store.AccountByPhone(phone);
                if (a == null) return Api.Bad("Nomor telepon belum terdaftar.", "phone");
                string error = auth.CheckOtp(b.S("Sid"), b.S("Hash"), phone, b.S("Token"));
                if (error != null) return Api.Bad(error, "otp");
                a.SetPin(b.S("NewPin"));
            }
            return Api.Done();
        });

        app.MapPost(Acc + "/change-pin", async (HttpContext ctx) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            var b = await Body.ReadAsync(ctx.Request);
            lock (store.Gate)
            {
                if (Store.NormalizePhone(b.S("Phone")) != a.Phone) return Api.Bad("Nomor telepon tidak sesuai dengan akun.", "phone");
                if (!a.CheckPin(b.S("OldPin"))) return Api.Bad("PIN lama salah.", "oldpin");
                string newPin = b.S("NewPin") ?? b.S("ConfirmPin");
                if (!IsPin(newPin)) return Api.Bad("PIN baru harus 6 digit angka.", "newpin");
                string error = auth.CheckOtp(b.S("Sid"), b.S("Hash"), a.Phone, b.S("Token"));
                if (error != null) return Api.Bad(error, "otp");
                a.SetPin(newPin);
            }
            return Api.Done();
        });

        app.MapPost(Acc + "/upgrade", async (HttpContext ctx) =>
        {
            var a = ctx.Caller();
            if (a == null) return Results.Unauthorized();
            var b = await Body.ReadAsync(ctx.Request);
            string role = b.S("Role");
            if (!UpgradeRoles.Contains(role)) return Api.Bad("Jenis mitra tidak dikenal.", "role");
            if (string.IsNullOrWhiteSpace(b.S("ICNumber")) || b.S("ICNumber").Length != 16 || !b.S("ICNumber").All(char.IsDigit))
                return Api.Bad("Nomor KTP harus 16 digit.", "icnumber");
            if (b.Obj("ICAttachment").Get("DataArray") == null) return Api.Bad("Foto KTP harus dilampirkan.", "icattachment");
            if (string.IsNullOrWhiteSpace(b.S("Address"))) return Api.Bad("Alamat harus diisi.", "address");
            if (role == "mcanonymous" && string.IsNullOrWhiteSpace(b.S("VehicleNo"))) return Api.Bad("Nomor kendaraan harus diisi.", "vehicleno");
            lock (store.Gate)
            {
                if (a.Role != "tp") return Api.Bad("Akun Anda sudah terdaftar sebagai mitra.", "role");
                a.Role = role;
                a.Email = b.S("Email") ?? a.Email;
                a.ICNumber = b.S("ICNumber");
                a.LabelLocation = b.S("LabelLocation");
                a.Address = b.S("Address");
                a.Latitude = b.F("Latitude");
                a.Longitude = b.F("Longitude");
                a.VehicleNo = b.S("VehicleNo");
                a.AreaLevel3 = MiscEndpoints.Nearest(store, a.Latitude, a.Longitude).AreaLevel3;
            }
            return Api.Done();
        });

        app.MapPost(Acc + "/verify-email", async (HttpContext ctx) =>
        {
            var b = await Body.ReadAsync(ctx.Request);
            string email = b.S("Email") ?? "";
            if (!System.Net.Mail.MailAddress.TryCreate(email, out _)) return Api.Bad("Format email tidak valid.", "email");
            lock (store.Gate)
                return store.Accounts.Any(x => string.Equals(x.Email, email, StringComparison.OrdinalIgnoreCase) && x.Id != ctx.Caller()?.Id)
                    ? Api.Bad("Email sudah digunakan.", "email") : Api.Done();
        });

        app.MapPost(Base + "/api/v1/users/query", async (HttpContext ctx) =>
        {
            if (ctx.Caller() == null) return Results.Unauthorized();
            var b = await Body.ReadAsync(ctx.Request);
            var ids = b.Strings("UserIds");
            lock (store.Gate)
                return Results.Json(store.Accounts.Where(x => ids.Contains(x.Id)).Select(x => new
                {
                    x.Id, Name = x.FullName, x.FullName, x.FirstName, x.Surname, UserName = x.Phone, PhoneNumber = x.Phone, x.Email, Roles = x.Role,
                    x.LabelLocation, x.Address,
                }).ToList());
        });
    }
}
