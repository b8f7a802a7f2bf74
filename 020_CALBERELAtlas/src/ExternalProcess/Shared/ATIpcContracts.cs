using System.ServiceModel;

using CALBEREL.Atlas.Connection;


namespace CALBEREL.Atlas.ExternalProcess.Shared
{
    /// <summary>
    /// Alive op and callback for service monitoring
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required)]
    [ATWcfShieldExceptions(true, true)]
    public interface IATIsAlive
    {
        /// <summary>
        /// IsInitiating lets this call open the required session, so a liveness probe works as the
        /// first call on a fresh channel.
        /// </summary>
        [OperationContract(IsInitiating = true)]
        bool IsConnectionAlive();
    }

    /// <summary>
    /// Log update for login session
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required)]
    [ATWcfShieldExceptions(true, true)]
    public interface IATReportLogDataChanged
    {
        /// <summary>
        /// Pushes changed logging settings to the other process within the same session.
        /// </summary>
        [OperationContract]
        void UpdateLogging(ATLoggingTransferData a_logData);
    }
}
