/*
 * Keeps a live, read-only collection of the user's telephony authentications in step with a remote
 * user service. The list is loaded on StartAsync and after each reconnection, and is replaced by
 * pushes through the service callback. Every refresh merges by Account: matching entries are
 * updated in place, new ones are added and absent ones are removed. Stop clears the list and turns
 * server events off, and Dispose stops the service for good.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony.Authentication;
using CALBEREL.Atlas.TPL;

using Unity;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Telephony
{
    public sealed class ATTUserService : ATPropertyChangedBase, IDisposable, ITelephonyUserServiceCallback
    {
        public static readonly ATPropertyInfo IsStartedProperty = ATPropertyInfo.Create<ATTUserService>(c => c.IsStarted, true, false);
        public static readonly ATPropertyInfo AuthenticationsProperty = ATPropertyInfo.Create<ATTUserService>(c => c.Authentications, false, false);

        private readonly ATContractWrapper<ITelephonyUserService, ITelephonyUserServiceCallback> m_service;
        private readonly ATObservableCollection<ATTAuthentication> m_authentications = new ATObservableCollection<ATTAuthentication>(true);
        private readonly IATLog Log;
        private bool m_disposed;

        public ATTUserService(IUnityContainer a_unity, IATLog a_log = null)
        {
            Log = ATLogVerifier.Verify(a_log);
            // Callers get a read-only view over the private collection, so they see every change
            // but cannot edit it.
            Authentications = new ATReadOnlyObservableCollection<ATTAuthentication>(m_authentications, true);
            // The wrapper receives this instance as its callback target, so server pushes arrive
            // in OnAuthenticationsChanged.
            m_service = ATContractWrapper<ITelephonyUserService, ITelephonyUserServiceCallback>.Create(a_unity, this);
            m_service.OnConnected += m_service_OnConnected;
            m_service.OnDisconnected += m_service_OnDisconnected;
        }

        public void Dispose()
        {
            // The flag makes a repeated Dispose a no-op.
            if (!m_disposed)
            {
                m_disposed = true;
                IsStarted = false;
                m_service.SafeDispose();
            }
        }

        /// <summary>
        /// Authentication calls are only used when the connected client version is at least the
        /// Auth level; otherwise refreshes just empty the list.
        /// </summary>
        public bool IsFeatureAuthenticationSupported => (m_service.ClientVersion >= CALBEREL.Atlas.Connection.ATClientVersionInfo.Auth);

        [ATSupportPropertyChanged(true)]
        public bool IsStarted
        {
            get { return AutoGet(false); }
            private set { AutoSet(value); }
        }

        public async Task StartAsync()
        {
            if (m_disposed)
                throw new ObjectDisposedException("ATTUserService");
            if (IsStarted)
                throw new InvalidOperationException();

            // IsStarted must be set before the refresh, because RefreshAuthentications clears the
            // list and returns while not started. Load errors are only logged, so the service
            // stays started and fills on the next connection or push.
            IsStarted = true;
            try
            {
                await RefreshAuthentications().ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                Log.ERROR(ex);
            }
        }

        public void Stop()
        {
            if (m_disposed || !IsStarted)
                return;

            IsStarted = false;
            m_authentications.Clear();
            // Errors while turning events off are ignored, so Stop always leaves the service
            // stopped and the list empty.
            try
            {
                if (m_service.IsConnected && IsFeatureAuthenticationSupported)
                    m_service.Interface.EnableAuthenticationEvents(false, null);
            }
            catch
            {
            }
        }

        public ATReadOnlyObservableCollection<ATTAuthentication> Authentications { get; private set; }

        public async Task<ATTChangeAuthenticationResult> ChangeAuthentication(ATTAuthentication a_authentication, string a_password, bool? a_skip = null, string a_options = null)
        {
            if (m_disposed)
                throw new ObjectDisposedException("ATTUserService");
            if (!IsStarted)
                throw new InvalidOperationException();
            if (!IsFeatureAuthenticationSupported)
                throw new NotSupportedException();
            if (a_authentication == null)
                throw new ArgumentNullException(/*dbg*/nameof(a_authentication));
            // The option "Simulate" with a non-zero value lets an authentication that is not in
            // the list through.
            if (!m_authentications.Contains(a_authentication) && ATTCltRoot.GetOptionInt(a_options, "Simulate", 0) == 0)
                throw new ArgumentOutOfRangeException(/*dbg*/nameof(a_authentication));

            try
            {
                var res = await m_service.Interface.ChangeAuthentication(a_authentication.Account, a_password, a_skip, a_options).ContinueWithThreadPool();
                // The local entry is updated only when the server returns data for the same
                // account.
                if (res.Item2 != null && res.Item2.Account == a_authentication.Account)
                    a_authentication.Update(res.Item2);
                return res.Item1;
            }
            catch (Exception ex)
            {
                Log.ERROR(ex);
                throw;
            }
        }

        /// <summary>
        /// As an async void event handler it must catch everything itself, because an escaping
        /// exception could not be observed by the caller.
        /// </summary>
        private async void m_service_OnConnected(object sender, ATEventArg<bool> e)
        {
            try
            {
                await RefreshAuthentications().ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                Log.ERROR(ex);
            }
        }
        private void m_service_OnDisconnected(object sender, ATEventArg<string> e)
        {
        }
        /// <summary>
        /// A null list means pull: when connected, events are enabled and the full list is fetched;
        /// when disconnected nothing changes. A pushed list is edited in place, with Unused entries
        /// removed first.
        /// </summary>
        private async Task RefreshAuthentications(List<ATTAuthentication> a_authentications = null)
        {
            if (!IsStarted || !IsFeatureAuthenticationSupported)
            {
                m_authentications.Clear();
                return;
            }

            if (a_authentications == null)
            {
                if (m_service.IsConnected)
                {
                    m_service.Interface.EnableAuthenticationEvents(true, null);
                    a_authentications = await m_service.Interface.GetAuthenticationsAsync(true, null).ContinueWithThreadPool();
                }
            }
            else
            {
                a_authentications.RemoveAll(a => (a.Status == ATTAuthenticationStatus.Unused));
            }

            if (a_authentications == null)
                return;
            // The predicate updates an existing entry whose Account matches the incoming one and
            // reports the match.
            foreach (var authentication in a_authentications)
            {
                m_authentications.TryAdd(authentication, a =>
                {
                    if (a.Account == authentication.Account)
                    {
                        a.Update(authentication);
                        return true;
                    }
                    else
                        return false;
                });
            }

            // A snapshot is enumerated because entries are removed during the loop. Example:
            // current {A,B}, incoming {B,C} gives B updated, C added and A removed.
            foreach (var authentication in m_authentications.ToList())
            {
                if (!a_authentications.Any(a => a.Account == authentication.Account))
                    m_authentications.Remove(authentication);
            }
        }

        void ITelephonyUserServiceCallback.OnAuthenticationsChanged(List<ATTAuthentication> a_authentications)
        {
            try
            {
                // With a pushed list the refresh never awaits, so the merge finishes before this
                // call returns.
                RefreshAuthentications(a_authentications).Forget();
            }
            catch (Exception ex)
            {
                Log.ERROR(ex);
            }
        }
    }
}
