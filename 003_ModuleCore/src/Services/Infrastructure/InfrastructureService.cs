/*
 * Checks an access token locally, with no network call: it splits the token on dots, decodes the
 * middle part from base64url, reads nbf and exp from its JSON and compares exp with the current
 * UTC time. Each failure returns a message with null claims, and the returned task is already
 * complete.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Module.Core.Models.Token;
using Newtonsoft.Json;

namespace Module.Core.Services.Infrastructure
{
    /// <summary>
    /// Reads the claims of a JWT access token as the identity server issued it: header, payload
    /// and signature, each base64url-encoded and joined by dots.
    /// </summary>
    public class InfrastructureService : IInfrastructureService
    {
        public Task<(string Error, AccessTokenClaims Claims)> GetIdentity(string accessToken)
        {
            var parts = (accessToken ?? string.Empty).Split('.');
            if (parts.Length != 3)
            {
                return Task.FromResult<(string, AccessTokenClaims)>(("The access token is not a JWT.", null));
            }

            AccessTokenClaims claims;
            try
            {
                claims = JsonConvert.DeserializeObject<AccessTokenClaims>(Encoding.UTF8.GetString(FromBase64Url(parts[1])));
            }
            catch (Exception ex) when (ex is FormatException || ex is JsonException)
            {
                return Task.FromResult<(string, AccessTokenClaims)>(("The access token cannot be read.", null));
            }

            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // A token whose exp equals the current second already counts as expired, and a payload
            // of JSON null is reported the same way.
            if (claims == null || claims.Exp <= now)
            {
                return Task.FromResult<(string, AccessTokenClaims)>(("The access token has expired.", null));
            }

            return Task.FromResult<(string, AccessTokenClaims)>((null, claims));
        }

        private static byte[] FromBase64Url(string value)
        {
            var base64 = value.Replace('-', '+').Replace('_', '/');
            // Base64url drops padding: remainder 2 needs "==" and 3 needs "=", so 6 characters
            // become 8. Remainder 1 is left alone.
            switch (base64.Length % 4)
            {
                case 2: base64 += "=="; break;
                case 3: base64 += "="; break;
            }
            return Convert.FromBase64String(base64);
        }
    }
}
