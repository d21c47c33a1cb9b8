/*
 * Every property reads Xamarin.Essentials Preferences on each access, and nothing is cached in
 * memory. Strings and bools go straight into Preferences, with a default returned when the key is
 * absent. AuthData, Menu and NotificationSubscriptionTags pass through GetObject and SetObject,
 * which store JSON text and read a missing or empty entry as null. The Menu getter also rebuilds
 * each item's payload from JToken into its declared type.
 */
using System.Collections.Generic;
using System.Linq;
using Module.Core.Models.User;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;

namespace Module.Core.Services.Settings
{
    /// <summary>
    /// Keeps the settings in the phone's preferences. Objects and lists are stored as JSON text.
    /// </summary>
    public class SettingsService : ISettingsService
    {
        #region Setting Constants
        /// <summary>
        /// These strings are the keys stored on the phone. Renaming one makes existing installs
        /// read the default instead of the saved value.
        /// </summary>
        private const string AccessToken = "access_token";
        private const string RefreshToken = "refresh_token";
        private const string IdToken = "id_token";
        private const string AccessTokenExp = "access_token_exp";
        private const string AccessTokenNbf = "access_token_nbf";
        private const string IdAuthData = "auth_data";
        private const string IdClientId = "client_id";
        private const string IdClientSecret = "client_secret";
        private const string IdSignalRInitialized = "signalr_initialized";
        private const string IdAllowGpsLocation = "allow_gps_location";
        private const string IdGoogleMapsKey = "google_maps_key";
        private const string IdLastKnownCity = "last_known_city";
        private const string IdDorvenorTNCDisagree = "dorvenor_tnc_disagree";
        private const string IdMenu = "menu";
        private const string IdNotificationSubscriptionTags = "notification_subscription_tags";
        private const string IdDeviceToken = "device_token";
        private const string IdListenConnectionString = "listen_connection_string";

        // GPS is on unless the user turns it off; the map, price and payment screens need it.
        private readonly bool AllowGpsLocationDefault = true;
        #endregion

        #region Settings Properties
        public string AuthAccessToken
        {
            get => Preferences.Get(AccessToken, string.Empty);
            set => Preferences.Set(AccessToken, value);
        }

        public string AuthRefreshToken
        {
            get => Preferences.Get(RefreshToken, string.Empty);
            set => Preferences.Set(RefreshToken, value);
        }

        public string AuthIdToken
        {
            get => Preferences.Get(IdToken, string.Empty);
            set => Preferences.Set(IdToken, value);
        }

        public string AuthAccessTokenExp
        {
            get => Preferences.Get(AccessTokenExp, string.Empty);
            set => Preferences.Set(AccessTokenExp, value);
        }

        public string AuthAccessTokenNbf
        {
            get => Preferences.Get(AccessTokenNbf, string.Empty);
            set => Preferences.Set(AccessTokenNbf, value);
        }

        public UserInfo AuthData
        {
            get => GetObject<UserInfo>(IdAuthData);
            set => SetObject(IdAuthData, value);
        }

        public string ClientId
        {
            // Until a client id is stored, the value from GlobalSetting is returned. Once one is
            // set, the stored value wins even if GlobalSetting changes.
            get => Preferences.Get(IdClientId, GlobalSetting.Instance.ClientId);
            set => Preferences.Set(IdClientId, value);
        }

        public string ClientSecret
        {
            // Same fallback as ClientId: GlobalSetting supplies the secret until one is stored.
            get => Preferences.Get(IdClientSecret, GlobalSetting.Instance.ClientSecret);
            set => Preferences.Set(IdClientSecret, value);
        }

        public bool IsSignalRInitialized
        {
            get => Preferences.Get(IdSignalRInitialized, false);
            set => Preferences.Set(IdSignalRInitialized, value);
        }

        public bool AllowGpsLocation
        {
            // When the user has never chosen, this reads true through AllowGpsLocationDefault.
            get => Preferences.Get(IdAllowGpsLocation, AllowGpsLocationDefault);
            set => Preferences.Set(IdAllowGpsLocation, value);
        }

        public string GoogleMapsKey
        {
            get => Preferences.Get(IdGoogleMapsKey, string.Empty);
            set => Preferences.Set(IdGoogleMapsKey, value);
        }

        public string LastKnownCity
        {
            get => Preferences.Get(IdLastKnownCity, string.Empty);
            set => Preferences.Set(IdLastKnownCity, value);
        }

        public bool IsDorvenorTNCDisagree
        {
            get => Preferences.Get(IdDorvenorTNCDisagree, false);
            set => Preferences.Set(IdDorvenorTNCDisagree, value);
        }

        /// <summary>
        /// Each entry's MenuData.Data comes back from JSON as the type named by its DataType.
        /// </summary>
        public Dictionary<string, IEnumerable<Models.Menu.Menu>> Menu
        {
            get
            {
                // Read as List values so each entry can be walked and then cast back to
                // IEnumerable below.
                var menu = GetObject<Dictionary<string, List<Models.Menu.Menu>>>(IdMenu);
                // When no menu is stored, the result is null, not an empty dictionary.
                if (menu == null)
                {
                    return null;
                }

                // Flattens the menus under every key and skips the items that have no MenuData.
                foreach (var item in menu.Values.SelectMany(x => x).Where(x => x.MenuData != null))
                {
                    // Only payloads still held as a JToken are converted, so an item already
                    // holding a typed object is left alone.
                    if (item.MenuData.Data is JToken token)
                    {
                        // With a DataType the payload becomes that type; without one it falls back
                        // to a plain object conversion.
                        item.MenuData.Data = item.MenuData.DataType != null ? token.ToObject(item.MenuData.DataType) : token.ToObject<object>();
                    }
                }

                // A new dictionary is built on each read. Editing the returned menus changes
                // nothing stored until the dictionary is assigned back.
                return menu.ToDictionary(x => x.Key, x => (IEnumerable<Models.Menu.Menu>)x.Value);
            }
            set => SetObject(IdMenu, value);
        }

        public List<string> NotificationSubscriptionTags
        {
            // A missing entry gives a new empty list. Adding to it is lost unless the list is
            // assigned back to this property.
            get => GetObject<List<string>>(IdNotificationSubscriptionTags) ?? new List<string>();
            set => SetObject(IdNotificationSubscriptionTags, value);
        }

        public string DeviceToken
        {
            get => Preferences.Get(IdDeviceToken, string.Empty);
            set => Preferences.Set(IdDeviceToken, value);
        }

        public string ListenConnectionString
        {
            get => Preferences.Get(IdListenConnectionString, string.Empty);
            set => Preferences.Set(IdListenConnectionString, value);
        }
        #endregion

        #region Private Methods
        private T GetObject<T>(string key) where T : class
        {
            // The null default lets a missing key be told apart from stored text.
            var json = Preferences.Get(key, (string)null);
            // For example, a missing tags key gives null, and stored "[]" gives an empty list.
            return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<T>(json);
        }

        private void SetObject(string key, object value)
        {
            // A null value stores no JSON, so GetObject reads it back as null through its empty
            // check.
            Preferences.Set(key, value == null ? null : JsonConvert.SerializeObject(value));
        }
        #endregion
    }
}
