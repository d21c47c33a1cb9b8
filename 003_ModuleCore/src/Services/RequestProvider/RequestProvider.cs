/*
 * Each public method works the same way. CreateRequest sets the headers, AsJson or the form
 * overload sets the body, and SendAsync sends it on the shared client and reads the reply as text.
 * HandleResponse turns a failure status into an exception, and Deserialize turns a success body
 * into TResult. Nothing is cached between calls apart from the static HttpClient and the
 * per-instance serializer settings.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Module.Core.Exceptions;
using Newtonsoft.Json;

namespace Module.Core.Services.RequestProvider
{
    /// <summary>
    /// IRequestProvider over one shared HttpClient. A 401 or 403 answer throws
    /// ServiceAuthenticationException, a 400 throws BadRequestException with the body as its
    /// message, and any other error status throws HttpRequestExceptionEx.
    /// </summary>
    public class RequestProvider : IRequestProvider
    {
        /// <summary>
        /// Static, so every RequestProvider shares one client and its connections. Tokens and ids
        /// go on each HttpRequestMessage instead of the client's default headers, so calls with
        /// different tokens do not mix.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();
        private readonly JsonSerializerSettings _serializerSettings;

        public RequestProvider()
        {
            // Ignore makes JSON null members leave the target's initial values in place instead of
            // overwriting them.
            _serializerSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            };
        }

        public async Task<TResult> GetAsync<TResult>(string uri, string token = "")
        {
            // A GET has no body, so no request-id header is sent with it.
            var request = CreateRequest(HttpMethod.Get, uri, token, string.Empty);
            return Deserialize<TResult>(await SendAsync(request));
        }

        public async Task PostAsync(string uri, HttpContent content, string token = "", string header = "")
        {
            var request = CreateRequest(HttpMethod.Post, uri, token, header);
            request.Content = AsJson(content);
            await SendAsync(request);
        }

        public async Task<TResult> PostAsync<TResult>(string uri, HttpContent content, string token = "", string header = "")
        {
            var request = CreateRequest(HttpMethod.Post, uri, token, header);
            request.Content = AsJson(content);
            return Deserialize<TResult>(await SendAsync(request));
        }

        public async Task<TResult> PostAsync<TResult>(string uri, string data, string clientId, string clientSecret)
        {
            var request = CreateRequest(HttpMethod.Post, uri, string.Empty, string.Empty);

            // If either the id or the secret is blank, no Authorization header is sent at all.
            if (!string.IsNullOrWhiteSpace(clientId) && !string.IsNullOrWhiteSpace(clientSecret))
            {
                // For example, id "app" and secret "s" encode the text "app:s".
                var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{clientId}:{clientSecret}"));
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", credentials);
            }

            // data is sent unchanged, so the caller must already have URL-encoded each value, as
            // GetTokenAsync does.
            request.Content = new StringContent(data);
            // Replaces the text/plain type that StringContent sets by default.
            request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");

            return Deserialize<TResult>(await SendAsync(request));
        }

        public async Task PutAsync(string uri, HttpContent content, string token = "", string header = "")
        {
            var request = CreateRequest(HttpMethod.Put, uri, token, header);
            request.Content = AsJson(content);
            await SendAsync(request);
        }

        public async Task<TResult> PutAsync<TResult>(string uri, HttpContent content, string token = "", string header = "")
        {
            var request = CreateRequest(HttpMethod.Put, uri, token, header);
            request.Content = AsJson(content);
            return Deserialize<TResult>(await SendAsync(request));
        }

        private HttpRequestMessage CreateRequest(HttpMethod method, string uri, string token, string header)
        {
            var request = new HttpRequestMessage(method, uri);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // A null or empty token leaves the request without an Authorization header.
            if (!string.IsNullOrEmpty(token))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }

            if (!string.IsNullOrEmpty(header))
            {
                // The header name comes from the caller and the value is a fresh Guid on every
                // call. A retried call through this method therefore counts as a new command.
                request.Headers.Add(header, Guid.NewGuid().ToString());
            }

            return request;
        }

        /// <summary>
        /// Bodies are built from serialized commands, so they are sent as JSON.
        /// </summary>
        private static HttpContent AsJson(HttpContent content)
        {
            // A null body passes through, and the request is sent without content. A caller's
            // StringContent loses its text/plain type here.
            if (content != null)
            {
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json") { CharSet = "utf-8" };
            }
            return content;
        }

        private static async Task<string> SendAsync(HttpRequestMessage request)
        {
            // Disposing the request also disposes its content, so the same HttpContent cannot be
            // sent twice.
            using (request)
            using (var response = await _httpClient.SendAsync(request))
            {
                // The body is read before the status check so that a failure exception can carry
                // the server's message.
                string body = response.Content == null ? string.Empty : await response.Content.ReadAsStringAsync();

                // This throws on any non-success status, so a body is returned only for a success
                // code.
                HandleResponse(response, body);

                return body;
            }
        }

        private TResult Deserialize<TResult>(string body)
        {
            // A blank body gives default: null for reference types, and 0 or false for value
            // types.
            if (string.IsNullOrWhiteSpace(body))
            {
                return default(TResult);
            }

            // A text answer may come bare rather than as a JSON string.
            if (typeof(TResult) == typeof(string) && !body.TrimStart().StartsWith("\""))
            {
                // For example, a body of hello is returned as-is, while "hello" with quotes goes
                // through JSON and comes back unquoted.
                return (TResult)(object)body;
            }

            return JsonConvert.DeserializeObject<TResult>(body, _serializerSettings);
        }

        private static void HandleResponse(HttpResponseMessage response, string content)
        {
            if (response.IsSuccessStatusCode)
            {
                return;
            }

            // Both 401 and 403 map to the same exception, so callers cannot tell them apart by
            // type.
            if (response.StatusCode == HttpStatusCode.Forbidden || response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new ServiceAuthenticationException(content);
            }

            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                throw new BadRequestException(content);
            }

            // Every other failure, such as 404 or 500, keeps its status code in the exception.
            throw new HttpRequestExceptionEx(response.StatusCode, content);
        }
    }
}
