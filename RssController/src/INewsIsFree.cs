/*
 * Declares the contract for a remote XML-RPC service at the endpoint named in XmlRpcUrl. Each
 * method maps to one hpe.* remote call. The three lookup calls take the account name and password
 * first.
 */
using CookComputing.XmlRpc;

namespace Rss.Controller
{
    [XmlRpcUrl("http://www.newsisfree.com:80/RPC")]
    public interface INewsIsFree
    {
        /// <summary>
        /// Finds sources by keyword, with language and category filters.
        /// </summary>
        [XmlRpcMethod("hpe.searchSources")]
        NifRpcType.SearchResult[] SearchSources(string user, string password, string keyword, string languages, int categoryId);

        [XmlRpcMethod("hpe.getSource")]
        NifRpcType.ChannelInfo GetSource(string user, string password, int feed, int maxItems, int showDescription);

        [XmlRpcMethod("hpe.getSourceInfo")]
        NifRpcType.SourceInfo GetSourceInfo(string user, string password, int feed);

        [XmlRpcMethod("hpe.createUser")]
        void CreateUser(string appID, string userID, string password, string userName, string email, string language);
    }
}
