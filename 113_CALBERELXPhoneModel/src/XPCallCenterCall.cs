/*
 * Wraps a call-center call for the XPhone model and exposes a sequential Id and a PartnerNumber
 * formatted for the telephony component's primary device. The constructor registers observer
 * handlers on the underlying call. A Number change reformats PartnerNumber. An ObjectState of Idle
 * detaches the call, which clears BaseCall and stops observing it. After detaching, PartnerNumber
 * keeps its last value, because UpdateNumber returns early once BaseCall is null.
 */
using System;
using System.Linq;
using System.Threading;
using System.ComponentModel;
using System.ServiceModel;

namespace CALBEREL.XPhone.Model
{
    using Atlas.Model;
    using Atlas.CallCenter.API;

    public class XPCallCenterCall : ATPropertyChangedBase, IExtension<ATCallCenterCall>
    {

        #region Construction

        /// <summary>
        /// Static counter shared by all instances; Interlocked.Increment keeps Ids unique across
        /// threads, and the first Id handed out is 1.
        /// </summary>
        private static long m_nextId = 0;
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak, null, true, true);

        internal XPCallCenterCall(XPComponentTelephony a_component, ATCallCenterCall a_call)
        {
            Id = Interlocked.Increment(ref m_nextId);

            Component = a_component ?? throw new ArgumentNullException(nameof(a_component));

            this.BaseCall = a_call ?? throw new ArgumentNullException(nameof(a_call));
            // Both handlers are registered on the observer before the call is added as a source.
            m_observer.RegisterHandler<ATCallCenterCall>(ATCallCenterCall.NumberProperty,
                (s, c) => { UpdateNumber(); }
                );
            m_observer.RegisterHandler<ATCallCenterObservableBase>(ATCallCenterObservableBase.ObjectStateProperty,
                (s, c) => { if (s.ObjectState == ATCallCenterObjectState.Idle) Detach((ATCallCenterCall)s); }
                );
            m_observer.AddSource(a_call);

            // Initial fill from the current number; if the call is already Idle it is detached
            // right afterwards, so PartnerNumber keeps this first formatted value.
            UpdateNumber();
            if (BaseCall?.ObjectState == ATCallCenterObjectState.Idle) Detach(BaseCall);
        }

        #endregion

        #region Properties

        internal readonly XPComponentTelephony Component;

        /// <summary>
        /// Becomes null once Detach has run for the current call.
        /// </summary>
        internal ATCallCenterCall BaseCall { get; private set; }

        public long Id { get; private set; }

        #region PartnerNumber

        public static readonly ATPropertyInfo PartnerNumberProperty = ATPropertyInfo.Create<XPCallCenterCall>(c => c.PartnerNumber);
        [ATSupportPropertyChanged(true)]
        public XPCallNumber PartnerNumber
        {
            // Reads XPCallNumber.Empty until UpdateNumber first assigns a value.
            get { return AutoGet(XPCallNumber.Empty, nameof(PartnerNumber)); }
            private set { AutoSet(value, nameof(PartnerNumber)); }
        }

        #endregion

        #endregion

        #region Operations

        public override string ToString()
        {
            return $"{nameof(XPCallCenterCall)}({Id}): PartnerNumber={PartnerNumber}";
        }

        #endregion

        #region Internals

        public void Attach(ATCallCenterCall a_owner)
        {
            var owner = a_owner;
            var baseCall = this.BaseCall;
        }

        /// <summary>
        /// Ignores any owner other than the current BaseCall, so a repeated Idle notification finds
        /// BaseCall already null and does nothing.
        /// </summary>
        public void Detach(ATCallCenterCall a_owner)
        {
            if (a_owner != this.BaseCall) return;

            this.BaseCall = null;

            m_observer.RemoveSource(a_owner);
        }

        private void UpdateNumber()
        {
            var baseCall = this.BaseCall;
            if (baseCall == null) return;

            // Built with type Any and Team display format, then attached to the primary device;
            // FormatWithPrimaryDevice may return the same instance when nothing changes.
            var number = new XPCallNumber(
                baseCall.Number,
                XPCallNumberType.Any,
                XPCallNumberDisplayFormat.Team
                )
                .FormatWithPrimaryDevice(this.Component);

            this.PartnerNumber = number;
        }

        #endregion

    }
}
