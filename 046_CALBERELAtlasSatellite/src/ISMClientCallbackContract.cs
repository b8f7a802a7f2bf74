/*
 * Declares the one-way callback the satellite-management service uses to report satellite state
 * changes to a connected client. SMClient implements it and hands each call on to its
 * OnSatelliteStateChanged event.
 */
namespace CALBEREL.Atlas.Satellite
{
    using Connection;
    using Satellite.StateMachine;
    using System.ServiceModel;

    /// <summary>
    /// The States enum is registered as a known type because StateChangedEventArgs carries it.
    /// Being one-way, the callback never makes the service wait for a reply from the client.
    /// </summary>
    [ATContract(typeof(ISMClientContract), IsCallback = true), ServiceContract,
    ServiceKnownType(typeof(States)), ATWcfShieldExceptions(true, true)]
    public interface ISMClientCallbackContract
    {
        #region Events

        /// <summary>
        /// Event that is fired when the state of an satellite changes
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "ISMClientCallbackContract.SatelliteStateChanged")]
        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "ISMClientCallbackContract.Event")]
        void SatelliteStateChanged(ATGuid a_guid, StateChangedEventArgs a_args);

        #endregion // Events
    }
}
