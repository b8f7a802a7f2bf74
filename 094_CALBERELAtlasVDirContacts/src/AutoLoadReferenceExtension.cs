/*
 * Loads full contact records for a contact's references in the background, as an optional contact
 * extension bound to one ContactSearch. A private marker extension on the same contact holds the
 * per-contact load state: a cancellation source, a Pending flag that stops overlapping runs, and
 * the last failure. A load starts when the option is enabled or through QueueLoadReferences. It
 * stops when the option is disabled or the extension is detached, in both cases by cancelling the
 * marker's source.
 */
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir.Contacts.Reference;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.VDir.Contacts
{
    public class AutoLoadReferenceExtension : IExtension<VDCContact>, IVDCContactOptionalExtension
    {
        public AutoLoadReferenceExtension(ContactSearch a_search)
        {
            if(a_search == null) throw new ArgumentNullException(nameof(a_search));
            m_search = a_search;
        }

        /// <summary>
        /// Per-contact marker, added on the first load request and found later by type to re-queue
        /// or cancel that contact's load.
        /// </summary>
        private class AutoLoadReferenceExtensionPending : IExtension<VDCContact>, IDisposable
        {
            public CancellationToken Cancellation
            {
                get
                {
                    // A cancelled source is replaced, so a load requested after a cancel gets a
                    // fresh, live token.
                    if(m_cancel == null || m_cancel.IsCancellationRequested)
                    {
                        m_cancel.SafeDispose();
                        m_cancel = new CancellationTokenSource();
                    }

                    return m_cancel.Token;
                }
            }

            /// <summary>
            /// Stays true after a run completes, because only Cancel or Detach ends the source;
            /// with no source yet it is false.
            /// </summary>
            public bool Active => m_cancel?.IsCancellationRequested == false;

            public void Cancel()
            {
                if(m_cancel != null && !m_cancel.IsCancellationRequested)
                    m_cancel.Cancel();
            }

            public Exception Failed { get; set; }
            public bool Pending { get; set; }

            #region IExtension<VDCContact> implementation

            public void Attach(VDCContact owner) { }

            /// <summary>
            /// Cancels any running load and drops the source, so the next Cancellation read creates
            /// a new one.
            /// </summary>
            public void Detach(VDCContact owner)
            {
                Cancel();
                m_cancel.SafeDispose();
                m_cancel = null;
            }

            public void Dispose() => m_cancel.SafeDispose();

            #region Implementation

            private CancellationTokenSource m_cancel;

            #endregion

            #endregion
        }

        internal async Task QueueLoadReferencesAsync(VDCContact a_contact)
        {
            if(a_contact == null) return;

            var r = a_contact.GetReferenceInfo();
            // References found after the last configuration change count as current. With a change
            // at 10:00, a reference found at 10:05 is skipped and one found at 09:50 is reloaded.
            if(r == null || r.ReferenceFoundUtc > m_search.LastConfigChangeUtc) return;

            var loadPending = a_contact.Extensions.GetOrAddExtension(() => new AutoLoadReferenceExtensionPending());
            // Only one load runs per contact at a time; a second request while one is in flight
            // returns at once.
            if(loadPending.Pending) return;

            var cancellation = loadPending.Cancellation;

            try
            {
                loadPending.Pending = true;
                loadPending.Failed  = null;

                var adapters = await m_search.GetAdaptersAsync().ContinueWithThreadPool();
                // Lazy, so each adapter list is filtered at most once per run and only if a
                // reference needs it: user-guid references use the well-known adapter,
                // distinguished-name references use every adapter except Masterdata.
                var ugadapters = new Lazy<List<IVDCAdapter>>(() => adapters.Where(a => a.Id == VDCAdapter.WellKnownXPhoneServer.Id).ToList());
                var dnadapters = new Lazy<List<IVDCAdapter>>(() => adapters.Where(a => a.Provider != VDCProvider.Masterdata).ToList());

                bool failed = false;

                // Walks a copy made by ToList, so the loop never enumerates the live collection.
                foreach(var rc in r.References.ToList())
                {
                    // A cancelled run returns without recording a failure; the finally block still
                    // clears Pending.
                    if(cancellation.IsCancellationRequested) return;

                    List<IVDCAdapter> ads = null;
                    ATUri uri             = null;
                    if(rc.GetData<VDCFieldUserGuid>("intuserguid") is var guid && guid != null)
                    {
                        ads = ugadapters.Value;
                        uri = ((VDCField<ATUri>)guid).Value;
                    }
                    else if(rc.GetData("distinguishedName") is var dn && dn != null)
                    {
                        ads = dnadapters.Value;
                        uri = new ATUri(dn.Value, ATUri.UriKind.VDir);
                    }

                    // References with neither field are skipped and do not count as failures.
                    if(uri != null)
                    {
                        var respone = await m_search.SearchAsync(uri, new SearchRequest { SchedulerPrio = SearchSchedulerPrio.Low },
                                                                 ads, cancellation, null, "AutoLoadReferenceExtension").ContinueWithThreadPool();

                        if(respone != null)
                        {
                            // A non-success state marks the run failed, but any contact it
                            // returned is still stored.
                            if(respone.State != VDCSearchState.Success) failed = true;

                            if(respone.Contacts.FirstOrDefault() is VDCContact rcfull)
                                r.AddOrUpdateReferenceData(rc, rcfull, false);
                        }
                        else
                            failed = true;
                    }
                }

                if(failed)
                {
                    // After any failure the first reference is updated with no contact, and the
                    // shared static exception is recorded instead of a per-reference error.
                    r.AddOrUpdateReferenceData(r.References.FirstOrDefault(), null, false);
                    loadPending.Failed = m_failed;
                }
            }
            catch(OperationCanceledException)
            {
                throw;
            }
            catch(Exception ex)
            {
                // Errors caused by a requested cancel are not recorded as failures; every
                // exception is rethrown to the caller.
                if(!cancellation.IsCancellationRequested) loadPending.Failed = ex;
                throw;
            }
            finally
            {
                // Runs on every exit, including the early cancel return, so a later request is
                // never blocked.
                loadPending.Pending = false;
            }
        }

        internal static void QueueLoadReferences(VDCContact a_contact, bool a_updateOnly = true)
        {
            if(a_contact == null) return;

            // With a_updateOnly, only contacts whose marker exists and is still active are
            // reloaded, meaning a load was started before and not cancelled since.
            if(a_updateOnly)
            {
                var p = a_contact.Extensions.Find<AutoLoadReferenceExtensionPending>();
                if(p == null || !p.Active) return;
            }

            var d = a_contact.Extensions.Find<AutoLoadReferenceExtension>();
            d?.QueueLoadReferencesAsync(a_contact).Forget();
        }

        #region IExtension<VDCContact> implementation

        public void Attach(VDCContact owner) { }

        public void Detach(VDCContact owner)
        {
            // Exceptions are swallowed so that detaching never fails.
            try
            {
                var e = owner.Extensions.Find<AutoLoadReferenceExtensionPending>();
                e?.Cancel();
            }
            catch { }
        }

        #endregion

        #region IVDCContactOptionalExtension implementation

        public void ChangeOptionalExtension(VDCContact a_contact, bool? a_enable)
        {
            if(a_contact == null) return;

            // A null a_enable leaves any running load untouched.
            if(a_enable is var enable && enable != null)
            {
                if(enable.Value)
                {
                    try
                    {
                        QueueLoadReferencesAsync(a_contact).Forget();
                    }
                    catch { }
                }
                else
                {
                    var p = a_contact.Extensions.Find<AutoLoadReferenceExtensionPending>();
                    p?.Cancel();
                }
            }
        }

        #endregion

        #region Implementation

        private readonly ContactSearch m_search;

        /// <summary>
        /// One shared instance marks failed runs on every contact.
        /// </summary>
        private static readonly Exception m_failed = new Exception("QueueLoadReferencesAsync failed");

        #endregion
    }
}
