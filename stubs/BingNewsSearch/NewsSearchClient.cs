// Stand-in for the Microsoft.Bing.NewsSearch client that BingNewsProviderService calls: that package isn't served and
// the news-search server can't be had here. The client keeps the called members; a search finds no articles.
using Microsoft.Bing.NewsSearch.Models;

namespace Microsoft.Bing.NewsSearch
{
    public class ApiKeyServiceClientCredentials
    {
        public ApiKeyServiceClientCredentials(string subscriptionKey)
        {
            SubscriptionKey = subscriptionKey;
        }

        public string SubscriptionKey { get; }
    }

    public class NewsSearchClient
    {
        public NewsSearchClient(ApiKeyServiceClientCredentials credentials)
        {
            Credentials = credentials;
            News = new NewsOperations();
        }

        public ApiKeyServiceClientCredentials Credentials { get; }

        public NewsOperations News { get; }
    }

    public class NewsOperations
    {
        /// <summary>No news-search server is reachable: the answer holds no articles.</summary>
        public Task<Models.News> SearchAsync(string query, string arg1 = null, string arg2 = null, string arg3 = null,
            string arg4 = null, string arg5 = null, string arg6 = null, string arg7 = null, int? count = null,
            string arg9 = null, string market = null)
        {
            return Task.FromResult(new Models.News { Value = new List<NewsArticle>() });
        }
    }
}

namespace Microsoft.Bing.NewsSearch.Models
{
    public class News
    {
        public IList<NewsArticle> Value { get; set; }
    }

    public class NewsArticle
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string DatePublished { get; set; }
    }
}
