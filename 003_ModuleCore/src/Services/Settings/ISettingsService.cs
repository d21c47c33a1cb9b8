/*
 * Contract for persisted values. The token expiry and not-before values are kept as strings, and
 * AuthData and Menu are kept as typed objects. ClientId and ClientSecret are settable, so stored
 * values can replace the defaults.
 */
using System.Collections.Generic;
using Module.Core.Models.User;

namespace Module.Core.Services.Settings
{
    /// <summary>
    /// Values the app keeps on the phone between runs: the session, client credentials, menus and
    /// device settings.
    /// </summary>
    public interface ISettingsService
    {
        string AuthAccessToken { get; set; }
        string AuthRefreshToken { get; set; }
        string AuthIdToken { get; set; }
        string AuthAccessTokenExp { get; set; }
        string AuthAccessTokenNbf { get; set; }
        UserInfo AuthData { get; set; }
        string ClientId { get; set; }
        string ClientSecret { get; set; }
        /// <summary>
        /// Set true only after a hub connection starts. SignalRService checks it together with the
        /// live connection and the token before skipping a reconnect.
        /// </summary>
        bool IsSignalRInitialized { get; set; }
        bool AllowGpsLocation { get; set; }
        string GoogleMapsKey { get; set; }
        string LastKnownCity { get; set; }
        bool IsDorvenorTNCDisagree { get; set; }
        Dictionary<string, IEnumerable<Models.Menu.Menu>> Menu { get; set; }
        List<string> NotificationSubscriptionTags { get; set; }
        /// <summary>
        /// Written by CustomNavigationView when the push service reports a new token.
        /// </summary>
        string DeviceToken { get; set; }
        string ListenConnectionString { get; set; }
    }
}
