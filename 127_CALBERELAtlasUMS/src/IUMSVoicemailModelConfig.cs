/*
 * Declares the WCF contract a client uses to manage one user's voicemail settings: recorded name,
 * personal and central announcements, user settings, PIN and password. Every operation returns a
 * Task, so callers await each call. The contract requires a session and is paired with
 * IUMSVoicemailModelConfigCallbackContract, through whose OnEventBackToModel the service sends
 * events back to the client. The ServiceKnownType list registers the exchanged types, including
 * both announcement subtypes and the two mail enums, so WCF can serialize them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading.Tasks;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Model;

namespace CALBEREL.Atlas.UMS
{
	#region Contract

    /// <summary>
    /// Contract for the voicemail settings of a user
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IUMSVoicemailModelConfigCallbackContract))]
    [ATContract(typeof(IUMSVoicemailModelConfig), CallbackContract = typeof(IUMSVoicemailModelConfigCallbackContract))]
    [ServiceKnownType(typeof(UMSVoicemailAnnouncement))]
    [ServiceKnownType(typeof(UMSVoicemailPersonalAnnouncement))]
    [ServiceKnownType(typeof(UMSVoicemailCentralAnnouncement))]
    [ServiceKnownType(typeof(UMSDtmfKey))]
    [ServiceKnownType(typeof(UMSVoicemailUserSettings))]
    [ServiceKnownType(typeof(UMSMailAccessTypeEnum))]
    [ServiceKnownType(typeof(UMSMailBoxAccountTypeEnum))]
    [ServiceKnownType(typeof(ATPropertyChangedBase))]
    [ATWcfShieldExceptions(true, true)]
    [ComVisible(false)]
    public interface IUMSVoicemailModelConfig
    {
        /// <summary>
        /// Play and record operations take a phone number to call, while the download and upload
        /// pairs move the audio itself as raw byte arrays.
        /// </summary>
        [OperationContract(Name = "IUMSVoicemailModelConfig.PlayName")]
        Task PlayName(string a_numberToCall);

        [OperationContract(Name = "IUMSVoicemailModelConfig.RecordName")]
        Task RecordName(string a_numberToCall);

        [OperationContract(Name = "IUMSVoicemailModelConfig.DownloadName")]
        Task<byte[]> DownloadName();

        [OperationContract(Name = "IUMSVoicemailModelConfig.UploadName")]
        Task UploadName(byte[] a_buffer);

        /// <summary>
        /// Unlike the personal variant, this operation also takes the voicemail user's number
        /// alongside the number to call.
        /// </summary>
        [OperationContract(Name = "IUMSVoicemailModelConfig.PlayAnnouncement")]
        Task PlayAnnouncement(string a_announcementId, string a_numberToCall, string a_numberVMUser);

        [OperationContract(Name = "IUMSVoicemailModelConfig.PlayPersonalAnnouncement")]
        Task PlayPersonalAnnouncement(string a_announcementId, string a_numberToCall);

        [OperationContract(Name = "IUMSVoicemailModelConfig.RecordPersonalAnnouncement")]
        Task RecordPersonalAnnouncement(string a_announcementId, string a_numberToCall);

        [OperationContract(Name = "IUMSVoicemailModelConfig.DownloadPersonalAnnouncement")]
        Task<byte[]> DownloadPersonalAnnouncement(string a_announcementId);

        [OperationContract(Name = "IUMSVoicemailModelConfig.UploadPersonalAnnouncement")]
        Task UploadPersonalAnnouncement(string a_announcementId, byte[] a_buffer);

        /// <summary>
        /// Query and Save come in pairs for each announcement kind. A Save sends the whole
        /// announcement object rather than single fields.
        /// </summary>
        [OperationContract(Name = "IUMSVoicemailModelConfig.QueryPersonalAnnouncement")]
        Task<UMSVoicemailPersonalAnnouncement> QueryPersonalAnnouncement(string a_announcementId);

        [OperationContract(Name = "IUMSVoicemailModelConfig.SavePersonalAnnouncement")]
        Task SavePersonalAnnouncement(UMSVoicemailPersonalAnnouncement a_announcement);

        [OperationContract(Name = "IUMSVoicemailModelConfig.QueryCentralAnnouncement")]
        Task<UMSVoicemailCentralAnnouncement> QueryCentralAnnouncement(string a_announcementId);

        [OperationContract(Name = "IUMSVoicemailModelConfig.SaveCentralAnnouncement")]
        Task SaveCentralAnnouncement(UMSVoicemailCentralAnnouncement a_announcement);

        [OperationContract(Name = "IUMSVoicemailModelConfig.IsAlive")]
        Task<bool> IsAlive();

        /// <summary>
        /// DTMF input travels as a string, so one call can carry more than one key.
        /// </summary>
        [OperationContract(Name = "IUMSVoicemailModelConfig.PressDtmf")]
        Task PressDtmf(string a_dtmf);

        [OperationContract(Name = "IUMSVoicemailModelConfig.GetAnnouncementText")]
        Task<string> GetAnnouncementText(string a_announcementId);

        [OperationContract(Name = "IUMSVoicemailModelConfig.Cancel")]
        Task Cancel();

        /// <summary>
        /// Returns the announcement list together with a second string value in a single Tuple.
        /// </summary>
        [OperationContract(Name = "IUMSVoicemailModelConfig.GetAnnouncements")]
        Task<Tuple<List<UMSVoicemailAnnouncement>, string>> GetAnnouncements();

        [OperationContract(Name = "IUMSVoicemailModelConfig.GetUserSettings")]
        Task<UMSVoicemailUserSettings> GetUserSettings();

        /// <summary>
        /// PIN and password are set through separate operations, each taking only the new value.
        /// </summary>
        [OperationContract(Name = "IUMSVoicemailModelConfig.SetPin")]
        Task SetPin(string a_newPin);

        [OperationContract(Name = "IUMSVoicemailModelConfig.SetPassword")]
        Task SetPassword(string a_newPassword);
    }

	#endregion
}
