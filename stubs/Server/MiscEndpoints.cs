// Stands in for the app's news and location services, the Google Maps web API calls the app makes
// (reverse/forward geocoding, place autocomplete and details, over a small list of places around
// Jakarta) and the SMS gateway's outbox.
using System.Globalization;
using System.Net;

namespace Syriria.Server;

/// <summary>
/// Answers geocoding, autocomplete and place details from the Store.Places list. It picks the
/// closest place by great-circle distance (DistanceKm, with an Earth radius of 6371 km) or the
/// first text match across name, street and area names. The partner location lists give signed-in
/// callers the accounts whose role is mpverified or mcpverified and that have an address. The
/// outbox lists stored SMS for a normalized phone, or every message when the phone does not
/// normalize.
/// </summary>
public static class MiscEndpoints
{
    public static double DistanceKm(double lat1, double lng1, double lat2, double lng2)
    {
        double r(double d) => d * Math.PI / 180;
        double a = Math.Pow(Math.Sin(r(lat2 - lat1) / 2), 2) + Math.Cos(r(lat1)) * Math.Cos(r(lat2)) * Math.Pow(Math.Sin(r(lng2 - lng1) / 2), 2);
        return 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
    }

    public static Place Nearest(Store store, double lat, double lng) => store.Places.OrderBy(p => DistanceKm(lat, lng, p.Lat, p.Lng)).First();

    private static object Component(string name, params string[] types) => new { long_name = name, short_name = name, types };

    /// <summary>Google's geocoding results for a place, finest first: street address, then kelurahan, kecamatan, city, province.</summary>
    private static IEnumerable<object> Results(Place p, double lat, double lng)
    {
        var country = Component("Indonesia", "country", "political");
        var l1 = Component(p.AreaLevel1, "administrative_area_level_1", "political");
        var l2 = Component(p.AreaLevel2, "administrative_area_level_2", "political");
        var l3 = Component(p.AreaLevel3, "administrative_area_level_3", "political");
        var l4 = Component(p.AreaLevel4, "administrative_area_level_4", "political");
        object Geometry(double la, double ln) => new { location = new { lat = la, lng = ln }, location_type = "APPROXIMATE" };
        yield return new
        {
            address_components = new[] { Component(p.Street, "route"), l4, l3, l2, l1, country, Component(p.PostalCode, "postal_code") },
            formatted_address = p.FormattedAddress, geometry = Geometry(lat, lng), place_id = p.Id, types = new[] { "street_address" },
        };
        yield return new { address_components = new[] { l4, l3, l2, l1, country }, formatted_address = $"{p.AreaLevel4}, Kec. {p.AreaLevel3}, {p.AreaLevel2}, {p.AreaLevel1}, Indonesia",
                           geometry = Geometry(p.Lat, p.Lng), place_id = p.Id + "-l4", types = new[] { "administrative_area_level_4", "political" } };
        yield return new { address_components = new[] { l3, l2, l1, country }, formatted_address = $"Kec. {p.AreaLevel3}, {p.AreaLevel2}, {p.AreaLevel1}, Indonesia",
                           geometry = Geometry(p.Lat, p.Lng), place_id = p.Id + "-l3", types = new[] { "administrative_area_level_3", "political" } };
        yield return new { address_components = new[] { l2, l1, country }, formatted_address = $"{p.AreaLevel2}, {p.AreaLevel1}, Indonesia",
                           geometry = Geometry(p.Lat, p.Lng), place_id = p.Id + "-l2", types = new[] { "administrative_area_level_2", "political" } };
        yield return new { address_components = new[] { l1, country }, formatted_address = $"{p.AreaLevel1}, Indonesia",
                           geometry = Geometry(p.Lat, p.Lng), place_id = p.Id + "-l1", types = new[] { "administrative_area_level_1", "political" } };
    }

