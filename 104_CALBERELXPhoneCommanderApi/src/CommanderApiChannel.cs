/*
 * Client side of a duplex WCF named-pipe connection to the commander's API. Each forwarding method
 * first gets a channel from GetChannel, which can wait for CommanderInstance.AutoStart and then
 * reuses or rebuilds the one cached channel and its factory under m_lock. The same object is
 * passed to the factory as the callback instance, so server pushes arrive through the
 * ICommanderApiCallback members and are raised again as events. The observer calls that return
 * nothing use GetExistingChannel instead, so they never start the client or reconnect. Close tears
 * down the channel and factory, and Dispose(true) runs it.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir.Contacts;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.XPhone.Commander.Api
{
    public class CommanderApiChannel : ICommanderApi, ICommanderApiCallback, IDisposable
    {
        /// <summary>
        /// When a_autoStartCommander has a value, every GetChannel call first awaits
        /// CommanderInstance.AutoStart with it, and TimeSpan.Zero there means
        /// CommanderApi.DefaultAutostartTime. Null skips autostart.
        /// </summary>
        public CommanderApiChannel(TimeSpan? a_autoStartCommander = null)
        {
            AutoStart = a_autoStartCommander;
        }
        TimeSpan? AutoStart { get; set; }

        #region IDisposable Support
        bool m_disposed = false;
        /// <summary>
        /// The finalizer path only marks the object disposed. Channel teardown happens only through
        /// an explicit Dispose or Close.
        /// </summary>
        ~CommanderApiChannel()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The m_disposed flag turns repeated Dispose calls into no-ops.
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
            }
        }
        #endregion

        #region Commander Api
        public static string WCFNamedPipeAddress
        {
            // The pipe address depends on CommanderApi.UniqueTerminalKey, so the server must
            // listen on the same key-derived string for the client to connect.
            get { return string.Format("net.pipe://localhost/CommanderApi/{0}", CommanderApi.UniqueTerminalKey); }
        }

        /// <summary>
        /// m_factory and m_channel are read and replaced only under m_lock, and both are null
        /// between a Close and the next GetChannel.
        /// </summary>
        ChannelFactory<ICommanderApi> m_factory = null;

        ICommanderApi m_channel = null;

        readonly object m_lock = new object();

        /// <summary>
        /// Close always aborts the channel after any graceful close, so Created or Faulted
        /// channels, which cannot be closed gracefully, are also dropped. Errors are swallowed, and
        /// each finally nulls its field so the next GetChannel builds fresh objects. Monitor locks
        /// are re-entrant, so GetChannel can call this while it already holds m_lock.
        /// </summary>
        public void Close()
        {
            lock (m_lock)
            {
                try
                {
                    if (m_channel != null)
                    {
                        var channel = (ICommunicationObject)m_channel;
                        if (channel.State == CommunicationState.Opened)
                        {
                            channel.Close();
                        }
                        channel.Abort();
                    }
                }
                catch
                {
                }
                finally
                {
                    m_channel = null;
                }

                try
                {
                    ((IDisposable)m_factory)?.Dispose();
                }
                catch
                {
                }
                finally
                {
                    m_factory = null;
                }
            }
        }

        /// <summary>
        /// Only an Opened channel is returned. Null, Created or any other state gives null, and the
        /// caller then sends nothing.
        /// </summary>
        ICommanderApi GetExistingChannel()
        {
            lock (m_lock)
            {
                if (m_channel != null && ((ICommunicationObject)m_channel).State == CommunicationState.Opened)
                {
                    return m_channel;
                }
            }

            return null;
        }

        /// <summary>
        /// A Created, Opening or Opened channel is reused. A closing, closed or faulted channel is
        /// discarded and rebuilt.
        /// Autostart runs before the lock is taken, because it can block for the whole timeout.
        /// </summary>
        async Task<ICommanderApi> GetChannel()
        {
            if (AutoStart.HasValue == true)
            {
                await CommanderInstance.Instance.AutoStart(AutoStart.Value).ConfigureAwait(false);
            }

            lock (m_lock)
            {
                // A missing channel is treated as Closed, so it falls through to the rebuild path
                // below.
                var state = m_channel != null ? ((ICommunicationObject)m_channel).State : CommunicationState.Closed;
                // Created is reusable because WCF opens a channel implicitly on its first call.
                if (state == CommunicationState.Created || state == CommunicationState.Opening || state == CommunicationState.Opened)
                {
                    return m_channel;
                }

                Close();

                // This object is the duplex callback instance. The quotas are raised to
                // int.MaxValue because the default WCF limits, such as a 65536-byte
                // MaxReceivedMessageSize, would reject large search results.
                m_factory = new DuplexChannelFactory<ICommanderApi>(this, new NetNamedPipeBinding
                {
                    MaxReceivedMessageSize = int.MaxValue,
                    ReaderQuotas =
                    {
                        MaxStringContentLength = int.MaxValue,
                        MaxBytesPerRead = int.MaxValue,
                        MaxDepth = int.MaxValue,
                        MaxArrayLength = int.MaxValue
                    }
                }, new EndpointAddress(WCFNamedPipeAddress));

                // The channel is only created here and not opened; the first forwarded call opens
                // it.
                m_channel = m_factory.CreateChannel();

                return m_channel;
            }
        }

        public async Task MakeCallAsync(string a_number)
        {
            var channel = await GetChannel().ConfigureAwait(false);
            await channel.MakeCallAsync(a_number).ConfigureAwait(false);
        }

        /// <summary>
        /// The token is used at three points: WithCancellation on the channel wait, the argument
        /// forwarded to the server, and WithCancellation again on the server call's task.
        /// </summary>
        public async Task<VDCSearchResponse> SearchAsync(ATUri a_searchValue, VDCRequest a_request = null, List<ATGuid> a_adapters = null, CancellationToken? a_cancellationToken = null)
        {
            var channel = await GetChannel().WithCancellation(a_cancellationToken).ConfigureAwait(false);
            return await channel.SearchAsync(a_searchValue, a_request, a_adapters, a_cancellationToken).WithCancellation(a_cancellationToken).ConfigureAwait(false);
        }

        public async Task<VDCSearchResponse> SearchAsync(ATUri[] a_searchValue, VDCRequest a_request = null, List<ATGuid> a_adapters = null, CancellationToken? a_cancellationToken = null)
        {
            var channel = await GetChannel().WithCancellation(a_cancellationToken).ConfigureAwait(false);
            return await channel.SearchAsync(a_searchValue, a_request, a_adapters, a_cancellationToken).WithCancellation(a_cancellationToken).ConfigureAwait(false);
        }

        public async Task<VDCSearchResponse> SearchFulltextAsync(string a_text, VDCRequest a_request = null, List<ATGuid> a_adapters = null, CancellationToken? a_cancellationToken = null)
        {
            var channel = await GetChannel().WithCancellation(a_cancellationToken).ConfigureAwait(false);
            return await channel.SearchFulltextAsync(a_text, a_request, a_adapters, a_cancellationToken).WithCancellation(a_cancellationToken).ConfigureAwait(false);
        }

        public async Task<VDCSearchResponse> SearchAsync(ATUri a_searchValue, VDCRequest a_request, VDCCategory a_category, CancellationToken? a_cancellationToken = null)
        {
            var channel = await GetChannel().WithCancellation(a_cancellationToken).ConfigureAwait(false);
            return await channel.SearchAsync(a_searchValue, a_request, a_category, a_cancellationToken).WithCancellation(a_cancellationToken).ConfigureAwait(false);
        }

        public async Task<VDCSearchResponse> SearchAsync(ATUri[] a_searchValue, VDCRequest a_request, VDCCategory a_category, CancellationToken? a_cancellationToken = null)
        {
            var channel = await GetChannel().WithCancellation(a_cancellationToken).ConfigureAwait(false);
            return await channel.SearchAsync(a_searchValue, a_request, a_category, a_cancellationToken).WithCancellation(a_cancellationToken).ConfigureAwait(false);
        }

        public async Task<VDCSearchResponse> SearchFulltextAsync(string a_text, VDCRequest a_request, VDCCategory a_category, CancellationToken? a_cancellationToken = null)
        {
            var channel = await GetChannel().WithCancellation(a_cancellationToken).ConfigureAwait(false);
            return await channel.SearchFulltextAsync(a_text, a_request, a_category, a_cancellationToken).WithCancellation(a_cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// UIAutomationAsync, SendEmailAsync and ShowActionDlgAsync take no token, so their channel
        /// wait and call run until they finish or fail.
        /// </summary>
        public async Task UIAutomationAsync(CommanderUIElements a_element, object a_input)
        {
            var channel = await GetChannel().ConfigureAwait(false);
            await channel.UIAutomationAsync(a_element, a_input).ConfigureAwait(false);
        }

        public async Task SendEmailAsync(CommanderEMailData a_sendEmailData)
        {
            var channel = await GetChannel().ConfigureAwait(false);
            await channel.SendEmailAsync(a_sendEmailData).ConfigureAwait(false);
        }

        public async Task<Tuple<VDCContact, string>> ShowActionDlgAsync(string a_displayText, CommanderActionDialogMode a_enMode, IntPtr a_hWndParent)
        {
            var channel = await GetChannel().ConfigureAwait(false);
            return await channel.ShowActionDlgAsync(a_displayText, a_enMode, a_hWndParent).ConfigureAwait(false);
        }

        /// <summary>
        /// The observer members are explicit interface implementations, so they are reachable only
        /// through an ICommanderApi reference, as CommanderContactObserver does through m_iapi.
        /// </summary>
        async Task<CommanderContactObserverId> ICommanderApi.CreateContactObserverAsync(VDCRequest a_request, List<ATGuid> a_adapters)
        {
            var channel = await GetChannel().ConfigureAwait(false);
            return await channel.CreateContactObserverAsync(a_request, a_adapters).ConfigureAwait(false);
        }

        async Task<CommanderContactObserverId> ICommanderApi.CreateContactObserverAsync(VDCRequest a_request, VDCCategory a_category)
        {
            var channel = await GetChannel().ConfigureAwait(false);
            return await channel.CreateContactObserverAsync(a_request, a_category).ConfigureAwait(false);
        }

        /// <summary>
        /// ReleaseContactObserver goes through GetExistingChannel, so with no opened channel
        /// nothing is sent and no autostart runs. Exceptions are swallowed, so observer Close and
        /// finalizer paths can call it without failing.
        /// </summary>
        void ICommanderApi.ReleaseContactObserver(CommanderContactObserverId a_id)
        {
            try
            {
                var channel = GetExistingChannel();
                if (channel != null)
                {
                    channel.ReleaseContactObserver(a_id);
                }
            }
             catch
            {
            }
        }

        /// <summary>
        /// Unlike the public SearchAsync overloads, this call does not wrap either await in
        /// WithCancellation; the token is only forwarded to the server.
        /// </summary>
        async Task<Tuple<VDCContact, CommanderContactObserverFlags>> ICommanderApi.SearchForContactObserverAsync(CommanderContactObserverId a_id, ATUri a_searchValue, CancellationToken? a_cancellationToken)
        {
            var channel = await GetChannel().ConfigureAwait(false);
            return await channel.SearchForContactObserverAsync(a_id, a_searchValue, a_cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// InitContactObserver follows the same rule: it is sent only on an already opened channel,
        /// and failures are ignored.
        /// </summary>
        void ICommanderApi.InitContactObserver(CommanderContactObserverId a_id, string a_distinguishedName)
        {
            try
            {
                var channel = GetExistingChannel();
                if (channel != null)
                {
                    channel.InitContactObserver(a_id, a_distinguishedName);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// RemoveFromContactObserver also sends nothing when no opened channel exists.
        /// </summary>
        void ICommanderApi.RemoveFromContactObserver(CommanderContactObserverId a_id, string a_distinguishedName)
        {
            try
            {
                var channel = GetExistingChannel();
                if (channel != null)
                {
                    channel.RemoveFromContactObserver(a_id, a_distinguishedName);
                }
            }
            catch
            {
            }
        }

        public async Task<bool> StartIMSessionAsync(IEnumerable<ATUri> a_members)
        {
            var channel = await GetChannel().ConfigureAwait(false);
            return await channel.StartIMSessionAsync(a_members).ConfigureAwait(false);
        }

        public async Task<bool> NewConversationAsync(IEnumerable<ATUri> a_members, CommanderApiConversationFlags a_flags = CommanderApiConversationFlags.None)
        {
            var channel = await GetChannel().ConfigureAwait(false);
            return await channel.NewConversationAsync(a_members, a_flags).ConfigureAwait(false);
        }

        public async Task<CommanderFeatureFlags> GetFeatureFlagsAsync()
        {
            var channel = await GetChannel().ConfigureAwait(false);
            return await channel.GetFeatureFlagsAsync().ConfigureAwait(false);
        }

        public async Task<CommanderApiClientStateFlags> GetClientStateAsync()
        {
            var channel = await GetChannel().ContinueWithThreadPool(false);
            return await channel.GetClientStateAsync().ContinueWithThreadPool(false);
        }


        // Callback
        public event EventHandler<EventArgs> OnShutdown;
        /// <summary>
        /// OnShutdown and OnPropertiesChanged are raised from the server callbacks below, with this
        /// channel as the sender.
        /// </summary>
        public event EventHandler<ATEventArg<CommanderApiProperties>> OnPropertiesChanged;

        #region IApiCallback
        void ICommanderApiCallback.ContactsChanged(CommanderContactObserverId a_id, List<VDCContact> a_contacts)
        {
            // The observer id and the contact list are packed into one tuple, so every subscribed
            // CommanderContactObserver receives every push and must filter by its own Id.
            ATCSServices.SaveInvoke(OnContactsChanged, this, new ATEventArg<Tuple<CommanderContactObserverId, List<VDCContact>>>(Tuple.Create(a_id, a_contacts)));
        }

        void ICommanderApiCallback.Shutdown()
        {
            ATCSServices.SaveInvoke(OnShutdown, this, EventArgs.Empty);
        }

        void ICommanderApiCallback.PropertiesChanged(CommanderApiProperties a_properties)
        {
            ATCSServices.SaveInvoke(OnPropertiesChanged, this, new ATEventArg<CommanderApiProperties>(a_properties));
        }
        #endregion

        /// <summary>
        /// OnContactsChanged is internal and is subscribed only by CommanderContactObserver after
        /// its CreateAsync succeeds.
        /// </summary>
        internal event EventHandler<ATEventArg<Tuple<CommanderContactObserverId, List<VDCContact>>>> OnContactsChanged;
        #endregion
    }

}
