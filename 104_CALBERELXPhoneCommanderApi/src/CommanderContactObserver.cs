/*
 * Keeps a local contact collection in step with one server-side contact observer reached through a
 * CommanderApiChannel. CreateAsync gets an observer id from the server and only then subscribes to
 * the channel's OnContactsChanged and OnShutdown. SearchAsync and RemoveContact change the local
 * list and tell the server, while pushed changes update matching local contacts in place. Close
 * unsubscribes, releases the id and clears the list, and Dispose can also dispose the channel when
 * this object owns it.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.Contacts.Internal;
using CALBEREL.Atlas.VDir.Contacts.UserService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.XPhone.Commander.Api
{
    public class CommanderContactObserver : IDisposable
    {
        readonly CommanderApiChannel m_api;
        readonly ICommanderApi m_iapi;
        /// <summary>
        /// When m_apiOwner is true, Dispose on either path also disposes m_api.
        /// </summary>
        readonly bool m_apiOwner;
        bool m_disposed;

        /// <summary>
        /// The static constructor runs UserServiceFields.Init once, before any instance is built.
        /// </summary>
        static CommanderContactObserver()
        {
            UserServiceFields.Init();
        }

        /// <summary>
        /// A new observer has no server id yet; Id stays Empty until a CreateAsync succeeds.
        /// </summary>
        public CommanderContactObserver(CommanderApiChannel a_api, bool a_apiOwner = false)
        {
            if (a_api == null)
            {
                throw new ArgumentNullException("a_api");
            }

            m_api = a_api;
            m_iapi = (ICommanderApi)a_api;
            m_apiOwner = a_apiOwner;
            // Contacts is a read-only view over m_contacts, so consumers see every local add,
            // update and clear.
            Contacts = new ATReadOnlyObservableCollection<VDCContact>(m_contacts);
        }

        /// <summary>
        /// A server shutdown closes the observer, so its id is released and its contacts are
        /// cleared.
        /// </summary>
        private void m_api_OnShutdown(object sender, EventArgs e)
        {
            Close();
        }

        CommanderContactObserverId m_id = CommanderContactObserverId.Empty;
        readonly ATObservableCollection<VDCContact> m_contacts = new ATObservableCollection<VDCContact>(true);

        /// <summary>
        /// A pushed change updates only contacts already in m_contacts, matched by distinguished
        /// name ignoring case. Pushed contacts with no local match are ignored, never added.
        /// Exceptions are swallowed because this runs inside the channel's callback.
        /// </summary>
        void m_api_OnContactsChanged(object sender, ATEventArg<Tuple<CommanderContactObserverId, List<VDCContact>>> e)
        {
            try
            {
                if (e.Data.Item1.Equals(Id))
                {
                    e.Data.Item2.ForEach(c =>
                    {
                        var contact = m_contacts.FirstOrDefault(x => string.Equals(x.DistinguishedName.GetValueOrDefault(), c.DistinguishedName.GetValueOrDefault(), StringComparison.CurrentCultureIgnoreCase));
                        if (contact != null)
                        {
                            contact.AssignData(c.Data, true);
                        }
                    });
                }
            }
            catch
            {
            }
        }

        public CommanderContactObserverId Id
        {
            get { return m_id; }
        }

        public bool IsCreated { get { return !Id.IsEmpty; } }

        public ATReadOnlyObservableCollection<VDCContact> Contacts { get; private set; }

        /// <summary>
        /// The IsCreated check is only an early exit. If two calls pass it together, both get ids,
        /// and the CompareExchange lets the first one win. The loser releases its own id and
        /// throws. Handlers are attached only after winning, so a failed create leaves no
        /// subscriptions.
        /// </summary>
        public async Task CreateAsync(VDCRequest a_request = null, List<ATGuid> a_adapters = null)
        {
            if (IsCreated == true)
            {
                throw new InvalidOperationException("Observer alerady created");
            }
            var id = await m_iapi.CreateContactObserverAsync(a_request, a_adapters).ConfigureAwait(false);
            if (Interlocked.CompareExchange(ref m_id, id, CommanderContactObserverId.Empty).Equals(CommanderContactObserverId.Empty) == false)
            {
                m_iapi.ReleaseContactObserver(id);
                throw new InvalidOperationException("Observer alerady created");
            }

            m_api.OnContactsChanged += m_api_OnContactsChanged;
            m_api.OnShutdown += m_api_OnShutdown;
        }

        /// <summary>
        /// The category overload follows the same create, compare and subscribe order as the
        /// adapter overload.
        /// </summary>
        public async Task CreateAsync(VDCRequest a_request, VDCCategory a_category)
        {
            if (IsCreated == true)
            {
                throw new InvalidOperationException("Observer alerady created");
            }
            var id = await m_iapi.CreateContactObserverAsync(a_request, a_category).ConfigureAwait(false);
            if (Interlocked.CompareExchange(ref m_id, id, CommanderContactObserverId.Empty).Equals(CommanderContactObserverId.Empty) == false)
            {
                m_iapi.ReleaseContactObserver(id);
                throw new InvalidOperationException("Observer alerady created");
            }

            m_api.OnContactsChanged += m_api_OnContactsChanged;
            m_api.OnShutdown += m_api_OnShutdown;
        }

        public async Task<Tuple<VDCContact, CommanderContactObserverFlags>> SearchAsync(ATUri a_searchValue, CancellationToken? a_cancellationToken = null)
        {
            // A found contact is added locally. If the server reports it as not yet in the observer,
            // InitContactObserver is sent for its distinguished name.
            var result = await m_iapi.SearchForContactObserverAsync(Id, a_searchValue, a_cancellationToken).ConfigureAwait(false);
            // A null contact adds nothing, but the server result is still returned. A non-null
            // contact is added locally whatever the flag says; only the Init call depends on
            // ExistsInObserver.
            if (result.Item1 != null)
            {
                m_contacts.Add(result.Item1);
                if (result.Item2.HasFlag(CommanderContactObserverFlags.ExistsInObserver) == false)
                {
                    m_iapi.InitContactObserver(Id, result.Item1.DistinguishedName.GetValueOrDefault());
                }
            }
            return result;
        }

        public void RemoveContact(VDCContact a_contact)
        {
            // The server is told only when the contact was actually in the local list, so removing
            // an unknown contact is a no-op.
            if (m_contacts.Remove(a_contact))
            {
                try
                {
                    m_iapi.RemoveFromContactObserver(Id, a_contact.DistinguishedName.GetValueOrDefault());
                }
                catch
                {
                }
            }
        }

        public void Close()
        {
            // The previous id is swapped out for Empty, so a second Close, or a Close before any
            // create, sees Empty and returns.
            var id = Interlocked.CompareExchange(ref m_id, CommanderContactObserverId.Empty, m_id);
            if (id.IsEmpty == true)
            {
                return;
            }

            try
            {
                // Handlers are detached before the release, so no later push can update contacts
                // that are being cleared.
                m_api.OnContactsChanged -= m_api_OnContactsChanged;
                m_api.OnShutdown -= m_api_OnShutdown;

                m_iapi.ReleaseContactObserver(id);
                m_contacts.Clear();
            }
            catch
            {
            }
        }

        ~CommanderContactObserver()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The explicit path runs the full Close. The finalizer path skips unsubscribing and
        /// clearing, and releases the id only when this object does not own the channel.
        /// </summary>
        void Dispose(bool a_disposing)
        {
            if (!m_disposed)
            {
                m_disposed = true;
                if (a_disposing)
                {
                    Close();
                }
                else
                {
                    try
                    {
                        if (m_apiOwner == false && m_id != CommanderContactObserverId.Empty)
                        {
                            m_iapi.ReleaseContactObserver(m_id);
                        }
                    }
                    catch
                    {
                    }
                }
                if (m_apiOwner)
                {
                    m_api.SafeDispose(a_disposing);
                }
            }
        }
    }
}
