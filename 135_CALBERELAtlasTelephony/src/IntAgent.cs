using System;
using System.Threading.Tasks;
using System.ServiceModel;
using CALBEREL.Atlas.Model;

namespace CALBEREL.Atlas.Telephony
    {
    /// <summary>
    /// IATTAgent implementation
    /// </summary>
    public class IntAgent : IATTAgent, IATExtensibleObject<IATTAgent>, IExtensibleObject<IATTAgent>
        {
        /// <summary>
        /// Bit mask tested against the snapshot's LineState in IsInService; only this bit is read.
        /// </summary>
        private const int c_lineStateInService = 128;

        private readonly IntCltConnection   m_root;
        private readonly IntLine            m_line;
        private readonly PhoneSnapShotClass m_activeSnapShot;
        private object m_tag;

        #region CTor

        internal IntAgent(IntCltConnection a_root, IntLine a_line, PhoneSnapShotClass a_activeSnapShot)
            {
            if (a_root == null)           { throw new ArgumentNullException("a_root"); }
            if (a_line == null)           { throw new ArgumentNullException("a_line"); }
            if (a_activeSnapShot == null) { throw new ArgumentNullException("a_activeSnapShot"); }
            m_root = a_root;
            m_line = a_line;
            m_activeSnapShot = a_activeSnapShot;
            }

        public override string ToString()
            {
            return String.Format("ATTAgent({0}, {1})", Line.Name, Line.Address);
            }

        #endregion

        #region Internal functions

        /// <summary>
        /// A handler that throws is logged and swallowed, so a subscriber can never break the
        /// caller that raised the change.
        /// </summary>
        internal void FireOnAgentChange(enumAgentStates a_nNewState, enumAgentStates a_nOldState, enumAgentChange a_nAgentChange)
            {
            try
                {
                if (OnAgentChange != null) { OnAgentChange(this, a_nNewState, a_nOldState, a_nAgentChange); }
                }
            catch (Exception ex) { ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntAgent.FireOnAgentChange", "OnAgentChange failed: {0}", ex); }
            }

        internal void FireOnError(enumTelErrors a_nError, string a_sText)
            {
            try
                {
                // Subscribers receive the localized text from ParseAndLocalizeError, not the raw
                // a_sText.
                if (OnAgentError != null) { OnAgentError(this, a_nError, Services.ParseAndLocalizeError(a_nError, a_sText).Item1); }
                } 
            catch (Exception ex) { ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntAgent.FireOnError", "OnAgentError failed: {0}", ex); }
            }
        #endregion

        #region Public interface

        public event ATTOnAgentChangeEventHandler OnAgentChange;
        public event ATTOnAgentErrorEventHandler  OnAgentError;

        /// <summary>
        /// Application-defined data that is associated with the current <see cref="T:CALBEREL.Atlas.Telephony.IATTAgent"/> object instance.
        /// </summary>
        public object Tag
            {
            get { return m_tag; }
            set { m_tag = value; }
            }

        /// <summary>
        /// Line to which the current <see cref="T:CALBEREL.Atlas.Telephony.IATTAgent"/> object instance belongs
        /// </summary>
        public IATTLine Line
            {
            get { return m_line; }
            }

        /// <summary>
        /// This is very interesting: An agent has valid states if a line is monitored.
        /// If a line is monitored, the complete config is loaded, incl. "enable agent".
        /// So states are valid as long as a line is monitored.
        /// </summary>
        public enumAgentStates ValidStates
            {
            get
                {
                // Each read first calls ACOwner with true on the virtual line; the shown code does
                // not reveal what that check does when the caller lacks access.
                m_root.ACOwner(m_line.VirtualLine.Guid, true);
                // Agent states only count when EnableAgent is set in the line config; otherwise
                // Unknown is returned even if states are configured.
                if (m_activeSnapShot.GetLineProperty<bool>("EnableAgent", false))
                    { return m_activeSnapShot.GetLineProperty<enumAgentStates>("AgentStates", enumAgentStates.AGENTSTATE_UNKNOWN); }
                return enumAgentStates.AGENTSTATE_UNKNOWN;
                }
            }

        /// <summary>
        /// Gets the states the agent may change to.
        /// If they cannot be retrieved, the possible new states are unknown.
        /// </summary>
        public enumAgentStates ValidNewStates
            {
            get
                {
                m_root.ACOwner(m_line.VirtualLine.Guid, true);
                try
                    {
                    enumAgentStates state, validStates, validNewStates;
                    // The out parameters are passed as (state, validNewStates, validStates);
                    // State's getter passes the last two in the other order, so check the
                    // signature before editing either call.
                    m_activeSnapShot.GetAgentState(out state, out validNewStates, out validStates);
                    return validNewStates;
                    }
                catch { }
                return enumAgentStates.AGENTSTATE_UNKNOWN;
                }
            }

        public string Activity
            { 
            get
                {
                m_root.ACOwner(m_line.VirtualLine.Guid, true);
                try
                    {
                    string activityStr;
                    IStrings stringIdsArgs;
                    m_activeSnapShot.GetAgentActivity(out activityStr, out stringIdsArgs);
                    return activityStr;
                    }
                catch { }
                return null;
                }
            }

        /// <summary>
        /// Gets a value indicating whether this agent is enabled
        ///   -> SnapShot::EnableAgent
        /// </summary>
        public bool IsEnabled
            {
            get
                {
                // Uses ACMonitor with false here, while the state getters use ACOwner with true;
                // these properties only need the line to be monitored.
                return m_root.ACMonitor(m_line.VirtualLine.Guid, false)
                    && m_activeSnapShot.GetLineProperty<bool>("EnableAgent", false);
                }
            }

        /// <summary>
        /// Gets a value indicating whether this agent is in service.
        /// This requires that the phone --of which this agent has control-- is in service.
        ///                   -> SnapShot::EnableAgent and -> SnapShot::LineState in service
        /// </summary>
        public bool IsInService
            {
            get
                {
                // In service requires all three: monitored, the in-service LineState bit set, and
                // the agent enabled.
                return m_root.ACMonitor(m_line.VirtualLine.Guid, false)
                    && ((int)m_activeSnapShot.LineState & c_lineStateInService) != 0
                    && m_activeSnapShot.GetLineProperty<bool>("EnableAgent", false);
                }
            }

        #region Login / Logoff

        /// <summary>
        /// Initiates agent login. Throws if the line is not open.
        /// </summary>
        /// <param name="a_sAgentID"></param>
        /// <param name="a_sAgentPIN"></param>
        public void Login(string a_sAgentID, string a_sAgentPIN)
            {
            // Checks the line is open, then ownership, and only then sends the request; a closed
            // line throws before anything goes out.
            m_line.ThrowOpen();
            m_root.ACOwner(m_line.VirtualLine.Guid, true);
      
            // call async like a sync call
            m_root.TelephonyClient.AgentLogin(m_line.GuidStrVirtualLine, m_line.GuidStr, a_sAgentID, a_sAgentPIN, null, ATTCltRoot.AsyncAgentKey);
            }  //Login

        /// <summary>
        /// Initiates agent logoff. Throws if the line is not open.
        /// </summary>
        public void Logoff()
            {
            m_line.ThrowOpen();
            m_root.ACOwner(m_line.VirtualLine.Guid, true);
      
            // call async like a sync call
            m_root.TelephonyClient.AgentLogoff(m_line.GuidStrVirtualLine, m_line.GuidStr, null, null, ATTCltRoot.AsyncAgentKey);
            } // Logoff

        #endregion //Login / Logoff

        /// <summary>
        /// Gets or sets the current state of the <see cref="T:CALBEREL.Atlas.Telephony.IATTAgent"/>.
        /// </summary>
        /// <value>
        ///   The state.
        /// </value>
        public enumAgentStates State
            {
            get
                {
                // Reading State needs ACMonitor; setting it needs an open line and ACOwner.
                m_root.ACMonitor(m_line.VirtualLine.Guid, true);
                try
                    {
                    enumAgentStates state, validStates, validNewStates;
                    m_activeSnapShot.GetAgentState(out state, out validStates, out validNewStates);
                    return state;
                    }
                catch { }
                return enumAgentStates.AGENTSTATE_UNKNOWN;
                }
            set
                {
                m_line.ThrowOpen();
                m_root.ACOwner(m_line.VirtualLine.Guid, true);
        
                // call async like a sync call
                m_root.TelephonyClient.SetAgentState(m_line.GuidStrVirtualLine, m_line.GuidStr, null, (int)value, null, ATTCltRoot.AsyncAgentKey);
                }
            }

        #region Async access

        #region Login / Logoff

        private IAsyncResult BeginLogin(string a_sAgentID, string a_sAgentPIN, AsyncCallback a_callback, object a_state)
            {
            m_line.ThrowOpen();
            m_root.ACOwner(m_line.VirtualLine.Guid, true);

            // The operation's AsyncKey, not the shared AsyncAgentKey, goes with the request so
            // this call's completion can be matched to it.
            var asyncResult = new AsyncOperation("Login", a_callback, a_state);
            try
                {
                asyncResult.StartAsync(
                    () =>
                        {
                        // call async like a sync call
                        m_root.TelephonyClient.AgentLogin(m_line.GuidStrVirtualLine, m_line.GuidStr, a_sAgentID, a_sAgentPIN, null, asyncResult.AsyncKey);
                        }, null);
                }
            catch { asyncResult.Reset(); throw; }
            return asyncResult;
            }

        private void EndLogin(IAsyncResult a_result)
            {
            // Validates that the result came from a "Login" operation before waiting on it; the
            // name has to match the one given in BeginLogin.
            var ao = AsyncOperation.ValidateEndFunction("Login", a_result);
            ao.EndInvoke();
            }

        public Task LoginAsync(string a_sAgentID, string a_sAgentPIN)
            {
            return Task.Factory.FromAsync(BeginLogin, EndLogin, a_sAgentID, a_sAgentPIN, null);
            }

        /// <summary>
        /// Initiates agent logoff. Throws if the line is not open.
        /// </summary>
        private IAsyncResult BeginLogoff(AsyncCallback a_callback, object a_state)
            {
            m_line.ThrowOpen();
            m_root.ACOwner(m_line.VirtualLine.Guid, true);

            var asyncResult = new AsyncOperation("Logoff", a_callback, a_state);
            try
                {
                asyncResult.StartAsync(
                    () =>
                        {
                        // call async like a sync call
                        m_root.TelephonyClient.AgentLogoff(m_line.GuidStrVirtualLine, m_line.GuidStr, null, null, asyncResult.AsyncKey);
                        }, null);
                }
            catch { asyncResult.Reset(); throw; }
            return asyncResult;
            }

        private void EndLogoff(IAsyncResult a_result)
            {
            var ao = AsyncOperation.ValidateEndFunction("Logoff", a_result);
            ao.EndInvoke();
            }

        public Task LogoffAsync()
            {
            return Task.Factory.FromAsync(BeginLogoff, EndLogoff, null);
            }

        #endregion //Login / Logoff

        #region SetState

        private IAsyncResult BeginSetState(enumAgentStates a_agentState, AsyncCallback a_callback, object a_state)
            {
            m_line.ThrowOpen();
            m_root.ACOwner(m_line.VirtualLine.Guid, true);

            var asyncResult = new AsyncOperation("SetState", a_callback, a_state);
            try
                {
                asyncResult.StartAsync(
                    () =>
                        {
                        // call async like a sync call
                        m_root.TelephonyClient.SetAgentState(m_line.GuidStrVirtualLine, m_line.GuidStr, null, (int)a_agentState, null, asyncResult.AsyncKey);
                        }, null);
                }
            catch { asyncResult.Reset(); throw; }
            return asyncResult;
            }

        private void EndSetState(IAsyncResult a_result)
            {
            var ao = AsyncOperation.ValidateEndFunction("SetState", a_result);
            ao.EndInvoke();
            }

        public Task SetStateAsync(enumAgentStates a_agentState)
            {
            return Task.Factory.FromAsync(BeginSetState, EndSetState, a_agentState, null);
            }

        #endregion //SetState

        #endregion // Async access

        #region Helper Properties

        public bool CanLogin
            {
            // Only the Logged bits are compared: login is possible only when they equal LoggedOff
            // and the agent is in service.
            get { return this.IsInService && (State & enumAgentStates.AGENTSTATE_MASK) == enumAgentStates.AGENTSTATE_LOGGEDOFF; }
            }

        public bool CanLogoff
            {
            // Any Logged value above LoggedOff counts as logged in; CanSetState uses the same
            // test.
            get { return this.IsInService && (State & enumAgentStates.AGENTSTATE_MASK) > enumAgentStates.AGENTSTATE_LOGGEDOFF; }
            }

        public bool CanSetState
            {
            get { return this.IsInService && (State & enumAgentStates.AGENTSTATE_MASK) > enumAgentStates.AGENTSTATE_LOGGEDOFF; }
            }
        #endregion

        #endregion
        #region IExtensibleObject implementation

        IExtensionCollection<IATTAgent> m_extensions;

        public IExtensionCollection<IATTAgent> Extensions
            {
            get {
                if (m_extensions == null)
                    {
                    // CompareExchange makes sure only one collection is ever published when
                    // threads race; a losing thread's new instance is discarded.
                    System.Threading.Interlocked.CompareExchange(ref m_extensions, new ExtensionCollection<IATTAgent>(this), null);
                    }
                return m_extensions;
                }
            }

        /// <summary>
        /// Checks if there are extensions. This is useful if you have your own syncronisation of these collections 
        /// and therfore would not use independant locks.
        /// </summary>
        public bool HasExtensions
            {
            get { return m_extensions != null && m_extensions.Count > 0; }
            }

        /// <summary>
        /// Removes all extensons.
        /// </summary>
        public void ClearExtensions()
            {
            if (m_extensions != null) { m_extensions.Clear(); }
            }
        #endregion
        }  //class IntAgent
    }
