using CALBEREL.Atlas.Connection;
using System.ServiceModel;
using System.Runtime.Serialization;
using System.Collections.Generic;
using CALBEREL.Atlas.Model;

namespace CALBEREL.Atlas.UMS
{
	#region Contract

    /// <summary>
    /// Contract in IUMSFaxConfig.
    /// </summary>
	[ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IUMSFaxMonitoringCallbackContract))]
    [ATContract(typeof(IUMSFaxMonitoring), CallbackContract = typeof(IUMSFaxMonitoringCallbackContract))]
    [ATWcfShieldExceptions(true, true)]
    public interface IUMSFaxMonitoring
    {
        /// <summary>
        /// Lets a client check that the monitoring service still answers.
        /// </summary>
        [OperationContract(Name = "IUMSFaxMonitoring.IsAlive")]
        bool IsAlive();

        /// <summary>
        /// The Result* operations report back answers to requests sent through SendToFaxService;
        /// a_id is the ref-id of that request so the answer can be matched to it.
        /// </summary>
        [OperationContract(Name = "IUMSFaxMonitoring.ResultExecuteAction")]
        void ResultExecuteAction(string a_id, string a_userId, string a_action, int a_result);

        /// <summary>
        /// a_result carries a status code alongside the raw data; it is an int here rather than the
        /// UMSFaxQueueResult enum.
        /// </summary>
        [OperationContract(Name = "IUMSFaxMonitoring.ResultGetSnapshot")]
        void ResultGetSnapshot(string a_id, string a_userId, int a_result, byte[] a_data);

        /// <summary>
        /// a_jobId names the queried job; JobNotFound in UMSFaxQueueResult covers a job that does
        /// not exist.
        /// </summary>
        [OperationContract(Name = "IUMSFaxMonitoring.ResultGetJob")]
        void ResultGetJob(string a_id, string a_userId, int a_jobId, int a_result, byte[] a_data);

        /// <summary>
        /// Unlike the other results this one has no user id, and the suspended state arrives as an
        /// int in a_data.
        /// </summary>
        [OperationContract(Name = "IUMSFaxMonitoring.ResultIsQueueSuspended")]
        void ResultIsQueueSuspended(string a_id, int a_result, int a_data);

        /// <summary>
        /// Catch-all result carrying an int, a string and a byte payload, for actions without a
        /// dedicated result operation.
        /// </summary>
        [OperationContract(Name = "IUMSFaxMonitoring.ResultGeneric")]
        void ResultGeneric(string a_id, string a_userId, string a_action, int a_jobId, int a_result, int a_dataInt, string a_dataString, byte[] a_data);
    }

    /// <summary>
    /// Fax-Queue status
    /// </summary>
    [DataContractAttribute]
    public enum UMSFaxQueueJobStatus
    {
		/// <summary>
		/// Unknown status
		/// </summary>
		[EnumMember]
        Unknown = 0,

        /// <summary>
        /// Has been received
        /// </summary>
        [EnumMember]
        Arrived = 1,

        /// <summary>
        /// Ready to send
        /// </summary>
        [EnumMember]
        ReadyToSend = 2,

        /// <summary>
        /// Sending
        /// </summary>
        [EnumMember]
        Sending = 3,

        /// <summary>
        /// Stopped sending
        /// </summary>
        [EnumMember]
        Suspended = 4,
    }

    /// <summary>
    /// Result for queue commands in IUMSFaxConfig.
    /// </summary>
    [DataContractAttribute]
    public enum UMSFaxQueueResult
    {
        /// <summary>
        /// The values are fixed explicitly so that their numbers stay stable across the wire.
        /// </summary>
        [EnumMember]
        Success = 0,

        /// <summary>
        /// Reported when the fax service cannot be reached.
        /// </summary>
        [EnumMember]
        ServiceNotAvailable = 1,

        /// <summary>
        /// Reported when the requested job id is not in the queue.
        /// </summary>
        [EnumMember]
        JobNotFound = 2,

        /// <summary>
        /// Unexpecting types of errors.
        /// </summary>
        [EnumMember]
        UnexpectedError = 3
    }

    #endregion

    #region Callback-Contract

    /// <summary>
    /// Callback-Contract for a specific client channel - used to communicate with the client.
    /// </summary>
    [ServiceContract]
    [ATContract(typeof(IUMSFaxMonitoring), IsCallback=true)]
    [ATWcfShieldExceptions(true, true)]
    public interface IUMSFaxMonitoringCallbackContract
    {
    	/// <summary>
    	/// Send data to report queue service (order must not get changed)
    	/// </summary>
    	/// <param name="a_id">ref-id</param>
    	/// <param name="a_userId">user-id</param>
    	/// <param name="a_action">action string</param>
        /// <param name="a_params">parameter string</param>
        [OperationContract(Name = "IUMSFaxMonitoringCallbackContract.SendToFaxService", IsOneWay = true)]
        [ATDynamicCallbackInvokerOperationBehavior]
        void SendToFaxService(string a_id, string a_userId, string a_action, string a_params);
    }

    #endregion
}
