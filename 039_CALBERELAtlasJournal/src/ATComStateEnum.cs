namespace CALBEREL.Atlas.Journal
{
    using System.Runtime.Serialization;

    /// <summary>
    /// The numeric values are what goes over the wire and into storage, so existing members must
    /// keep their numbers. Ranges group the kinds: 1-26 incoming calls, 81-86 outgoing and
    /// call-center, 100s voicemail, 150s-160s conferences, 180s SMS, 200s fax, 300s chat.
    /// </summary>
    [DataContract]
    public enum ATComStateEnum
    {
        [EnumMember]
        // no state
        Unknown = 0,

        [EnumMember]
        // direkt der telefonierende Partner wurde gerufen
        Incall_Connect = 1,

        [EnumMember]
        // direkt der telefonierende Partner wurde gerufen
        Incall_NoConnect = 2,

        /// <summary>
        /// Values 10-16 mean the partner passed the call on to us; 20-26 mean we passed it on, the
        /// reverse direction.
        /// </summary>
        [EnumMember]
        // Anruf wurde vom Partner umgelenkt
        Incall_RedirectFrom_Connect = 10,

        [EnumMember]
        // Anruf wurde vom Partner umgelenkt
        Incall_RedirectFrom_NoConnect = 11,

        [EnumMember]
        // Anruf wurde vom Partner heran geholt
        Incall_PickupFrom_Connect = 12,

        [EnumMember]
        // Anruf wurde vom Partner weitervermittelt
        Incall_TransferFrom_Connect = 13,

        [EnumMember]
        // Anruf wurde vom Partner weitervermittelt
        Incall_TransferFrom_NoConnect = 14,

        [EnumMember]
        // Anruf wurde vom Partner ein- oder ausgeschaltet weitergeleitet
        Incall_ForwardFrom_Connect = 15,

        [EnumMember]
        // Anruf wurde vom Partner ein- oder ausgeschaltet weitergeleitet
        Incall_ForwardFrom_NoConnect = 16,

        [EnumMember]
        // der telefonierende Partner hat einen Anruf umgelenkt
        Incall_NoConnect_RedirectTo = 20,

        /// <summary>
        /// The _Missed variants pair with the value one lower and differ only in that the call
        /// counts as missed.
        /// </summary>
        [EnumMember]
        // der telefonierende Partner hat einen Anruf umgelenkt
        Incall_NoConnect_RedirectTo_Missed = 21,

        [EnumMember]
        // der telefonierende Partner hat einen Anruf herangeholt
        Incall_NoConnect_PickupTo = 22,

        [EnumMember]
        // der telefonierende Partner hat den Anruf zu einem Dritten weitervermittelt
        Incall_Connect_TransferTo = 23,

        [EnumMember]
        // der telefonierende Partner hat den Anruf zu einem Dritten weitervermittelt
        Incall_Connect_TransferTo_Missed = 24,

        [EnumMember]
        // der telefonierende Partner hat einen Anruf ein / ausgeschaltet weitergeleitet
        Incall_NoConnect_ForwardTo = 25,

        [EnumMember]
        // der telefonierende Partner hat einen Anruf ein / ausgeschaltet weitergeleitet
        Incall_NoConnect_ForwardTo_Missed = 26,

        [EnumMember]
        // direkt der telefonierende Partner wurde angerufen
        Outcall_Connect = 81,

        [EnumMember]
        // direkt der telefonierende Partner wurde angerufen
        Outcall_NoConnect = 82,

        [EnumMember]
        // direkt der telefonierende Partner wurde angerufen, Gegenanruf verlangt.
        Outcall_NoConnect_Callback = 83,

        /// <summary>
        /// The call-center states sit inside the 81-86 block, so a range test on 81-86 alone would
        /// also catch them along with outgoing calls.
        /// </summary>
        [EnumMember]
        // Anruf in der ACD Queue der er zugeordnet wurde, nicht angenommen
        Incall_CallCenter_NoConnect = 84,

        [EnumMember]
        // Anruf in der ACD Queue der er zugeordnet wurde, selber angenommen
        Incall_CallCenter_Connect_Self = 85,

        [EnumMember]
        // Anruf in der ACD Queue der er zugeordnet wurde, von einem Kollegen angenommen
        Incall_CallCenter_Connect_Others = 86,

        /// <summary>
        /// Voicemail states carry no comment; only the value is fixed here.
        /// </summary>
        [EnumMember]
        InVM_Success = 100,

        [EnumMember]
        InVM_RepresentativeConnected = 101,

        [EnumMember]
        // voicemail left by the user at the partner
        VoiceMailOutgoing = 110,

        // XPhone Conference
        [EnumMember]
        // Conference an der man selbst aktiv beteiligt war (optional Modifikation)
        Conference_Success = 150,

        [EnumMember]
        // am einer Konferenz teilgenommen ohne selbst aktiv zu werden
        Conference_Member = 151,

        [EnumMember]
        // Konferenz an der man nicht aktiv beteiligt war
        Conference_NoConnect = 152,

        // CTI Conference
        [EnumMember]
        // Konferenz an der man selbst aktiv beteiligt war
        CtiConference_Success = 160,

        [EnumMember]
        // am einer Konferenz teilgenommen ohne selbst aktiv zu werden
        CtiConference_Member = 161,

        // outgoing SMS
        [EnumMember]
        // erfolgreiche sent sms
        OutSms_Success = 180,

        /// <summary>
        /// Sending and Error are interim or failure states of the same message as Success, not
        /// separate messages.
        /// </summary>
        [EnumMember]
        // sms currently beging sent
        OutSms_Sending = 181,

        [EnumMember]
        // sent sms has error
        OutSms_Error = 182,

        [EnumMember]
        // reply sent to a received sms
        OutSms_Reply = 183,

        // incoming SMS
        [EnumMember]
        // received sms
        InSms_Success = 190,

        [EnumMember]
        // received delivery report of a sent sms
        InSms_Report = 191,

        // incoming FAX
        [EnumMember]
        InFax_Success = 200,

        // outgoing FAX
        [EnumMember]
        OutFax_Success = 201,

        [EnumMember]
        OutFax_Sending = 202,

        [EnumMember]
        OutFax_Error = 203,

        // incoming FAX, states besides the received one
        [EnumMember]
        // receiving the fax failed
        InFax_Error = 204,

        [EnumMember]
        // fax received at another device than the user's
        InFax_NotMyDevice = 205,

        [EnumMember]
        // fax call still ringing
        InFax_Ringing = 206,

        [EnumMember]
        // attachment of a fax (no fax subject of its own)
        FaxAttachment = 207,

        // InChat
        [EnumMember]
        InChat_Single = 300,

        [EnumMember]
        InChat_Group = 301,

        // Outchat
        [EnumMember]
        OutChat_Single = 310,

        /// <summary>
        /// Each chat Error value follows its success value by one, for single and group alike.
        /// </summary>
        [EnumMember]
        OutChat_Single_Error = 311,

        [EnumMember]
        OutChat_Group = 312,

        [EnumMember]
        OutChat_Group_Error = 313,

        // GROUP CHAT MEMBER
        [EnumMember]
        Chat_Group_Member = 320
    }
}
