/*
 * Contract for fetching the news items shown to the user, as NewsModel objects.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Module.Core.Models.News;

namespace Module.Core.Services.News
{
    public interface INewsService
    {
        Task<IEnumerable<NewsModel>> GetNews();
    }
}
