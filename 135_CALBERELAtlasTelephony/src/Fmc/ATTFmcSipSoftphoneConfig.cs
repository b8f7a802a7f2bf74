using CALBEREL.Atlas.TPL;
using System;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;


namespace CALBEREL.Atlas.Telephony.Fmc
{
    /// <summary>
    /// Event arguments for Fmc Sip Softphone data changes
    /// </summary>
    public class ATTFmcSipSoftphoneDataEventArgs : EventArgs
    {
        /// <summary>
        /// Carries both snapshots so handlers can compare old with new; either may be the
        /// placeholder empty data.
        /// </summary>
        internal ATTFmcSipSoftphoneDataEventArgs(ATTFmcSipSoftphoneData a_newData, ATTFmcSipSoftphoneData a_oldData)
        {
            NewData = a_newData;
            OldData = a_oldData;
        }


        /// <summary>New data</summary>
        public ATTFmcSipSoftphoneData NewData { get; private set; }


        /// <summary>Previous data</summary>
        public ATTFmcSipSoftphoneData OldData { get; private set; }


        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            return string.Format("ATTFmcSipSoftphoneDataEventArgs: Old={0}, New={1}", OldData, NewData);
        }
    }


    #region ATTFmcSipSoftphoneConfig
    /// <summary>
    /// Fmc Sip Softphone Config
    /// </summary>
    public class ATTFmcSipSoftphoneConfig
    {
        // Owner connection
        private readonly IntCltConnection Root;
        // Owner virtual line
        private readonly IntVirtualLine m_virtualLine;
        // event filter data
        private int m_eventFilter = 0;
        // stored config data
        private ATTFmcSipSoftphoneData m_sipSoftphoneData;

        // event queue
        private ATTaskQueueEx m_eventQueue = new ATTaskQueueEx(null);

        /// <summary>Data changed events</summary>
        public event EventHandler<ATTFmcSipSoftphoneDataEventArgs> OnDataChanged;


        /// <summary>Owner connection</summary>
        public IATTConnection Connection
        {
            get { return Root; }
        }


        /// <summary>Owner virtual line</summary>
        public IATTVirtualLine VirtualLine
        {
            get { return m_virtualLine; }
        }


        /// <summary>initializes a new instance of the ATTFmcSipSoftphoneConfig class.</summary>
        /// <param name="a_root">The owner connection/line</param>
        /// <param name="a_virtualLine">Owner virtual line</param>
        internal ATTFmcSipSoftphoneConfig(IntCltConnection a_root, IntVirtualLine a_virtualLine)
        {
            if (a_root == null)
            {
                throw new ArgumentNullException("a_root");
            }
            if (a_virtualLine == null)
            {
                throw new ArgumentNullException("a_virtualLine");
            }
            Root = a_root;
            m_virtualLine = a_virtualLine;
        }


        /// <summary>
        /// Get the current Data
        /// </summary>
        public ATTFmcSipSoftphoneData GetData()
        {
            // The line must be owned by this client before any access; the second argument asks it
            // to enforce this.
            Root.ACOwner(VirtualLine.Guid, true);
            // The cached copy exists only while DataChange events are enabled, and notifications
            // keep it current.
            var data = m_sipSoftphoneData;
            if (data != null)
            {
                return data;
            }
            Root.TelephonyClient.GetSipSoftphoneData(m_virtualLine.GuidStr, out data);
            // "set and forget" no notification, no data saved
            if ((EventFilter & ATTFmcSipSoftphoneDataEvents.DataChange) != 0)
            {
                m_sipSoftphoneData = data;
            }
            return data;
        }


        /// <summary>
        /// Set a new data
        /// </summary>
        /// <param name="a_data"></param>
        public void SetData(ATTFmcSipSoftphoneData a_data)
        {
            if (a_data == null)
            {
                throw new ArgumentNullException("a_data");
            }
            // The cache is not updated here; with DataChange enabled the server's change
            // notification updates it.
            Root.ACOwner(VirtualLine.Guid, true);

            Root.TelephonyClient.SetSipSoftphoneData(m_virtualLine.GuidStr, a_data, null);
        }


        /// <summary>
        /// Get new data in an asynchronous operation.
        /// </summary>
        /// <param name="a_forceUpdate">true to read the current value from telephony server, and update change event filter</param>
        public async Task<ATTFmcSipSoftphoneData> GetDataAsync(bool a_forceUpdate = true)
        {
            Root.ACOwner(VirtualLine.Guid, true);
            ATTFmcSipSoftphoneData data = m_sipSoftphoneData;
            // Passing false returns the cache when present; the default always goes back to the
            // server.
            if (a_forceUpdate == false && data != null)
            {
                return data;
            }
            var ret = await Task.Run<ATTFmcSipSoftphoneData>(() =>
            {
                Root.TelephonyClient.GetSipSoftphoneData(m_virtualLine.GuidStr, out data);
                // Same caching rule as GetData: keep the value only while DataChange events are
                // enabled.
                if ((EventFilter & ATTFmcSipSoftphoneDataEvents.DataChange) != 0)
                {
                    m_sipSoftphoneData = data;
                }
                return data;
            }).ContinueWithThreadPool<ATTFmcSipSoftphoneData>(false);
            return ret;
        }


        /// <summary>
        /// Begins an asynchronous set operation.
        /// </summary>
        /// <param name="a_data"></param>
        /// <returns>returns IAsyncResult.</returns>
        private IAsyncResult BeginSetData(ATTFmcSipSoftphoneData a_data, AsyncCallback a_callback, object a_state)
        {
            if (a_data == null)
            {
                throw new ArgumentNullException("a_data");
            }
            Root.ACOwner(VirtualLine.Guid, true);

            // Completion is signalled through the async key passed to the server call, not when
            // the lambda returns.
            AsyncOperation async = new AsyncOperation("SetData", a_callback, a_state);
            try
            {
                async.StartAsync(() =>
                {
                    Root.TelephonyClient.SetSipSoftphoneData(m_virtualLine.GuidStr, a_data, async.AsyncKey);

                }, null);
            }
            catch
            {
                // Releases the operation when starting it fails, so the caller sees the original
                // exception and nothing is left pending.
                async.Reset();
                throw;
            }
            return async;
        }


        /// <summary>
        /// handles the end of an asynchronous operation.
        /// </summary>
        /// <param name="a_result">IAsyncResult of the set operation.</param>
        private void EndSetData(IAsyncResult a_result)
        {
            // Checks that the result came from a SetData call before ending it; EndInvoke rethrows
            // any failure of the operation.
            AsyncOperation async = AsyncOperation.ValidateEndFunction("SetData", a_result);
            async.EndInvoke();
        }


        /// <summary>
        /// Set new data in an asynchronous operation.
        /// </summary>
        /// <param name="a_data"></param>
        /// <returns>Awaitable task</returns>
        public Task SetDataAsync(ATTFmcSipSoftphoneData a_data)
        {
            // Wraps the Begin/End pair so callers get a Task; a null argument throws inside
            // BeginSetData.
            return System.Threading.Tasks.Task.Factory.FromAsync<ATTFmcSipSoftphoneData>(BeginSetData, EndSetData, a_data, null);
        }


        /// <summary>
        /// Event filter
        /// </summary>
        /// <remarks>
        /// Note that getting and setting this property is thread safe
        /// </remarks>
        public ATTFmcSipSoftphoneDataEvents EventFilter
        {
            get
            {
                return (ATTFmcSipSoftphoneDataEvents)m_eventFilter;
            }
            set
            {
                // Without line ownership the new filter is silently ignored.
                if (!Root.ACOwner(VirtualLine.Guid, false))
                {
                    return;
                }
                // Only a real change clears stale cached data and queues a server update; setting
                // the same value again does nothing.
                if (Interlocked.CompareExchange(ref m_eventFilter, (int)value, m_eventFilter) != (int)value)
                {
                    ResetEventData(value);
                    // Server updates go through the event queue so they run one after another in
                    // the order the filter changed.
                    m_eventQueue.EnqueueAction(() =>
                    {
                        UpdateEventFilter();
                    });
                }
            }
        }


        /// <summary>
        /// Manage the event data for the specified event filter
        /// </summary>
        /// <param name="a_eventFilter">Event filter</param>
        private void ResetEventData(ATTFmcSipSoftphoneDataEvents a_eventFilter)
        {
            if ((a_eventFilter & ATTFmcSipSoftphoneDataEvents.DataChange) == 0)
            {
                m_sipSoftphoneData = null;
            }
        }


        /// <summary>
        /// Apply configuration event filter. 
        /// </summary>
        /// <remarks>
        /// This method always executes in a task.
        /// </remarks>
        private void UpdateEventFilter()
        {
            // Reads the filter again when the task runs, so several quick changes apply the latest
            // value.
            var eventFilter = EventFilter;
            try
            {
                Root.TelephonyClient.EnableFmcSipSoftphoneConfigEvents(eventFilter, null);
                // Clears the cache again in case a notification refilled it after the filter
                // turned DataChange off.
                ResetEventData(eventFilter);
                if ((eventFilter & ATTFmcSipSoftphoneDataEvents.DataChange) != 0)
                {
                    // simulate events
                    ATTFmcSipSoftphoneData data;
                    // Reads the current value once and sends it through the normal change path, so
                    // subscribers get an initial event.
                    Root.TelephonyClient.GetSipSoftphoneData(m_virtualLine.GuidStr, out data);
                    FireDataChanged(data);
                }
            }
            catch { ResetEventData(eventFilter); }
        }


        /// <summary>
        /// Data change notification.
        /// Called by instance router.
        /// </summary>
        /// <param name="a_data"></param>
        internal void FireDataChanged(ATTFmcSipSoftphoneData a_data)
        {
            if (a_data == null)
            {
                return;
            }
            // Notifications are ignored unless DataChange is enabled, so the cache is never filled
            // without them.
            if ((EventFilter & ATTFmcSipSoftphoneDataEvents.DataChange) != 0)
            {
                if (m_sipSoftphoneData == null)
                {
                    // Puts in an empty placeholder so the first real data counts as a change from
                    // empty, not from null.
                    Interlocked.CompareExchange(ref m_sipSoftphoneData, new ATTFmcSipSoftphoneData("", ""), null);
                }
                // Atomic swap, so each notification sees exactly one previous value even when
                // several arrive at once.
                var oldData = Interlocked.Exchange(ref m_sipSoftphoneData, a_data);
                // An unchanged value updates the cache but raises no event.
                if (a_data.Equals(oldData))
                {
                    return;
                }

                // always enquque the event so that Property Change Notification is safe
                m_eventQueue.EnqueueAction(() =>
                {
                    OnDataChanged.SaveInvoke(this, new ATTFmcSipSoftphoneDataEventArgs(a_data, oldData));
                });
            }
        }
    }
    #endregion


    /// <summary>
    /// A class that holds Fmc Sip Softphone Data.
    /// </summary>
    [DataContract]
    public class ATTFmcSipSoftphoneData : ICloneable, IExtensibleDataObject, IEquatable<ATTFmcSipSoftphoneData>
    {
        /// <summary>
        /// SIP Softphone Username.
        /// If no data is set, this property is empty string.
        /// </summary>
        [DataMember]
        public string UserName { get; private set; }


        /// <summary>
        /// SIP Softphone Password.
        /// If no data is set, this property is empty string.
        /// </summary>
        [DataMember]
        public string Password { get; private set; }

        
        /// <summary>
        /// Implements IExtensibleDataObject interface
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }


        /// <summary>
        /// Constructs an object with any data set
        /// </summary>
        /// <param name="a_userName"></param>
        /// <param name="a_password"></param>
        public ATTFmcSipSoftphoneData(string a_userName, string a_password)
        {
            // Null and empty are both stored as the empty string, so the properties are never
            // null.
            UserName = string.IsNullOrEmpty(a_userName) ? "" : a_userName;
            Password = string.IsNullOrEmpty(a_password) ? "" : a_password;
        }


        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="a_other"></param>
        public ATTFmcSipSoftphoneData(ATTFmcSipSoftphoneData a_other)
        {
            // A null source throws here; its properties are never null because every constructor
            // sets them to a string.
            UserName = (string)(a_other.UserName.Clone());
            Password = (string)(a_other.Password.Clone());
        }


        /// <summary>
        /// Create a copy of this instance.
        /// </summary>
        public object Clone()
        {
            return new ATTFmcSipSoftphoneData((string)(UserName.Clone()), (string)(Password.Clone()));
        }


        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            return ATCSServices.CombineHashCodes(UserName, Password);
        }


        /// <summary>
        /// Determines whether this instance and a specified object, which must also be a FmcSipSoftphoneData object, have the same value.
        /// </summary>
        public override bool Equals(object a_obj)
        {
            return this.Equals(a_obj as ATTFmcSipSoftphoneData);
        }


        /// <summary>
        /// Determines whether this instance and a specified object, which must also be a FmcSipSoftphoneData object, have the same value.
        /// </summary>
        public bool Equals(ATTFmcSipSoftphoneData a_other)
        {
            if (ReferenceEquals(a_other, this))
            {
                return true;
            }
            if (null == (object)a_other)
            {
                return false;
            }
            return
                UserName == a_other.UserName &&
                Password == a_other.Password
                ;
        }


        /// <summary>
        /// Returns a value indicating whether two instances of FmcSipSoftphoneData have the same value.
        /// </summary>
        public static bool operator ==(ATTFmcSipSoftphoneData a_sipSoftphoneConfig_a, ATTFmcSipSoftphoneData a_sipSoftphoneConfig_b)
        {
            if (ReferenceEquals(a_sipSoftphoneConfig_a, a_sipSoftphoneConfig_b))
            {
                return true;
            }
            if (null == (object)a_sipSoftphoneConfig_a || null == (object)a_sipSoftphoneConfig_b)
            {
                return false;
            }
            return a_sipSoftphoneConfig_a.Equals(a_sipSoftphoneConfig_b);
        }


        /// <summary>
        /// Returns a value indicating whether two instances of FmcSipSoftphoneData have different values.
        /// </summary>
        public static bool operator !=(ATTFmcSipSoftphoneData a_sipSoftphoneConfig_a, ATTFmcSipSoftphoneData a_sipSoftphoneConfig_b)
        {
            if (ReferenceEquals(a_sipSoftphoneConfig_a, a_sipSoftphoneConfig_b))
            {
                return false;
            }
            if (null == (object)a_sipSoftphoneConfig_a || null == (object)a_sipSoftphoneConfig_b)
            {
                return true;
            }
            return !a_sipSoftphoneConfig_a.Equals(a_sipSoftphoneConfig_b);
        }


        /// <summary>
        /// Converts the value of this instance to the equivalent string representation.
        /// </summary>
        public string Serialize()
        {
            // Empty fields are written as an underscore so both sides of the separator are always
            // present.
            return string.Format("{0}[|]{1}", string.IsNullOrEmpty(UserName) ? "_" : UserName, string.IsNullOrEmpty(Password) ? "_" : Password);
        }


        /// <summary>
        /// Converts the specified string representation of a FmcSipSoftphoneData object to an instance of this class. 
        /// </summary>
        public static ATTFmcSipSoftphoneData Deserialize(string a_data)
        {
            string userName = "";
            string password = "";
            // A null or empty string gives empty username and password rather than an error.
            if (!string.IsNullOrEmpty(a_data))
            {
                // Exactly one separator is required; a username or password containing the
                // separator makes the string invalid.
                string[] strArray = a_data.Split(new string[] { "[|]" }, StringSplitOptions.None);
                if (strArray.Length != 2)
                {
                    throw new ArgumentException("Invalid parameter Format");
                }
                // An underscore reads back as empty, so a real value of a single underscore does
                // not round-trip.
                userName = string.IsNullOrEmpty(strArray[0]) || strArray[0] == "_" ? "" : strArray[0];
                password = string.IsNullOrEmpty(strArray[1]) || strArray[1] == "_" ? "" : strArray[1];
            }
            return new ATTFmcSipSoftphoneData(userName, password);
        }


        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            try
            {
                // The password is always masked; only whether it is set shows up in the text.
                return string.Format("FmcSipSoftphoneData -> Username={0}; Password={1};",
                    string.IsNullOrEmpty(UserName) ? "" : UserName,
                    string.IsNullOrEmpty(Password) ? "" : "***");
            }
            catch { return base.ToString(); }
        }
    }
}
