/*
 * Receives _IPhoneCmdEvents callbacks from a COM event source and passes each one on to a .NET
 * delegate. Each interface method checks its own public delegate field. When that field is set,
 * the method invokes it with the arguments unchanged; when it is null, the callback returns and
 * does nothing. The delegate fields are the only state, shared between the code that assigns
 * handlers and the caller of the interface methods. Nothing in this class registers the sink with
 * an event source.
 */
namespace CALBEREL.Atlas.Telephony
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;

    /// <summary>
    /// FHidden marks the type as hidden in its type library, so browsers of that library do not
    /// list it. ClassInterfaceType.None stops COM interop from producing a class interface, so COM
    /// callers reach the object only through _IPhoneCmdEvents.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _IPhoneCmdEvents_SinkHelper : _IPhoneCmdEvents
    {
        /// <summary>
        /// There is one field per interface method, and each holds the handler chain for that
        /// callback. The fields are public and mutable, so assigning one replaces the whole chain,
        /// while += or Delegate.Combine appends to it.
        /// </summary>
        public _IPhoneCmdEvents_OnDisplayEventHandler m_OnDisplayDelegate;
        public _IPhoneCmdEvents_OnErrorEventHandler m_OnErrorDelegate;
        public _IPhoneCmdEvents_OnLineStateEventHandler m_OnLineStateDelegate;
        public _IPhoneCmdEvents_OnPhoneStateEventHandler m_OnPhoneStateDelegate;
        public _IPhoneCmdEvents_OnCallStateEventHandler m_OnCallStateDelegate;
        public _IPhoneCmdEvents_OnCallChargeEventHandler m_OnCallChargeDelegate;
        public _IPhoneCmdEvents_OnCentralChargeEventHandler m_OnCentralChargeDelegate;
        public _IPhoneCmdEvents_OnCallNumberEventHandler m_OnCallNumberDelegate;
        public _IPhoneCmdEvents_OnFeatureEventHandler m_OnFeatureDelegate;
        public _IPhoneCmdEvents_OnCallNewEventHandler m_OnCallNewDelegate;
        public _IPhoneCmdEvents_OnCallTransferEventHandler m_OnCallTransferDelegate;
        public _IPhoneCmdEvents_OnCallIdleEventHandler m_OnCallIdleDelegate;
        public _IPhoneCmdEvents_OnCallCompletedEventHandler m_OnCallCompletedDelegate;
        public _IPhoneCmdEvents_OnCallInfoEventHandler m_OnCallInfoDelegate;
        public _IPhoneCmdEvents_OnAgentStateEventHandler m_OnAgentStateDelegate;
        public _IPhoneCmdEvents_OnAgentActivityEventHandler m_OnAgentActivityDelegate;
        public _IPhoneCmdEvents_OnAgentGroupsEventHandler m_OnAgentGroupsDelegate;
        public _IPhoneCmdEvents_OnQueueInfoEventHandler m_OnQueueInfoDelegate;
        public _IPhoneCmdEvents_OnError2EventHandler m_OnError2Delegate;
        public _IPhoneCmdEvents_OnLineChangeEventHandler m_OnLineChangeDelegate;
        public _IPhoneCmdEvents_OnPhoneChangeEventHandler m_OnPhoneChangeDelegate;
        public _IPhoneCmdEvents_OnAgentChangeEventHandler m_OnAgentChangeDelegate;
        public _IPhoneCmdEvents_OnCallChangeEventHandler m_OnCallChangeDelegate;
        public _IPhoneCmdEvents_OnPhoneSnapShotEventHandler m_OnPhoneSnapShotDelegate;
        public _IPhoneCmdEvents_OnLogEventEventHandler m_OnLogEventDelegate;
        public _IPhoneCmdEvents_OnErrorNoKeysEventHandler m_OnErrorNoKeysDelegate;
        public _IPhoneCmdEvents_OnTelChangeEventHandler m_OnTelChangeDelegate;
        public _IPhoneCmdEvents_OnSuccessEventHandler m_OnSuccessDelegate;

        /// <summary>
        /// Nothing in this class reads or writes this field after the constructor sets it to 0; it
        /// keeps whatever integer outside code stores in it.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// The constructor is internal, so only code in this assembly can create a sink. Every
        /// delegate starts empty, so a new sink ignores every callback until a field is assigned.
        /// </summary>
        internal _IPhoneCmdEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnDisplayDelegate = null;
            this.m_OnErrorDelegate = null;
            this.m_OnLineStateDelegate = null;
            this.m_OnPhoneStateDelegate = null;
            this.m_OnCallStateDelegate = null;
            this.m_OnCallChargeDelegate = null;
            this.m_OnCentralChargeDelegate = null;
            this.m_OnCallNumberDelegate = null;
            this.m_OnFeatureDelegate = null;
            this.m_OnCallNewDelegate = null;
            this.m_OnCallTransferDelegate = null;
            this.m_OnCallIdleDelegate = null;
            this.m_OnCallCompletedDelegate = null;
            this.m_OnCallInfoDelegate = null;
            this.m_OnAgentStateDelegate = null;
            this.m_OnAgentActivityDelegate = null;
            this.m_OnAgentGroupsDelegate = null;
            this.m_OnQueueInfoDelegate = null;
            this.m_OnError2Delegate = null;
            this.m_OnLineChangeDelegate = null;
            this.m_OnPhoneChangeDelegate = null;
            this.m_OnAgentChangeDelegate = null;
            this.m_OnCallChangeDelegate = null;
            this.m_OnPhoneSnapShotDelegate = null;
            this.m_OnLogEventDelegate = null;
            this.m_OnErrorNoKeysDelegate = null;
            this.m_OnTelChangeDelegate = null;
            this.m_OnSuccessDelegate = null;
        }

        /// <summary>
        /// Every method below follows the same pattern: test the field, then invoke it. With no
        /// handler, the event is dropped silently. With a multicast delegate, each target runs in
        /// the order it was combined, and an exception from any target skips the remaining targets
        /// and propagates to whoever called this method.
        /// </summary>
        public void OnDisplay(int a, string b)
        {
            if ((this.m_OnDisplayDelegate != null))
            {
                this.m_OnDisplayDelegate(a, b);
            }
        }

        public void OnError(int a, enumTelErrors b, string c)
        {
            if ((this.m_OnErrorDelegate != null))
            {
                this.m_OnErrorDelegate(a, b, c);
            }
        }

        public void OnLineState(int a, enumLineStates b, enumLineStates c)
        {
            if ((this.m_OnLineStateDelegate != null))
            {
                this.m_OnLineStateDelegate(a, b, c);
            }
        }

        public void OnPhoneState(int a, enumPhoneStates b, enumPhoneStates c)
        {
            if ((this.m_OnPhoneStateDelegate != null))
            {
                this.m_OnPhoneStateDelegate(a, b, c);
            }
        }

        /// <summary>
        /// Example: if m_OnCallStateDelegate holds handlers H1 and H2, the call OnCallState(7, x,
        /// y, f1, f2) runs H1(7, x, y, f1, f2) and then H2 with the same five values. If the field
        /// is null, the call returns at once.
        /// </summary>
        public void OnCallState(int a, enumCallStates b, enumCallStates c, enumCallStateFlags d, enumCallStateFlags e)
        {
            if ((this.m_OnCallStateDelegate != null))
            {
                this.m_OnCallStateDelegate(a, b, c, d, e);
            }
        }

        public void OnCallCharge(int a, string b)
        {
            if ((this.m_OnCallChargeDelegate != null))
            {
                this.m_OnCallChargeDelegate(a, b);
            }
        }

        /// <summary>
        /// Unlike most callbacks here, this one has no leading int, only a single string, and the
        /// handler receives exactly that string.
        /// </summary>
        public void OnCentralCharge(string a)
        {
            if ((this.m_OnCentralChargeDelegate != null))
            {
                this.m_OnCentralChargeDelegate(a);
            }
        }

        public void OnCallNumber(int a, enumCallNumbers b, string c)
        {
            if ((this.m_OnCallNumberDelegate != null))
            {
                this.m_OnCallNumberDelegate(a, b, c);
            }
        }

        public void OnFeature(int a, enumFeatures b, enumFeatureStates c)
        {
            if ((this.m_OnFeatureDelegate != null))
            {
                this.m_OnFeatureDelegate(a, b, c);
            }
        }

        public void OnCallNew(int a, int b, enumCallStates c, enumCallStateFlags d)
        {
            if ((this.m_OnCallNewDelegate != null))
            {
                this.m_OnCallNewDelegate(a, b, c, d);
            }
        }

        /// <summary>
        /// b is typed object, so the handler gets whatever value the caller supplied, with no
        /// conversion or check here.
        /// </summary>
        public void OnCallTransfer(int a, object b, enumTransferModes c)
        {
            if ((this.m_OnCallTransferDelegate != null))
            {
                this.m_OnCallTransferDelegate(a, b, c);
            }
        }

        public void OnCallIdle(int a, enumCallStates b, enumCallStates c, enumCallStateFlags d, enumCallStateFlags e)
        {
            if ((this.m_OnCallIdleDelegate != null))
            {
                this.m_OnCallIdleDelegate(a, b, c, d, e);
            }
        }

        public void OnCallCompleted(int a, enumCompleteModes b)
        {
            if ((this.m_OnCallCompletedDelegate != null))
            {
                this.m_OnCallCompletedDelegate(a, b);
            }
        }

        public void OnCallInfo(int a, enumCallInfo b)
        {
            if ((this.m_OnCallInfoDelegate != null))
            {
                this.m_OnCallInfoDelegate(a, b);
            }
        }

        public void OnAgentState(int a, enumAgentStates b, enumAgentStates c, enumAgentStates d, enumAgentStates e)
        {
            if ((this.m_OnAgentStateDelegate != null))
            {
                this.m_OnAgentStateDelegate(a, b, c, d, e);
            }
        }

        /// <summary>
        /// The IStrings reference is handed on as received; this method does not inspect it.
        /// </summary>
        public void OnAgentActivity(int a, string b, IStrings c)
        {
            if ((this.m_OnAgentActivityDelegate != null))
            {
                this.m_OnAgentActivityDelegate(a, b, c);
            }
        }

        public void OnAgentGroups(int a, IStrings b, IStrings c)
        {
            if ((this.m_OnAgentGroupsDelegate != null))
            {
                this.m_OnAgentGroupsDelegate(a, b, c);
            }
        }

        public void OnQueueInfo(int a, enumQueueInfo b)
        {
            if ((this.m_OnQueueInfoDelegate != null))
            {
                this.m_OnQueueInfoDelegate(a, b);
            }
        }

        /// <summary>
        /// This is separate from OnError. A handler attached only to m_OnErrorDelegate does not run
        /// for OnError2 or OnErrorNoKeys calls, because each method reads only its own field.
        /// </summary>
        public void OnError2(int a, enumTelErrors b, string c, string d)
        {
            if ((this.m_OnError2Delegate != null))
            {
                this.m_OnError2Delegate(a, b, c, d);
            }
        }

        public void OnLineChange(int a, enumLineStates b, enumLineStates c, enumLineChange d, enumFeatures e)
        {
            if ((this.m_OnLineChangeDelegate != null))
            {
                this.m_OnLineChangeDelegate(a, b, c, d, e);
            }
        }

        public void OnPhoneChange(int a, enumPhoneStates b, enumPhoneStates c, enumPhoneChange d, enumFeatures e)
        {
            if ((this.m_OnPhoneChangeDelegate != null))
            {
                this.m_OnPhoneChangeDelegate(a, b, c, d, e);
            }
        }

        public void OnAgentChange(int a, enumAgentStates b, enumAgentStates c, enumAgentChange d)
        {
            if ((this.m_OnAgentChangeDelegate != null))
            {
                this.m_OnAgentChangeDelegate(a, b, c, d);
            }
        }

        /// <summary>
        /// This is the widest callback: all eight arguments pass through in the same order, so the
        /// handler sees a through h exactly as they were delivered.
        /// </summary>
        public void OnCallChange(int a, enumCallStates b, enumCallStates c, enumCallStateFlags d, enumCallStateFlags e, enumCallChange f, enumCallNumbers g, enumCallInfo h)
        {
            if ((this.m_OnCallChangeDelegate != null))
            {
                this.m_OnCallChangeDelegate(a, b, c, d, e, f, g, h);
            }
        }

        /// <summary>
        /// The PhoneSnapShot reference goes to the handler as received, with no null check on b
        /// itself; only the delegate field is tested.
        /// </summary>
        public void OnPhoneSnapShot(int a, PhoneSnapShot b)
        {
            if ((this.m_OnPhoneSnapShotDelegate != null))
            {
                this.m_OnPhoneSnapShotDelegate(a, b);
            }
        }

        /// <summary>
        /// Here the first argument is an enumLogModes2 value and the second is a short, unlike the
        /// int-first shape of most other methods in this class.
        /// </summary>
        public void OnLogEvent(enumLogModes2 a, short b, string c, string d, string e)
        {
            if ((this.m_OnLogEventDelegate != null))
            {
                this.m_OnLogEventDelegate(a, b, c, d, e);
            }
        }

        public void OnErrorNoKeys(int a, enumTelErrors b, string c, string d, string e, string f)
        {
            if ((this.m_OnErrorNoKeysDelegate != null))
            {
                this.m_OnErrorNoKeysDelegate(a, b, c, d, e, f);
            }
        }

        /// <summary>
        /// Both b and c are untyped objects forwarded unchanged; interpreting them is left entirely
        /// to the handler.
        /// </summary>
        public void OnTelChange(enumTelChange a, object b, object c)
        {
            if ((this.m_OnTelChangeDelegate != null))
            {
                this.m_OnTelChangeDelegate(a, b, c);
            }
        }

        /// <summary>
        /// Like every other callback, this one does nothing unless m_OnSuccessDelegate has been
        /// assigned, and the three strings pass through without being checked for null or empty.
        /// </summary>
        public void OnSuccess(int a, string b, string c, string d)
        {
            if ((this.m_OnSuccessDelegate != null))
            {
                this.m_OnSuccessDelegate(a, b, c, d);
            }
        }
    }
}
