/*
 * Client-side handle for one subscription. Each key gets a nonzero process-wide number, records
 * the data types it cares about, and forwards state queries and work to a proxy object. Activate,
 * RegisterUpdate, HasData and GetData go through the proxy, which calls FireOnSubscriptionChanged
 * and FireOnDataChanged to raise the key's events, the latter filtered to the key's data types.
 * Unregister or Dispose detaches the key by swapping in the empty proxy and setting Key to 0;
 * after that, Activate and RegisterUpdate throw.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas.UserService {
    public sealed class USMKey : IDisposable {
        public event EventHandler<DataChangedEventArgs> OnDataChanged;
        public event EventHandler<EventArgs> OnSubscriptionChanged;

        /// <summary>
        /// Shared by all keys. Zero is reserved to mean unregistered, so if the counter ever wraps
        /// round to 0 the constructor takes the next value.
        /// </summary>
        static long m_nextKey = 0;
        bool m_disposed = false;
        /// <summary>
        /// Counts data-change notifications since the last subscription change; ToString shows it
        /// as #chg.
        /// </summary>
        int m_dataChanges;

        internal USMKey(USMKeyProxy a_subproxy, ATUriKey a_subscription, USMDataType[] a_dataTypes) {
            SubProxy = a_subproxy;
            Subscription = a_subscription;
            DataTypes = a_dataTypes;
            Key = Interlocked.Increment(ref m_nextKey);
            if (Key == 0)
                Key = Interlocked.Increment(ref m_nextKey);
        }

        public void Dispose() {
            if (m_disposed)
                return;
            // Set before unregistering so that a second Dispose does nothing.
            m_disposed = true;

            Unregister(false);
        }

        #region - Properties: public, internal
        internal USMKeyProxy SubProxy { get; set; }
        public ATUriKey Subscription { get; private set; }
        public USMDataType[] DataTypes { get; private set; }
        public long Key { get; private set; }
        public bool IsActivated { get; private set; }

        public ulong SubscriptionId {
            get { return SubProxy.SubscriptionId; }
        }

        public ATUri User {
            get { return SubProxy.User; }
        }

        public ATUri IMAddress {
            get { return SubProxy.IMAddress; }
        }

        public USMUserStatusFlags UserStatus {
            get { return SubProxy.UserStatus; }
        }

        public bool IsRegistered {
            get { return SubProxy.IsRegistered; }
        }

        public bool IsUnregistered {
            get { return Key == 0; }
        }

        /// <summary>
        /// A key is valid only when its proxy is valid and this key itself has been activated.
        /// </summary>
        public bool IsValid {
            get { return SubProxy.IsValid && IsActivated; }
        }
        #endregion

        #region Utils
        bool VerifyAttached(bool a_throw = true) {
            if (IsUnregistered && a_throw)
                throw new ApplicationException("Key detached");
            return !IsUnregistered;
        }
        #endregion

        public Task<bool> Activate() {
            VerifyAttached();

            // A repeated call does not refire events; it only reports the proxy's activation
            // state.
            if (IsActivated)
                return Task.FromResult(SubProxy.IsActivated);
            IsActivated = true;

            // The subscription-changed event is raised only once the user status is known.
            if (SubProxy.UserStatus != USMUserStatusFlags.Unknown)
                FireOnSubscriptionChanged();
            // If the proxy already holds valid data for this key, handlers get it at once and no
            // queued activation is needed.
            if (SubProxy.IsValidForKey(this)) {
                FireOnDataChanged(SubProxy.ValidDataTypes);
                return Task.FromResult(true);
            }

            return SubProxy.QueueActivate();
        }

        public void Unregister(bool a_fastUnregister = false) {
            if (!VerifyAttached(false))
                return;
            SubProxy.Unregister(this, a_fastUnregister);
            // Replacing the proxy drops this key's reference to the old one.
            SubProxy = USMKeyProxy.Empty;
            IsActivated = false;
            Key = 0;
        }

        public Task RegisterUpdate(USMDataType[] a_dataTypes) {
            VerifyAttached();

            // A null list becomes empty, so DataTypes is never null after an update.
            if (a_dataTypes == null)
                a_dataTypes = new USMDataType[0];
            DataTypes = a_dataTypes;

            return SubProxy.QueueRegisterUpdate(false);
        }

        public bool HasData(USMDataType a_dataType) {
            return SubProxy.HasData(a_dataType, DataTypes);
        }

        public T GetData<T>() {
            return SubProxy.GetData<T>(DataTypes);
        }

        internal void FireOnSubscriptionChanged() {
            try {
                // Resets the change counter, so #chg restarts from zero at each subscription
                // change; exceptions thrown by handlers are swallowed.
                Interlocked.Exchange(ref m_dataChanges, 0);
                OnSubscriptionChanged?.Invoke(this, EventArgs.Empty);
            } catch {
            }
        }

        internal void FireOnDataChanged(IReadOnlyList<USMDataType> a_data) {
            try {
                // Counted even when no handler is attached or no types overlap.
                Interlocked.Increment(ref m_dataChanges);

                if (OnDataChanged != null) {
                    // Only types this key subscribed to are reported. For example, changed {A,B}
                    // with DataTypes {B,C} gives {B}, and nothing is raised when the overlap is
                    // empty.
                    USMDataType[] changed = a_data.Intersect(DataTypes).ToArray();
                    if (changed.Length > 0)
                        ATCSServices.SaveInvoke(OnDataChanged, this, new DataChangedEventArgs(changed));
                }
            } catch {
            }
        }

        #region - ToString: public
        public override string ToString() {
            return string.Format("USMKey({0}): flags={1}, user={2}/{3}, sub={4}, #chg={5}",
                Key,
                ATCSServices.TraceFlags(
                    new Tuple<char, bool>('r', IsRegistered),
                    new Tuple<char, bool>('a', IsActivated),
                    new Tuple<char, bool>('v', IsValid)
                ),
                User, UserStatus,
                SubscriptionId,
                m_dataChanges
            );
        }
        #endregion

        public class DataChangedEventArgs : EventArgs {
            public DataChangedEventArgs(USMDataType[] a_usData) {
                Data = a_usData;
            }
            public USMDataType[] Data { get; private set; }
        }
    }
}
