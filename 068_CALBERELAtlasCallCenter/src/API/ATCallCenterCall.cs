/*
 * Models one caller in a queue, with name, number, joined and leaving times, and the agent
 * handling it. All are observable properties whose setters are internal. Calls are built either
 * from raw values or from a DTO; the DTO form always starts with LeavingTime at DateTime.MinValue.
 * AgentConnected only moves from false to true, through SetCallAsAgentConnected. Extensions are
 * created lazily and thread-safely on first read of Extensions, while HasExtensions and
 * ClearExtensions never create the collection.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;

namespace CALBEREL.Atlas.CallCenter.API
{
    public class ATCallCenterCall : ATCallCenterObservableBase, IATExtensibleObject<ATCallCenterCall>
    {
        [ATSupportPropertyChanged(true)]
        public string Name
        {
            get { return this.AutoGet<string>(); }
            internal set { this.AutoSet(value); }
        }

        [ATSupportPropertyChanged(true)]
        public string Number
        {
            get { return this.AutoGet<string>(); }
            internal set { this.AutoSet(value); }
        }

        /// <summary>
        /// Set only by the constructor and used in ToString.
        /// </summary>
        public string ID { get; private set; }

        public ATCallCenterQueue Queue { get; private set; }

        [ATSupportPropertyChanged(true)]
        public DateTime JoinedTime
        {
            get
            {
                // DateTime.MinValue stands for a time not yet set.
                return this.AutoGet(DateTime.MinValue);
            }
            internal set
            {
                this.AutoSet(value);
            }
        }

        [ATSupportPropertyChanged(true)]
        public DateTime LeavingTime
        {
            get { return this.AutoGet(DateTime.MinValue); }
            internal set { this.AutoSet(value); }
        }

        /// <summary>
        /// ATCallCenterAgent.SetOffline sets this back to null when the agent goes offline.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public ATCallCenterAgent Agent
        {
            get { return this.AutoGet<ATCallCenterAgent>(); }
            internal set
            {
                this.AutoSet(value);
            }
        }

        /// <summary>
        /// Has a private setter: it starts from the constructor argument and afterwards can only be
        /// set to true.
        /// </summary>
        internal bool AgentConnected {get; private set;}

        internal ATCallCenterCall(string a_id, ATCallCenterQueue a_queue, string a_name, string a_number, DateTime a_joinedTime, DateTime a_leavingTime, bool a_agentConnected, ATCallCenterObjectState a_objectState = ATCallCenterObjectState.Online, IATLog a_log = null)
            : base(a_objectState, a_log)
        {
            this.ID = a_id;
            this.Queue = a_queue;
            this.Name = a_name;
            this.Number = a_number;
            this.JoinedTime = a_joinedTime;
            this.LeavingTime = a_leavingTime;
            this.AgentConnected = a_agentConnected;
        }

        /// <summary>
        /// Takes the ID, name, number, joined time and connected flag from the DTO; LeavingTime
        /// always starts at DateTime.MinValue.
        /// </summary>
        internal ATCallCenterCall(ATCallCenterCallDTO a_caller, ATCallCenterQueue a_queue, ATCallCenterObjectState a_objectState = ATCallCenterObjectState.Online, IATLog a_log = null)
            : this(a_caller.ID, a_queue, a_caller.Name, a_caller.Number, a_caller.JoinedTime, DateTime.MinValue, a_caller.Connected, a_objectState, a_log)
        {
        }

        public static readonly ATPropertyInfo NameProperty = ATPropertyInfo.Create<ATCallCenterCall>(cc => cc.Name, true, false);
        public static readonly ATPropertyInfo NumberProperty = ATPropertyInfo.Create<ATCallCenterCall>(cc => cc.Number, true, false);
        public static readonly ATPropertyInfo JoinedTimeProperty = ATPropertyInfo.Create<ATCallCenterCall>(cc => cc.JoinedTime, true, false);
        public static readonly ATPropertyInfo LeavingTimeProperty = ATPropertyInfo.Create<ATCallCenterCall>(cc => cc.LeavingTime, true, false);
        public static readonly ATPropertyInfo AgentProperty = ATPropertyInfo.Create<ATCallCenterCall>(cc => cc.Agent, true, false);

        internal void SetCallAsAgentConnected()
        {
            this.AgentConnected = true;
        }

        internal override void Close()
        {
            if (this.IsClosed)
                return;
            base.Close();
        }

        public override string ToString()
        {
            return "ATCallCenterCall(" + this.ID + ", " + this.Number + ", " + this.Name + ")";
        }

        public IExtensionCollection<ATCallCenterCall> Extensions
        {
            get
            {
                // If two threads both see null, CompareExchange stores only the first new
                // collection and the other is dropped, so every caller reads the same instance.
                if (this.m_extensions == null)
                    Interlocked.CompareExchange<IExtensionCollection<ATCallCenterCall>>(ref this.m_extensions, new ExtensionCollection<ATCallCenterCall>(this), null);
                return this.m_extensions;
            }
        }

        public bool HasExtensions
        {
            get
            {
                // The null-conditional gives null when no collection exists, and GetValueOrDefault
                // turns that into 0, so HasExtensions is false without creating anything.
                int? count = this.m_extensions?.Count;
                return count.GetValueOrDefault() > 0;
            }
        }

        public void ClearExtensions()
        {
            // Does nothing if the collection was never created.
            this.m_extensions?.Clear();
        }

        private IExtensionCollection<ATCallCenterCall> m_extensions;
    }
}
