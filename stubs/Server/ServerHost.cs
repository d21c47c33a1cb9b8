// Stands in for the app's backend: builds the web host (also used in-process by tests), and the
// small helpers every endpoint uses to read command bodies and answer.
using System.Globalization;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.SignalR;

namespace Syriria.Server;

public sealed class RunningServer : IAsyncDisposable
{
    private readonly WebApplication _app;
    internal RunningServer(WebApplication app, string baseUrl) { _app = app; BaseUrl = baseUrl; }

    /// <summary>For example http://127.0.0.1:49152; the value to give SYRIRIA_BASE_ENDPOINT.</summary>
    public string BaseUrl { get; }
    public Store Store => _app.Services.GetRequiredService<Store>();

    /// <summary>Stops the server; a cancelled token cuts open connections at once instead of letting them finish.</summary>
    public async Task StopAsync(CancellationToken cancellationToken = default)
    {
        await _app.StopAsync(cancellationToken);
        await _app.DisposeAsync();
    }

    public async ValueTask DisposeAsync() => await StopAsync();
}

public static class ServerHost
{
    public const string DefaultUrl = "http://127.0.0.1:5000";

    /// <summary>Starts the server on 127.0.0.1:port (0 picks a free port) and gives back its base URL and stop handle.</summary>
    public static async Task<RunningServer> StartAsync(int port = 0)
    {
        var app = Build(new[] { "--urls", $"http://127.0.0.1:{port}", "--Logging:LogLevel:Default=Warning" });
        await app.StartAsync();
        var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        return new RunningServer(app, address.Replace("localhost", "127.0.0.1").TrimEnd('/'));
    }

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args,
            ApplicationName = typeof(ServerHost).Assembly.GetName().Name,
            ContentRootPath = AppContext.BaseDirectory,
        });
        if (string.IsNullOrEmpty(builder.Configuration["urls"]))
        {
            builder.WebHost.UseUrls(DefaultUrl);
        }
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
        builder.Services.AddSignalR();
        builder.Services.AddSingleton<Store>();
        builder.Services.AddSingleton<Auth>();
        builder.Services.AddSingleton<Notifier>();

        var app = builder.Build();
        app.MapHub<NotificationHub>("/hub/notificationhub");
        IdentityEndpoints.Map(app);
        WalletEndpoints.Map(app);
        BillerEndpoints.Map(app);
        OrderingEndpoints.Map(app);
        MiscEndpoints.Map(app);
        return app;
    }
}

/// <summary>A command body read as JSON whatever its content type (the app sends text/plain), with case-insensitive names.</summary>
public sealed class Body
{
    private readonly JsonElement _e;
    public Body(JsonElement e) { _e = e; }

    public static async Task<Body> ReadAsync(HttpRequest request)
    {
        using var reader = new StreamReader(request.Body, Encoding.UTF8);
        string text = await reader.ReadToEndAsync();
        try { return new Body(string.IsNullOrWhiteSpace(text) ? default : JsonDocument.Parse(text).RootElement.Clone()); }
        catch (JsonException) { return new Body(default); }
    }

    public JsonElement? Get(string name)
    {
        if (_e.ValueKind != JsonValueKind.Object) return null;
        foreach (var p in _e.EnumerateObject())
            if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase) && p.Value.ValueKind != JsonValueKind.Null) return p.Value;
        return null;
    }

    public string S(string name) => Get(name) is { } v ? (v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText()) : null;
    public decimal D(string name) => Get(name) is { } v ? (v.ValueKind == JsonValueKind.Number ? v.GetDecimal() : decimal.TryParse(v.GetString(), NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : 0) : 0;
    public double F(string name) => (double)D(name);
    public int I(string name) => (int)D(name);
    public bool B(string name) => Get(name) is { } v && (v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.String && bool.TryParse(v.GetString(), out var b) && b));
    public IEnumerable<Body> List(string name) => Get(name) is { ValueKind: JsonValueKind.Array } v ? v.EnumerateArray().Select(x => new Body(x)).ToList() : new List<Body>();
    public Body Obj(string name) => new(Get(name) ?? default);
    public string[] Strings(string name) => Get(name) is { ValueKind: JsonValueKind.Array } v ? v.EnumerateArray().Select(x => x.ValueKind == JsonValueKind.String ? x.GetString() : x.GetRawText()).ToArray() : Array.Empty<string>();
}

public static class Api
{
    /// <summary>A rejected command: 400 with a ValidationViewModel body.</summary>
    public static IResult Bad(string message, string key = "") => Results.Json(new { Key = key, Message = message }, statusCode: 400);

    /// <summary>A command done with nothing to report: 200 with an empty body, which the app reads as null.</summary>
    public static IResult Done() => Results.Text("", "application/json");

    public static Account Caller(this HttpContext ctx)
    {
        string header = ctx.Request.Headers.Authorization.ToString();
        if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return null;
        return ctx.RequestServices.GetRequiredService<Auth>().UserOfAccessToken(header[7..].Trim());
    }

    /// <summary>A posted HTML form, also when it comes without the form content type.</summary>
    public static async Task<Dictionary<string, string>> FormAsync(HttpRequest request)
    {
        if (request.HasFormContentType)
            return (await request.ReadFormAsync()).ToDictionary(x => x.Key, x => x.Value.ToString());
        using var reader = new StreamReader(request.Body, Encoding.UTF8);
        var form = System.Web.HttpUtility.ParseQueryString(await reader.ReadToEndAsync());
        return form.AllKeys.Where(k => k != null).ToDictionary(k => k, k => form[k]);
    }

    public static string Money(decimal d) => d.ToString("0", CultureInfo.InvariantCulture);
}

/// <summary>The app's SignalR hub. A client connects with its access token and then receives the events meant for its user.</summary>
public class NotificationHub : Hub
{
    private readonly Auth _auth;
    public NotificationHub(Auth auth) { _auth = auth; }

    public override async Task OnConnectedAsync()
    {
        var http = Context.GetHttpContext();
        string token = http?.Request.Query["access_token"].ToString();
        if (string.IsNullOrEmpty(token))
        {
            string header = http?.Request.Headers.Authorization.ToString() ?? "";
            if (header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) token = header[7..].Trim();
        }
        var user = _auth.UserOfAccessToken(token);
        if (user == null)
        {
            Context.Abort();
            return;
        }
        await Groups.AddToGroupAsync(Context.ConnectionId, user.Id);
        await base.OnConnectedAsync();
    }
}

/// <summary>
/// Sends an integration event to every connection of a user, as one argument holding the event as JSON text.
/// Hub methods: PaymentSucceeded (payer) and OrderCompleted (seller) carry PaymentSucceededIntegrationEvent,
/// SchedulePickupValidateSuccess carries SchedulePickupValidateSuccessIntegrationEvent, Success carries
/// SubscriptionPaymentSucceedIntegrationEvent, Error carries PaymentRequestCancelledIntegrationEvent or
/// SubscriptionPaymentFailedIntegrationEvent (both with Message).
/// </summary>
public class Notifier
{
    private readonly IHubContext<NotificationHub> _hub;
    public Notifier(IHubContext<NotificationHub> hub) { _hub = hub; }

    public void Send(string userId, string eventName, object payload, int delayMs = 300)
    {
        if (string.IsNullOrEmpty(userId)) return;
        string json = JsonSerializer.Serialize(payload);
        _ = Task.Run(async () =>
        {
            await Task.Delay(delayMs);
            await _hub.Clients.Group(userId).SendAsync(eventName, json);
        });
    }
}
