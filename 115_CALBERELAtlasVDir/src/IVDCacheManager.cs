namespace CALBEREL.Atlas.VDir
{
    using System.Collections.Generic;
    using System.DirectoryServices.Protocols;
    using System.Linq;
    using System.Security.Cryptography;
    using CALBEREL.Atlas;
    using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

    /// <summary>
    /// Manages index and database data cache.
    /// </summary>
    public interface IVDCacheManager
    {
        /// <summary>
        /// Adds search results to index cache.
        /// </summary>
        /// <param name="a_adapterName">Name of the adapter the results are kept.</param>
        /// <param name="a_userID">User id the reults are kept.</param>
        /// <param name="a_expirationInterval">Expiration interval of the cached results.</param>
        /// <param name="a_key">Cache key.</param>
        /// <param name="a_results">Search result entry sets.</param>
        void AddIndexCacheElement(
            string a_adapterName,
            string a_userID,
            int a_expirationInterval,
            string a_key,
            List<RfcSearchResultEntry> a_results);

        /// <summary>
        /// Adds database record to db cache.
        /// </summary>
        /// <param name="a_adapterName">Name of the adapter the data read from.</param>
        /// <param name="a_userID">ID of the user the data cached.</param>
        /// <param name="a_expirationInterval">Expireation of the cached element.</param>
        /// <param name="a_attributes">Attributes contained by the response.</param>
        /// <param name="a_key">The cache key.</param>
        /// <param name="a_result">Search result entry.</param>
        void AddDBCacheElement(
            string a_adapterName,
            string a_userID,
            int a_expirationInterval,
            string[] a_attributes,
            string a_key,
            RfcSearchResultEntry a_result);

        /// <summary>
        /// Gets results from index cache.
        /// </summary>
        /// <param name="a_userID">The ID of the user cache the element.</param>
        /// <param name="a_key">The cache key.</param>
        /// <param name="a_results">Search result entry sets.</param>
        /// <returns>True if success, otherwise false.</returns>
        bool TryGetFromIndexCache(
            string a_userID,
            string a_key,
            out List<RfcSearchResultEntry> a_results);

        /// <summary>
        /// Gets database record from db cache.
        /// </summary>
        /// <param name="a_userID">The ID of the user cache of the element.</param>
        /// <param name="a_attributes">Attriubutes contained by the response.</param>
        /// <param name="a_key">The cache key.</param>
        /// <param name="a_result">Search result entry.</param>
        /// <returns>True if success, otherwise false.</returns>
        bool TryGetFromDBCache(
            string a_userID,
            string[] a_attributes,
            string a_key,
            out RfcSearchResultEntry a_result);

        /// <summary>
        /// Clears both index cache and db cache created by the specified adapter.
        /// </summary>
        /// <param name="a_adapterName">Name of the adapter.</param>
        void ClearAdapterCache(string a_adapterName);

        /// <summary>
        /// Clears both index cache and db cache cached under the user.
        /// </summary>
        /// <param name="a_userID">The id of the user.</param>
        void ClearUserCache(string a_userID);
    }
}
