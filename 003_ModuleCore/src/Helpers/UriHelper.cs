using System.Linq;

namespace Module.Core.Helpers
{
    public static class UriHelper
    {
        /// <summary>
        /// Joins an endpoint and paths with single slashes, e.g. "http://host/wallet" and
        /// "/api/v1/banking/vendors" give "http://host/wallet/api/v1/banking/vendors". Empty parts
        /// are skipped; a single part comes back without its trailing slash.
        /// </summary>
        public static string CombineUri(params string[] uriParts)
        {
            var parts = uriParts
                .Where(p => !string.IsNullOrWhiteSpace(p))
                .Select((p, i) => i == 0 ? p.Trim().TrimEnd('/') : p.Trim().Trim('/'));

            return string.Join("/", parts);
        }
    }
}
