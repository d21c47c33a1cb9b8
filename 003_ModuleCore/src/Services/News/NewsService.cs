/*
 * Fetches the home page news with one authorized GET to the news endpoint; the request provider
 * sends it and reads the JSON list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Module.Core.Models.News;
using Module.Core.Services.RequestProvider;
using Module.Core.Services.Settings;

namespace Module.Core.Services.News
{
    /// <summary>
    /// Reads the news shown on the home page from the server, as the signed-in user.
    /// </summary>
    public class NewsService : INewsService
    {
        private readonly IRequestProvider _requestProvider;
        private readonly ISettingsService _settingsService;

        public NewsService(IRequestProvider requestProvider, ISettingsService settingsService)
        {
            _requestProvider = requestProvider;
            _settingsService = settingsService;
        }

        public async Task<IEnumerable<NewsModel>> GetNews()
        {
            // The token is read from the settings on each call; nothing is caught, so request
            // failures reach the caller.
            return await _requestProvider.GetAsync<List<NewsModel>>(GlobalSetting.Instance.NewsEndpoint, _settingsService.AuthAccessToken);
        }
    }
}
