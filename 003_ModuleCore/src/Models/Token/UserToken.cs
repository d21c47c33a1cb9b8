using Newtonsoft.Json;

namespace Module.Core.Models.Token
{
    /// <summary>
    /// Answer of the identity server's token endpoint.
    /// </summary>
    public class UserToken
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }
    }
}
