using System;
using System.Runtime.Serialization;

namespace CALBEREL.XPhone.Commander.Api
{
    /// <summary>
    /// State of the client as GetClientStateAsync reports it. The bits follow the ControlCTI
    /// ClientStateFlags (server connection, client model, telephony); the device bit comes on top.
    /// </summary>
    [Flags]
    [DataContract]
    public enum CommanderApiClientStateFlags
    {
        [EnumMember] None = 0,
        [EnumMember] Connected = 1 << 0,
        [EnumMember] ProcessRunning = 1 << 1,
        [EnumMember] TelOnline = 1 << 2,
        [EnumMember] TelDeviceOnline = 1 << 3,
        // Named by other client versions (the ControlCTI state mapping); the next free bits.
        [EnumMember] NotLoggedIn = 1 << 4,
        [EnumMember] PhoneActive = 1 << 5,
        [EnumMember] IsCallOut = 1 << 6,
    }

    /// <summary>
    /// Features the client offers to API users.
    /// </summary>
    [Flags]
    [DataContract]
    public enum CommanderFeatureFlags
    {
        [EnumMember] None = 0,
        [EnumMember] OfficePresenceIntegration = 1 << 0,
    }

    /// <summary>
    /// Client properties whose change is reported through ICommanderApiCallback.PropertiesChanged.
    /// ClientConfigIntegration: the client template changed, so the feature flags may have changed.
    /// </summary>
    [DataContract]
    public enum CommanderApiProperties
    {
        [EnumMember] ClientConfigIntegration,
    }

    /// <summary>
    /// Options of NewConversationAsync. OnlyKnownMembers: no temporary contacts for URIs that the
    /// search does not resolve.
    /// </summary>
    [Flags]
    [DataContract]
    public enum CommanderApiConversationFlags
    {
        [EnumMember] None = 0,
        [EnumMember] OnlyKnownMembers = 1 << 0,
        [EnumMember] EmailAllowed = 1 << 1,
    }

    /// <summary>
    /// Result flags of SearchForContactObserverAsync. ExistsInObserver: the contact was already in
    /// the observer (and is monitored), so the existing copy is returned.
    /// </summary>
    [Flags]
    [DataContract]
    public enum CommanderContactObserverFlags
    {
        [EnumMember] None = 0,
        [EnumMember] ExistsInObserver = 1 << 0,
    }

    /// <summary>
    /// UI elements that UIAutomationAsync addresses. ActivateMainWindow is the default: with no
    /// input it shows the contacts, a number is dialled, other text is searched.
    /// </summary>
    [DataContract]
    public enum CommanderUIElements
    {
        [EnumMember] ActivateMainWindow = 0,
        [EnumMember] ActivateConfiguration,
        [EnumMember] SearchContact,
        [EnumMember] ShutdownServer,
    }

    /// <summary>
    /// Mode of the action dialog. The client compares Flags for equality with a single mode.
    /// </summary>
    [Flags]
    [DataContract]
    public enum CommanderActionDialogModeFlags
    {
        [EnumMember] DialNumber = 1 << 0,
        [EnumMember] Ringing = 1 << 1,
        [EnumMember] ClickToCallFax = 1 << 2,
    }

    [DataContract]
    public class CommanderActionDialogMode
    {
        [DataMember]
        public CommanderActionDialogModeFlags Flags { get; set; }
    }

    /// <summary>
    /// Values as the ControlCTI SendEMailData.FlagsValues (callers convert by value).
    /// </summary>
    [Flags]
    [DataContract]
    public enum CommanderEMailDataFlags
    {
        [EnumMember] Empty = 0,
        [EnumMember] OpenEMail = 1 << 0,
    }

    /// <summary>
    /// E-mail (or fax forward) that the client creates in the mail program. All texts as the
    /// caller gives them; Path2Attachment may hold several files separated by a semicolon.
    /// </summary>
    [DataContract]
    public class CommanderEMailData
    {
        [DataMember] public CommanderEMailDataFlags Flags { get; set; }
        [DataMember] public string From { get; set; }
        [DataMember] public string To { get; set; }
        [DataMember] public string Cc { get; set; }
        [DataMember] public string Bcc { get; set; }
        [DataMember] public string Subject { get; set; }
        [DataMember] public string Body { get; set; }
        [DataMember] public string Path2Attachment { get; set; }
        [DataMember] public string Options { get; set; }
        [DataMember] public string ReceivedDateTime { get; set; }
        [DataMember] public string NumberOfPages { get; set; }
        [DataMember] public string SenderId { get; set; }
        [DataMember] public string FaxNumber { get; set; }
    }
}