    private static bool TryCoordinates(string latlng, out double lat, out double lng)
    {
        lat = lng = 0;
        var parts = (latlng ?? "").Split(',');
        return parts.Length == 2
            && double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
            && double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out lng);
    }

    private static bool Matches(Place p, string text) =>
        new[] { p.Name, p.Street, p.AreaLevel4, p.AreaLevel3, p.AreaLevel2, p.AreaLevel1 }.Any(x => x.Contains(text, StringComparison.OrdinalIgnoreCase));

    public static void Map(WebApplication app)
    {
        var store = app.Services.GetRequiredService<Store>();

        // News
        app.MapGet("/news/api/v1/news", (HttpContext ctx) =>
        {
            string origin = $"{ctx.Request.Scheme}://{ctx.Request.Host}";
            return Microsoft.AspNetCore.Http.Results.Json(store.News.OrderByDescending(n => n.PublishedDate).Select(n => new
            {
                n.Id, n.Title, n.Description, n.ImageUrl, Url = $"{origin}/news/{n.Id}", n.PublishedDate,
            }).ToList());
        });
        app.MapGet("/news/{id:int}", (int id) =>
        {
            var n = store.News.FirstOrDefault(x => x.Id == id);
            return n == null ? Microsoft.AspNetCore.Http.Results.NotFound()
                : Microsoft.AspNetCore.Http.Results.Content($"<html><head><meta charset='utf-8'><title>{WebUtility.HtmlEncode(n.Title)}</title></head><body><h1>{WebUtility.HtmlEncode(n.Title)}</h1><p>{WebUtility.HtmlEncode(n.Body)}</p></body></html>", "text/html; charset=utf-8");
        });

        // Partner locations: material partners (mp, waste banks) and collection points (mcp, factories).
        IResult Partners(HttpContext ctx, string role)
        {
            if (ctx.Caller() == null) return Microsoft.AspNetCore.Http.Results.Unauthorized();
            lock (store.Gate)
                return Microsoft.AspNetCore.Http.Results.Json(store.Accounts.Where(a => a.Role == role && a.Address != null)
                    .Select(a => new { Id = a.Id, Label = a.LabelLocation ?? a.FullName, a.Address, a.Latitude, a.Longitude, Phone = a.Phone }).ToList());
        }
        app.MapGet("/locations/api/v1/mcp", (HttpContext ctx) => Partners(ctx, "mcpverified"));
        app.MapGet("/locations/api/v1/mp", (HttpContext ctx) => Partners(ctx, "mpverified"));

        // Google Maps web API
        app.MapGet("/maps/api/geocode/json", (HttpContext ctx) =>
        {
            // No key parameter is read here, whereas Google's geocoding web service answers
            // REQUEST_DENIED without a valid key.
            var q = ctx.Request.Query;
            if (!string.IsNullOrEmpty(q["latlng"]))
            {
                if (!TryCoordinates(q["latlng"], out var lat, out var lng)) return Microsoft.AspNetCore.Http.Results.Json(new { results = Array.Empty<object>(), status = "INVALID_REQUEST" });
                // Coordinates always resolve to the nearest listed place, however far away it is,
                // so this never answers ZERO_RESULTS, unlike Google for points with no known
                // address. Only the first result keeps the requested coordinates; the area-level
                // results use the place's own position.
                return Microsoft.AspNetCore.Http.Results.Json(new { results = Results(Nearest(store, lat, lng), lat, lng).ToList(), status = "OK" });
            }
            string address = q["address"].ToString().Trim();
            var found = store.Places.Where(p => address.Length > 0 && Matches(p, address)).ToList();
            return Microsoft.AspNetCore.Http.Results.Json(found.Count == 0
                ? new { results = new List<object>(), status = "ZERO_RESULTS" }
                : new { results = Results(found[0], found[0].Lat, found[0].Lng).ToList(), status = "OK" });
        });

        app.MapGet("/maps/api/place/autocomplete/json", (HttpContext ctx) =>
        {
            var q = ctx.Request.Query;
            string input = q["input"].ToString().Trim();
            if (input.Length == 0) return Microsoft.AspNetCore.Http.Results.Json(new { predictions = Array.Empty<object>(), status = "INVALID_REQUEST" });
            bool near = TryCoordinates(q["location"], out var lat, out var lng) && !(lat == 0 && lng == 0);
            var found = store.Places.Where(p => Matches(p, input))
                .OrderBy(p => p.Name.StartsWith(input, StringComparison.OrdinalIgnoreCase) ? 0 : 1)
                .ThenBy(p => near ? DistanceKm(lat, lng, p.Lat, p.Lng) : 0).Take(5)
                .Select(p => new
                {
                    description = $"{p.Name}, {p.Street}, {p.AreaLevel3}, {p.AreaLevel2}", place_id = p.Id, reference = p.Id,
                    structured_formatting = new { main_text = p.Name, secondary_text = $"{p.Street}, {p.AreaLevel3}, {p.AreaLevel2}" },
                    types = new[] { "establishment", "point_of_interest" },
                }).ToList();
            return Microsoft.AspNetCore.Http.Results.Json(new { predictions = found, status = found.Count == 0 ? "ZERO_RESULTS" : "OK" });
        });

        app.MapGet("/maps/api/place/details/json", (HttpContext ctx) =>
        {
            var p = store.Places.FirstOrDefault(x => x.Id == ctx.Request.Query["place_id"].ToString());
            if (p == null) return Microsoft.AspNetCore.Http.Results.Json(new { status = "NOT_FOUND" });
            var address = new[]
            {
                Component(p.Street, "route"), Component(p.AreaLevel4, "administrative_area_level_4", "political"), Component(p.AreaLevel3, "administrative_area_level_3", "political"),
                Component(p.AreaLevel2, "administrative_area_level_2", "political"), Component(p.AreaLevel1, "administrative_area_level_1", "political"),
                Component("Indonesia", "country", "political"), Component(p.PostalCode, "postal_code"),
            };
            return Microsoft.AspNetCore.Http.Results.Json(new
            {
                result = new { name = p.Name, place_id = p.Id, formatted_address = p.FormattedAddress, address_components = address,
                               geometry = new { location = new { lat = p.Lat, lng = p.Lng } }, types = new[] { "establishment" } },
                status = "OK",
            });
        });

        // SMS gateway outbox: the messages sent to a phone, newest first.
        app.MapGet("/sms/outbox", (string phone) =>
        {
            string p = Store.NormalizePhone(phone);
            lock (store.Gate)
                return Microsoft.AspNetCore.Http.Results.Json(store.SmsOutbox.Where(m => p == null || m.Phone == p).OrderByDescending(m => m.SentAt)
                    .Select(m => new { Phone = m.Phone, Message = m.Message, SentAt = m.SentAt }).ToList());
        });
    }
}
