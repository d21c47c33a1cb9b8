/*
 * Builds an authorization request URL: the endpoint string is parsed once into a Uri, and Create
 * URL-encodes every key and value and appends them, joined by '&', as the query string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Module.Identity.Services
{
    public class AuthorizeRequest
    {
        private readonly Uri _authorizeEndpoint;

        public AuthorizeRequest(string authorizeEndpoint)
        {
            _authorizeEndpoint = new Uri(authorizeEndpoint);
        }

        public string Create(IDictionary<string, string> values)
        {
            var qs = string.Join("&", values.Select(kvp => WebUtility.UrlEncode(kvp.Key) + "=" + WebUtility.UrlEncode(kvp.Value)).ToArray());

            return $"{_authorizeEndpoint.AbsoluteUri}?{qs}";
        }
    }
}
