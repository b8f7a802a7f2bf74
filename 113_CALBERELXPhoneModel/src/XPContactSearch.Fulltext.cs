/*
 * Runs one full-text contact search at a time and can fall back to a well-known contact for the
 * text. Each call first calls Cancel(), builds its own cancellation source, then waits on
 * m_lockSearch so searches run one after another. Under the lock it publishes the new source in
 * m_cancel, resets m_contactSet, lets AutoInitFlags and AutoInitAdapters adjust the text, flags
 * and adapters, and runs the search on m_contactSet. The finally block always calls AutoClear,
 * releases the lock and disposes whichever cancellation source was displaced.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using CALBEREL.Atlas;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.XPhone.Model
{
    public partial class XPContactSearch
    {
        /// <summary>
        /// Searches a text in the contacts (the adapters given or those the adapter mode and the
        /// text's prefix choose). With TryCreateTemporaryContacts, a text that is a number or an
        /// address and finds nothing yields the well-known (temporary) contact for it.
        /// </summary>
        public async Task<VDCSearchResponse> SearchFulltextAsync(string a_text, IEnumerable<IVDCAdapter> a_adapters = null, SearchFlags a_flags = SearchFlags.Default,
            CancellationToken? a_cancellationToken = null, Dictionary<Tuple<VDCProvider, IVDCAdapter>, object> a_searchFilter = null)
        {
            // A null text throws, but an empty string is passed on to the search.
            if (a_text == null)
                throw new XPException(ResX.Ids_MissingSearchString);

            Component.ThrowState(XPComponentState.Running);

            // A disposed search answers Canceled instead of throwing.
            if (m_disposed)
                return VDCSearchResponse.Canceled;

            Cancel();

            IsCanceled = false;
            m_autoClear = false;

            // With no token, or CancellationToken.None, a fresh source is made; otherwise the
            // source is linked, so cancelling the caller's token also cancels this search.
            CancellationTokenSource cancel = a_cancellationToken.HasValue && a_cancellationToken.Value != CancellationToken.None
                                           ? CancellationTokenSource.CreateLinkedTokenSource(a_cancellationToken.Value)
                                           : new CancellationTokenSource();
            // Until the exchange under the lock, the new source is the one the finally block
            // disposes, for example when the lock is not obtained.
            CancellationTokenSource unusedcancel = cancel;

            var lck = await m_lockSearch.LockAsync(cancel.Token).ContinueWithThreadPool();
            try
            {
                // Item2 reports whether the lock was obtained; if it was not, or cancellation came
                // while waiting, no search runs.
                if (!lck.Item2 || cancel.IsCancellationRequested)
                    return VDCSearchResponse.Canceled;

                // Stores the new source in m_cancel and keeps the previous one, which the finally
                // block then disposes in place of the new one.
                unusedcancel = Interlocked.CompareExchange(ref m_cancel, cancel, m_cancel);
                m_contactSet.IsObservable = true;
                m_contactSet.AppendSearch = false;

                AutoInitFlags(ref a_text, ref a_flags);
                // When AutoInitAdapters reports false in Item1, an empty result is returned
                // without searching.
                if (AutoInitAdapters(ref a_text, ref a_adapters).Item1 == false)
                    return XPContactSearchResponse.Create(VDCSearchResponse.Empty, this);

                var request = SearchRequest.Convert<SearchRequest>((VDCRequest)Request, true);
                request.SearchFilter = a_searchFilter;
                VDCSearchResponse response = await m_contactSet.SearchFulltextAsync(a_text, request, a_adapters, cancel.Token, null, GetReason()).ContinueWithThreadPool();

                // The fallback runs only when the search found nothing, the flag is set and the
                // text parses as a valid, non-empty URI.
                if (m_contactSet.Count == 0 && (a_flags & SearchFlags.TryCreateTemporaryContacts) != 0
                    && ATUri.TryParse(a_text, out var uri) && ATUri.IsUriValidAndNotEmpty(uri))
                {
                    if (cancel.IsCancellationRequested)
                        return VDCSearchResponse.Canceled;

                    var wellknown = await Component.SearchWellknownAsync(uri, cancel.Token).ContinueWithThreadPool();
                    // Only a well-known result that has contacts replaces the response; otherwise
                    // the empty search response stays.
                    if (wellknown != null && wellknown.Contacts.Count > 0)
                    {
                        m_contactSet.AddContacts(wellknown.Contacts);
                        response = wellknown;
                    }
                }

                XPLog.Contacts.TRACE("Searching text '{0}' returns: {1}, count={2}", a_text, response, m_contactSet.Count);
                return XPContactSearchResponse.Create(response, this);
            }
            catch (Exception e)
            {
                XPLog.Contacts.WARNING("Searching text '{0}' returns: {1}", a_text, e);
                // While disposed, a failure is reported as Canceled; otherwise it is rethrown
                // after logging.
                if (m_disposed)
                    return VDCSearchResponse.Canceled;

                throw;
            }
            finally
            {
                // Runs on every exit from the try block, including the early Canceled and Empty
                // returns.
                AutoClear();
                lck.Item1.SafeDispose();
                unusedcancel.SafeDispose();
            }
        }
    }
}
