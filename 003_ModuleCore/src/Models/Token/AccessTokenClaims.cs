using Newtonsoft.Json;

namespace Module.Core.Models.Token
{
    /// <summary>
    /// Validity window of an access token, in seconds since the Unix epoch: not before (Nbf) and
    /// expiry (Exp).
    /// </summary>
    public class AccessTokenClaims
    {
        [JsonProperty("nbf")]
        public long Nbf { get; set; }

        [JsonProperty("exp")]
        public long Exp { get; set; }
    }
}
