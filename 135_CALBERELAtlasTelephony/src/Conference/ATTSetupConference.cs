namespace CALBEREL.Atlas.Telephony.Conference
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;
  using System.Runtime.Serialization;
  using System.ServiceModel;

  /// <summary>
  /// Setup of a conference (room, schedule, access codes, members) as client and server exchange
  /// it to create, change or start a conference.
  /// </summary>
  [DataContract]
  public class ATTSetupConference : ICloneable, IExtensibleDataObject, IExtensibleObject<ATTSetupConference>
  {
    /// <summary>Group of the conferences set up from the CTI client.</summary>
    public const string GroupName_ConferenceCTI = "ConferenceCTI";
    /// <summary>Group of the conferences of meetings.</summary>
    public const string GroupName_MeetingV10 = "MeetingV10";

    [NonSerialized]
    private ExtensionCollection<ATTSetupConference> m_extensions;

    /// <summary>
    /// Setup for the room a_roomGuid (a new room when null) with the given members.
    /// </summary>
    public ATTSetupConference(ATGuid? a_roomGuid = null, List<ATTSetupConferenceMember> a_members = null)
    {
      Guid = a_roomGuid ?? ATGuid.EmptyGuid();
      DBGuid = ATGuid.NewGuid();
      Members = a_members == null ? new List<ATTSetupConferenceMember>() : a_members.ToList();
    }

    /// <summary>
    /// Setup sent by a_sender for the stored conference a_dbGuid, in the room a_roomGuid; a new
    /// room takes over a_sourceRoomGuid.
    /// </summary>
    public ATTSetupConference(ATTSetupConferenceSender a_sender, ATGuid? a_dbGuid, ATGuid? a_roomGuid = null, ATGuid? a_sourceRoomGuid = null)
      : this(a_roomGuid)
    {
      Sender = a_sender;
      if (a_dbGuid.HasValue) DBGuid = a_dbGuid.Value;
      SourceRoomGuid = a_sourceRoomGuid;
    }

    /// <summary>Guid of the conference room.</summary>
    [DataMember] public ATGuid Guid { get; set; }
    /// <summary>Guid of the stored conference.</summary>
    [DataMember] public ATGuid DBGuid { get; set; }
    [DataMember] public ATGuid? SourceRoomGuid { get; set; }
    [DataMember] public List<ATTSetupConferenceMember> Members { get; set; }
    [DataMember] public ATTSetupConferenceFlags Flags { get; set; }
    [DataMember] public ATTSetupConferenceSendMail SendMailFlags { get; set; }
    [DataMember] public ATTSetupConferenceSender Sender { get; set; }
    [DataMember] public ATTSetupConferenceServerMsg ServerMsg { get; set; }
    [DataMember] public string GroupName { get; set; }
    [DataMember] public string Subject { get; set; }
    [DataMember] public DateTime StartTime { get; set; }
    [DataMember] public DateTime ExpectedEndTime { get; set; }
    /// <summary>Minutes before the start from which the conference can be entered.</summary>
    [DataMember] public int ActivationDeltaPre { get; set; }
    [DataMember] public string Password { get; set; }
    [DataMember] public string ModeratorPassword { get; set; }
    [DataMember] public string GatewayName { get; set; }
    [DataMember] public string EntryID { get; set; }
    [DataMember] public bool IsActive { get; set; }
    [DataMember] public bool Started { get; set; }
    [DataMember] public DateTime LastModifiedTime { get; set; }
    /// <summary>Start and end time of the conference's occurrences, from the journal.</summary>
    [DataMember] public SortedDictionary<DateTime, DateTime> JournalData { get; set; }
    [DataMember] private string m_culture;

    public CultureInfo Culture
    {
      get { return string.IsNullOrEmpty(m_culture) ? null : CultureInfo.GetCultureInfo(m_culture); }
      set { m_culture = value?.Name; }
    }

    public bool IsDeleted => (Flags & (ATTSetupConferenceFlags.Deleted | ATTSetupConferenceFlags.PreDeleted)) != 0;
    /// <summary>An ad-hoc conference, not a scheduled one.</summary>
    public bool IsMomentary => (Flags & ATTSetupConferenceFlags.AdHoc) != 0;

    /// <summary>The member that owns the conference, null when there is none.</summary>
    public ATTSetupConferenceMember GetOwner()
    {
      return Members?.FirstOrDefault(m => m.User == ATTSetupConferenceUser.XPhoneOwner);
    }

    /// <summary>
    /// Sorts the members owner first, then by name (<see cref="ATTSetupConferenceMember.CompareDefault"/>);
    /// with a_sortIndex each member also carries its place in that order as its SortIndex.
    /// </summary>
    public void SortMembers(bool a_sortIndex = false)
    {
      Members?.Sort(ATTSetupConferenceMember.CompareDefault);
      if (a_sortIndex && Members != null)
      {
        for (var i = 0; i < Members.Count; i++) Members[i].SortIndex = i;
      }
    }

    public ExtensionDataObject ExtensionData { get; set; }

    public IExtensionCollection<ATTSetupConference> Extensions => m_extensions ?? (m_extensions = new ExtensionCollection<ATTSetupConference>(this));

    public ATTSetupConference Clone()
    {
      return (this as ICloneable).Clone() as ATTSetupConference;
    }
    object ICloneable.Clone()
    {
      var ret = (ATTSetupConference)MemberwiseClone();
      ret.m_extensions = null;
      ret.ExtensionData = null;
      ret.Members = Members?.Select(m => m.Clone()).ToList();
      return ret;
    }

    public override string ToString()
    {
      return $"ATTSetupConference(Guid={Guid}, DBGuid={DBGuid}): Subject='{Subject}' Flags={Flags} Sender={Sender} Members={Members?.Count ?? 0}";
    }
  }
}
