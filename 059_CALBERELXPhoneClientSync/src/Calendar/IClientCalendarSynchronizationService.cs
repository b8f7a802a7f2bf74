/*
 * Defines a sessionful WCF service for calendar sync and the callback contract through which the
 * service can call back into the client. A session must open with Initialize and end with
 * Deinitialize. Every other operation is non-initiating, so it is accepted only inside an open
 * session. One-way operations return once the message is sent, so the caller gets no reply or
 * fault from them.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ExternalProcess.Shared;
using System.Threading.Tasks;

namespace CALBEREL.XPhone.ClientSync.Calendar
{
    #region IClientCalendarSynchronizationService

    /// <summary>
    /// SessionMode.Required refuses bindings that cannot keep a session, and the callback contract
    /// makes this a duplex contract, so a connecting client must supply an implementation of the
    /// callback interface.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IClientCalendarSynchronizationServiceCallback))]
    public interface IClientCalendarSynchronizationService : IATIsAlive
    {
        #region Lifecycle methods

        [OperationContract(IsInitiating = true)]
        void Initialize(ClientSyncCalendarUserData a_userData, int a_syncDays);

        [OperationContract(IsInitiating = false)]
        string GetUsername();

        #endregion

        #region Methods

        [OperationContract(IsOneWay = true, IsInitiating = false)]
        void RegisterOrUpdateUser(ClientSyncCalendarUserData a_userData);

        [OperationContract(IsOneWay = true, IsInitiating = false)]
        void UnregisterUser(ATGuid a_userGuid);

        [OperationContract(IsOneWay = true, IsInitiating = false)]
        void StartSynchronizeCategories(ATGuid a_userGuid, ClientSyncCalendarUserData a_userSettings);

        [OperationContract(IsOneWay = true, IsInitiating = false)]
        void ForceUpdate();

        [OperationContract(IsInitiating = false)]
        Task<string> CreateEvent(Office365XPhoneMeetingData a_office365XPhoneMeetingData);

        [OperationContract(IsInitiating = false)]
        Task<string> CreateCallNotificationMail(Office365CallNotificationData a_office365CallNotificationData);

        [OperationContract(IsOneWay = true, IsInitiating = false)]
        Task SyncCategories(List<String> a_xphoneCategories);

        /// <summary>
        /// As the terminating operation, this closes the session after it completes; further calls
        /// need a new session that starts with Initialize.
        /// </summary>
        [OperationContract(IsTerminating = true)]
        void Deinitialize();

        #endregion
    }

    #endregion

    [ServiceContract]
    public interface IClientCalendarSynchronizationServiceCallback
    {

        [OperationContract(IsOneWay = true)]
        void OnSyncError(String a_errorMessage);

        [OperationContract(IsOneWay = true)]
        void RequestReRegisterAllUsers();
    }
}
