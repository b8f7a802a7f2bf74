/*
 * Declares three pairs of duplex WCF contracts, for presence, voicemail and telephony, that share
 * one shape. Each service interface has Init as its only operation, and each callback interface
 * has a one-way OnSignal carrying an ATEventTypes value and a string payload as its only
 * operation. Each service contract names its callback contract in both its ATContract and
 * ServiceContract attributes. Every contract requires a session, so a client reaches these events
 * only over a session-capable duplex binding.
 */
using System.ServiceModel;

using CALBEREL.Atlas.Connection;


namespace CALBEREL.Atlas.Events.Wcf.Contracts
{
    #region Presence
    /* IMPORTANT!!!!
     *  Using events via callback duplex does not work, even when clients implement the ICommunication interface.
     *  We had issues in event chain (callback of a callback is crashing..)
     *  We have to use AsyncCallbacks when invoking linked events, or simply rise the events on the same thread!
     */

    [ATContract(typeof(IATEventsDistributorPresenceContract), IsCallback = true)]
    [ATWcfShieldExceptions(true, true)]
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IATEventsDistributorPresenceCallbackContract
    {
        /// <summary>
        /// One-way, so the service sends the message without waiting for a reply, and a failing
        /// client sends no fault back. The name is qualified with the interface so that the three
        /// OnSignal operations stay distinct.
        /// </summary>
        [ATDynamicCallbackInvokerOperationBehavior]
        [OperationContract(Name = "IATEventsDistributorPresenceCallbackContract.OnSignal", IsOneWay = true)]
        void OnSignal(ATEventTypes eventType, string eventData);
    }

    /// <summary>
    /// Both attributes must name the same callback interface, and WCF duplex needs the session that
    /// is required here.
    /// </summary>
    [ATContract(typeof(IATEventsDistributorPresenceContract), CallbackContract = typeof(IATEventsDistributorPresenceCallbackContract))]
    [ATWcfShieldExceptions(true, true)]
    [ServiceContract(CallbackContract = typeof(IATEventsDistributorPresenceCallbackContract), SessionMode = SessionMode.Required)]
    public interface IATEventsDistributorPresenceContract
    {
        /// <summary>
        /// Not one-way, so the caller blocks until the service returns or faults.
        /// </summary>
        [OperationContract(Name = "IATEventsDistributorPresenceContract.Init")]
        void Init();
    }
    #endregion Presence

    #region Voicemail
    [ATContract(typeof(IATEventsDistributorVoicemailContract), IsCallback = true)]
    [ATWcfShieldExceptions(true, true)]
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IATEventsDistributorVoicemailCallbackContract
    {
        /// <summary>
        /// Same one-way signal as the presence callback, for voicemail events.
        /// </summary>
        [ATDynamicCallbackInvokerOperationBehavior]
        [OperationContract(Name = "IATEventsDistributorVoicemailCallbackContract.OnSignal", IsOneWay = true)]
        void OnSignal(ATEventTypes eventType, string eventData);
    }

    [ATContract(typeof(IATEventsDistributorVoicemailContract), CallbackContract = typeof(IATEventsDistributorVoicemailCallbackContract))]
    [ATWcfShieldExceptions(true, true)]
    [ServiceContract(CallbackContract = typeof(IATEventsDistributorVoicemailCallbackContract), SessionMode = SessionMode.Required)]
    public interface IATEventsDistributorVoicemailContract
    {
        [OperationContract(Name = "IATEventsDistributorVoicemailContract.Init")]
        void Init();
    }
    #endregion Voicemail

    #region Telephony
    [ATContract(typeof(IATEventsDistributorTelephonyContract), IsCallback = true)]
    [ATWcfShieldExceptions(true, true)]
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IATEventsDistributorTelephonyCallbackContract
    {
        /// <summary>
        /// Same one-way signal, for telephony events.
        /// </summary>
        [ATDynamicCallbackInvokerOperationBehavior]
        [OperationContract(Name = "IATEventsDistributorTelephonyCallbackContract.OnSignal", IsOneWay = true)]
        void OnSignal(ATEventTypes eventType, string eventData);
    }

    [ATContract(typeof(IATEventsDistributorTelephonyContract), CallbackContract = typeof(IATEventsDistributorTelephonyCallbackContract))]
    [ATWcfShieldExceptions(true, true)]
    [ServiceContract(CallbackContract = typeof(IATEventsDistributorTelephonyCallbackContract), SessionMode = SessionMode.Required)]
    public interface IATEventsDistributorTelephonyContract
    {
        [OperationContract(Name = "IATEventsDistributorTelephonyContract.Init")]
        void Init();
    }
    #endregion Telephony
}
