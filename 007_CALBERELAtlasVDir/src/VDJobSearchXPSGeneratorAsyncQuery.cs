using System;
using System.Threading;
using CALBEREL.Atlas.Query;
using CALBEREL.Atlas.VDir.Endpoint;
using CALBEREL.Atlas.VDir.Endpoint.XPS;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Xps search job generator class that uses the asynchronous query api
    /// </summary>
    internal class VDJobSearchXPSGeneratorAsyncQuery : VDJobSearchXPSGeneratorBase<VDJobSearchXPSAsyncQuery>
    {
        // the ATQuery instance that provides the filter user data for the query
        private ATQuery _query;

        // column translator for converting ldap filters into db columns
        private Func<string, string> _columnTranslator;

        /// <summary>
        /// Creates a new search job generator for an asynchronous xps query
        /// </summary>
        /// <param name="a_columnTranslator">function for converting ldap filter strings into SQL column references</param>
        /// <param name="a_query">query that provides the filter user data</param>
        public VDJobSearchXPSGeneratorAsyncQuery(Func<string, string> a_columnTranslator, ATQuery a_query)
        {
            // The query and translator are captured here and passed to every job created by the
            // overload below.
            _query = a_query;
            _columnTranslator = a_columnTranslator;
        }

        protected override VDJobSearchXPSAsyncQuery CreateJob(
            IVDVirtualDirectory a_vdir,
            VDEndpointBase a_xpsEp,
            ManualResetEvent a_finishedEvent,
            VDServices.VDContactsFoundDelegate a_contactsFoundCallback,
            VDServices.VDSearchFinishedDelegate a_searchFinishedCallback,
            ATGuid a_queryKey)
        {
            // Each job receives the same shared query and column translator.
            return VDJobSearchXPSAsyncQuery.Create(
                a_vdir, 
                a_xpsEp,
                _columnTranslator, 
                _query, 
                a_finishedEvent, 
                a_contactsFoundCallback, 
                a_searchFinishedCallback, 
                a_queryKey);
        }

        /// <summary>
        /// This generator only supports the overload that takes callbacks and a query key.
        /// </summary>
        protected override VDJobSearchXPSAsyncQuery CreateJob(IVDVirtualDirectory a_vdir, VDEndpointBase a_xpsEp, ManualResetEvent a_finishedEvent)
        {
            throw new NotSupportedException("VDJobSearchXPSGeneratorAsyncQuery should use the other CreateJob");
        }
    }
}
