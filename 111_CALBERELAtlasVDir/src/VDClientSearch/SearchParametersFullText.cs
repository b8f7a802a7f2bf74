using CALBEREL.Atlas.VDir.Contacts;
using System;
using System.Collections.Generic;
using System.Threading;

namespace CALBEREL.Atlas.VDir.VDClientSearch
{
    /// <summary>
    /// SearchParameters implementation for Fill Text search
    /// </summary>
    internal sealed class SearchParametersFullText : SearchParametersBase
    {
        /// <summary>
        /// Overall search text entered by user
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// Constructor that sets all immutable properties.
        /// </summary>
        /// <param name="a_text">Overall search text</param>
        /// <param name="a_request">ContactRequest object that contains an overview of the data required for each of the <see cref="VDCContact"/>s in the results</param>
        /// <param name="a_category">VDC category to filter. If null, all categories are searched</param>
        /// <param name="a_adaptersToSearch">List of Adapters to search. If null, all adapters are searched</param>
        /// <param name="a_cancellationToken">Token to cancel an ongoing search</param>
        /// <param name="a_progress">Progress Object to report partial search results and status</param>
        public SearchParametersFullText(string a_text, VDCRequest a_request, VDCCategory? a_category, IReadOnlyList<IVDCAdapter> a_adaptersToSearch = null, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null)
            : base(a_request, a_category, a_adaptersToSearch, a_cancellationToken, a_progress)
        {
            // The text is stored exactly as passed, with no trimming and no null or empty check,
            // so the search receives whatever the user typed. The base constructor has already
            // stored the request, category, adapters, cancellation token and progress before this
            // line runs. The setter is private, so Text cannot change after construction.
            Text = a_text;
        }
    }
}
