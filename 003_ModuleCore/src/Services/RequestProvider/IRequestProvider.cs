using System.Net.Http;
using System.Threading.Tasks;

namespace Module.Core.Services.RequestProvider
{
    /// <summary>
    /// Calls the backend services with JSON. The token, when given, goes in the Authorization header
    /// as a bearer token; header, when given, names a request-id header sent with a new id so the
    /// service can tell a repeated command from a new one.
    /// </summary>
    public interface IRequestProvider
    {
        Task<TResult> GetAsync<TResult>(string uri, string token = "");

        Task PostAsync(string uri, HttpContent content, string token = "", string header = "");

        Task<TResult> PostAsync<TResult>(string uri, HttpContent content, string token = "", string header = "");

        /// <summary>
        /// Posts a form-encoded body (data) with the client's credentials, as a token endpoint
        /// expects.
        /// </summary>
        Task<TResult> PostAsync<TResult>(string uri, string data, string clientId, string clientSecret);

        Task PutAsync(string uri, HttpContent content, string token = "", string header = "");

        Task<TResult> PutAsync<TResult>(string uri, HttpContent content, string token = "", string header = "");
    }
}
