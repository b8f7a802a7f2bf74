using System.Linq;
using System.ServiceModel;
using CALBEREL.Atlas.Connection;


namespace CALBEREL.Atlas.UMS
{
	#region Callback-Contract
    /// <summary>
    /// Callback-Contract for IUMSVoicemailModelConfig
    /// </summary>
    [ServiceContract]
    [ATContract(typeof(IUMSVoicemailModelConfig), IsCallback = true)]
    [ATWcfShieldExceptions(true, true)]
    public interface IUMSVoicemailModelConfigCallbackContract
    {
        /// <summary>
        /// 
        /// Service calls this to send Event-Param to modelview
        /// </summary>
        /// <param name="a_eventBack">value from UMSVxmlEventsBack</param>
        /// <param name="a_bLastEvent">gibt an ob method nachgelagert wird (Aktion/Event wird eigelöst)</param>
        [OperationContract(Name = "IUMSVoicemailModelConfigCallbackContract.OnEventBackToModel", IsOneWay = true)]
		[ATDynamicCallbackInvokerOperationBehavior]
        void OnEventBackToModel(
                                string a_eventBack,
                                bool a_bLastEvent,
                                string a_infoPlay,
                                string a_infoRecord,
                                string a_infoStop,
                                string a_infoSave,
                                string a_infoCancel);
    }
	#endregion


}
