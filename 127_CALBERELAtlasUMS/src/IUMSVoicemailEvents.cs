using CALBEREL.Atlas.Connection;
using System.ServiceModel;

namespace CALBEREL.Atlas.UMS
{
	#region Contract

    /// <summary>
    /// Contract for voicemail events
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IUMSVoicemailEventsCallbackContract))]
    [ATContract(typeof(IUMSVoicemailEvents), CallbackContract = typeof(IUMSVoicemailEventsCallbackContract))]
    [ATWcfShieldExceptions(true, true)]
    public interface IUMSVoicemailEvents
    {
        /// <summary>
        /// Service is alive
        /// </summary>
        /// <returns>true during service is running</returns>
        [OperationContract(Name = "IUMSVoicemailEvents.IsAlive")]
        bool IsAlive();
    }

	#endregion

	#region Callback-Contract

    /// <summary>
    /// Callback-Contract for IUMSVoicemailEvents
    /// </summary>
    [ServiceContract]
    [ATContract(typeof(IUMSVoicemailEvents), IsCallback = true)]
    [ATWcfShieldExceptions(true, true)]
    public interface IUMSVoicemailEventsCallbackContract
    {
        /// <summary>
        /// Sends an event to the voicemail service
        /// </summary>
        /// <param name="a_key">event key</param>
        /// <param name="a_data">event data</param>
        [OperationContract(Name = "IUMSVoicemailEventsCallbackContract.SendEventToVoicemailService", IsOneWay = true)]
        [ATDynamicCallbackInvokerOperationBehavior]
        void SendEventToVoicemailService(string a_key, string a_data);
    }

	#endregion
}
