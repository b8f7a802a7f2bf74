/*
 * Carries the inputs for creating a search job: request, optional category, optional adapter
 * restriction, optional cancellation token and optional progress sink. Endpoint and VDir have
 * public setters and are assigned after construction. JobFactoryClient dereferences both of them,
 * so both must be set before the parameters are passed to it. The contact variant adds the URIs to
 * look up.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.Endpoint;

namespace CALBEREL.Atlas.VDir.VDClientSearch
{
    internal abstract class SearchParametersBase
    {
        public VDCRequest Request { get; private set; }
        /// <summary>
        /// A non-null category takes priority over AdaptersToSearch when JobFactoryClient chooses
        /// the search base.
        /// </summary>
        public VDCCategory? Category { get; private set; }
        public IReadOnlyList<IVDCAdapter> AdaptersToSearch { get; private set; }
        public CancellationToken? CancellationToken { get; private set; }
        public IProgress<IReadOnlyList<VDCContact>> Progress { get; private set; }
        public VDEndpointBase Endpoint { get; set; }
        public IVDVirtualDirectory VDir { get; set; }

        protected SearchParametersBase(VDCRequest a_request, VDCCategory? a_category, IReadOnlyList<IVDCAdapter> a_adaptersToSearch = null, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null)
        {
            Request = a_request;
            Category = a_category;
            AdaptersToSearch = a_adaptersToSearch;
            CancellationToken = a_cancellationToken;
            Progress = a_progress;
        }
    }

    internal sealed class SearchParametersContact : SearchParametersBase
    {
        /// <summary>
        /// The first URI alone decides the base DN, scope and URI kind of the job.
        /// </summary>
        public ATUri[] Uri { get; private set; }

        public SearchParametersContact(
            ATUri[] a_searchUris,
            VDCRequest a_request,
            VDCCategory? a_category,
            IReadOnlyList<IVDCAdapter> a_adaptersToSearch = null,
            CancellationToken? a_cancellationToken = null,
            IProgress<IReadOnlyList<VDCContact>> a_progress = null) : base(a_request, a_category, a_adaptersToSearch, a_cancellationToken, a_progress)
        {
            Uri = a_searchUris;
        }
    }
}
