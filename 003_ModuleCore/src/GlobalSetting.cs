using System;

namespace Module.Core
{
    /// <summary>
    /// Every backend address the app calls. All of them derive from one base address, read from the
    /// setting SYRIRIA_BASE_ENDPOINT (default http://127.0.0.1:5000), so one setting moves the app
    /// to another server.
    /// </summary>
    public class GlobalSetting
    {
        public const string BaseEndpointSetting = "SYRIRIA_BASE_ENDPOINT";
        public const string DefaultBaseEndpoint = "http://127.0.0.1:5000";

        /// <summary>
        /// Template registered with the notification hub; FirebaseService reads the data keys
        /// "title" and "message".
        /// </summary>
        public const string FCMTemplateBody = "{\"data\":{\"title\":\"$(title)\",\"message\":\"$(message)\"}}";
        public const string NotificationChannelName = "SyririaNotificationChannel";

        private static readonly GlobalSetting _instance = new GlobalSetting();

        public static GlobalSetting Instance => _instance;

        public string ClientId => "tpxamarin";
        public string ClientSecret => "secret";

        /// <summary>
        /// Read from the setting on each use, so a server started later on another port is still
        /// reached.
        /// </summary>
        public string BaseEndpoint
        {
            get
            {
                string setting = Environment.GetEnvironmentVariable(BaseEndpointSetting);
                return (string.IsNullOrWhiteSpace(setting) ? DefaultBaseEndpoint : setting).TrimEnd('/');
            }
        }

        // Identity server
        public string BaseIdentityEndpoint => $"{BaseEndpoint}/identity";
        public string AuthorizeEndpoint => $"{BaseIdentityEndpoint}/connect/authorize";
        public string TokenEndpoint => $"{BaseIdentityEndpoint}/connect/token";
        public string UserInfoEndpoint => $"{BaseIdentityEndpoint}/connect/userinfo";
        public string LogoutEndpoint => $"{BaseIdentityEndpoint}/connect/endsession";
        public string LoginReturnUrl => $"{BaseIdentityEndpoint}/account/login?ReturnUrl=";
        public string LogoutCallback => $"{BaseIdentityEndpoint}/account/loggedout";
        public string Callback => "syriria://callback";

        // Services
        public string BaseWalletEndpoint => $"{BaseEndpoint}/wallet";
        public string WalletEndpoint => $"{BaseEndpoint}/wallet";
        public string BaseOrderingEndpoint => $"{BaseEndpoint}/ordering";
        public string CatalogEndpoint => $"{BaseEndpoint}/catalog";
        public string NewsEndpoint => $"{BaseEndpoint}/news/api/v1/news";
        public string MCPLocationsEndpoint => $"{BaseEndpoint}/locations/api/v1/mcp";
        public string MPLocationsEndpoint => $"{BaseEndpoint}/locations/api/v1/mp";
        public string SignalRHubEndpoint => $"{BaseEndpoint}/hub/notificationhub";

        // Google Maps web API (geocode, place autocomplete, place details)
        public string GoogleMapsApiEndpoint => $"{BaseEndpoint}/maps/api";
        public string GoogleGeocodeEndpoint => $"{GoogleMapsApiEndpoint}/geocode/json";
        public string GooglePlaceAutocompleteEndpoint => $"{GoogleMapsApiEndpoint}/place/autocomplete/json";
        public string GooglePlaceDetailsEndpoint => $"{GoogleMapsApiEndpoint}/place/details/json";
    }
}
