/*
 * Fetches the signed-in user's profile and renews the stored access token. CheckAccessToken reads
 * the stored expiry and, when it is near, calls GetRefreshTokenAsync. That method posts an OAuth
 * 2.0 refresh-token grant and writes the returned access and refresh tokens back into settings.
 */
namespace Module.Core.Services.User
{
    using System;
    using System.Threading.Tasks;
    using Module.Core.Helpers;
    using Module.Core.Models.Token;
    using Module.Core.Models.User;
    using Module.Core.Services.RequestProvider;
    using Module.Core.Services.Settings;

    public class UserService : IUserService
    {
        #region Private members
        private readonly IRequestProvider _requestProvider;
        private readonly ISettingsService _settings;
        #endregion Private members

        #region Constructors
        public UserService(IRequestProvider requestProvider, ISettingsService settings)
        {
            _settings = settings;
            _requestProvider = requestProvider;
        }
        #endregion Constructors


        #region IUserService members
        public async Task<UserInfo> GetUserInfoAsync(string authToken)
        {
            string UserInfoUrl = UriHelper.CombineUri(GlobalSetting.Instance.UserInfoEndpoint);
            return await _requestProvider.GetAsync<UserInfo>(UserInfoUrl, authToken);
        }

        public async Task<UserToken> GetRefreshTokenAsync()
        {
            // Form body for the refresh grant; it needs a refresh token already saved in settings
            // by an earlier sign-in.
            var parameters = $"grant_type=refresh_token&" +
                               $"client_id={GlobalSetting.Instance.ClientId}&" +
                               $"client_secret={GlobalSetting.Instance.ClientSecret}&" +
                               $"refresh_token={_settings.AuthRefreshToken}";

            UserToken result = await _requestProvider.PostAsync<UserToken>(GlobalSetting.Instance.TokenEndpoint, parameters,
                                                                                            _settings.ClientId, _settings.ClientSecret);
            return result;
        }
        private DateTimeOffset ToDateTimeOffsetFromEpoch(long intDate)
        {
            // Converts Unix seconds to UTC: 60 becomes 600,000,000 ticks, one minute past the
            // epoch.
            var ticks = intDate * TimeSpan.TicksPerSecond;
            return new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero).AddTicks(ticks);
        }

        public async Task<bool> CheckAccessToken()
        {
            // Both parses sit outside the try, so a missing or non-numeric stored value throws to
            // the caller rather than returning false.
            var tokenExp = ToDateTimeOffsetFromEpoch(long.Parse(_settings.AuthAccessTokenExp));
            var tokenNbf = ToDateTimeOffsetFromEpoch(long.Parse(_settings.AuthAccessTokenNbf));

            // True when under ten minutes remain, and for tokens that have already expired. An
            // expiry 5 minutes ahead gives 5 < 10, so a refresh runs; 30 minutes ahead returns
            // true with nothing changed.
            var result = (tokenExp - DateTime.UtcNow).TotalMinutes < 10;

            if(result)
            {
                try
                {
                    var token = await GetRefreshTokenAsync();
                    _settings.AuthAccessToken = token.AccessToken;
                    _settings.AuthRefreshToken = token.RefreshToken;
                }
                catch (Exception)
                {
                    // Any refresh failure reports false and leaves the stored tokens unchanged.
                    return false;
                }
            }
            return true;
        }

        #endregion IUserService members  
    }
}
