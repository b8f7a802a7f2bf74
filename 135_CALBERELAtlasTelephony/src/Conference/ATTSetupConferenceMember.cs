namespace CALBEREL.Atlas.Telephony.Conference
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Runtime.Serialization;


  /// <summary>
  /// Setup for conference call
  /// </summary>
  [DataContract]
  public class ATTSetupConferenceMember : ICloneable, IExtensibleDataObject, IEquatable<ATTSetupConferenceMember>
  {
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="a_dbGuid"></param>
    /// <param name="a_userId">The user's user id (required on XPhone users)</param>
    /// <param name="a_user"></param>
    /// <param name="a_possibleFromNumbers"></param>
    /// <param name="a_dependCallGuids"></param>
    /// <param name="a_emailAddresses"></param>
    /// <param name="a_guid"></param>
    public ATTSetupConferenceMember(ATGuid? a_dbGuid = null, ATUri a_userId = null, ATTSetupConferenceUser a_user = ATTSetupConferenceUser.External,
      IEnumerable<ATTCallNumber> a_possibleFromNumbers = null,
      IEnumerable<ATGuid> a_dependCallGuids = null,
      IEnumerable<ATUri> a_emailAddresses = null, ATGuid? a_guid = null)
    {
      // Null inputs become empty lists and non-null ones are copied, so the member never shares
      // the caller's collection.
      PossibleFromNumbers = a_possibleFromNumbers == null ? new List<ATTCallNumber>() : a_possibleFromNumbers?.ToList();
      DependCallGuids = a_dependCallGuids == null ? new List<ATGuid>() : a_dependCallGuids?.ToList();
      EmailAddresses = a_emailAddresses == null ? new List<ATUri>() : a_emailAddresses?.ToList();
      if (a_guid != null) Guid = a_guid.Value;
      // An empty Guid is replaced with a fresh one, so every member has a non-empty Guid even when
      // none is passed in.
      if (Guid.IsEmptyGuid) Guid = ATGuid.NewGuid();
      if (a_dbGuid != null) DBGuid = a_dbGuid.Value;
      // DBGuid follows the same rule: an empty value passed in is replaced too, not kept.
      if (DBGuid.IsEmptyGuid) DBGuid = ATGuid.NewGuid();
      User = a_user;
      UserId = a_userId;
      // UserId is never left null, which lets the validity check and the equality test run without
      // a null guard.
      if (UserId == null) UserId = ATUri.Empty;
      if (User != 0 &&
          (User == ATTSetupConferenceUser.XPhone || User == ATTSetupConferenceUser.XPhoneOwner || User == ATTSetupConferenceUser.XPhoneModerator)
        )
      {
        // Every XPhone kind (plain, owner, moderator) needs a valid, non-empty UserId; external
        // members may have none.
        if (!ATUri.IsUriValidAndNotEmpty(UserId)) throw new ArgumentOutOfRangeException("a_userId");
      }
    }



    /// <summary>
    /// Order: null sorts last, the XPhone owner comes first, then DisplayName, then XpXmppAddress,
    /// then DBGuid as the final tiebreak.
    /// </summary>
    private class MemberComparer : IComparer<ATTSetupConferenceMember>
    {
      public int Compare(ATTSetupConferenceMember x, ATTSetupConferenceMember y)
      {
        if (x == y) return 0;
        if (x == null) return 1;
        if (y == null) return -1;
        if (x.User == ATTSetupConferenceUser.XPhoneOwner && y.User != ATTSetupConferenceUser.XPhoneOwner) return -1;
        if (y.User == ATTSetupConferenceUser.XPhoneOwner && x.User != ATTSetupConferenceUser.XPhoneOwner) return 1;
        var res = string.Compare(x.DisplayName, y.DisplayName);
        if (res != 0)
        {
          // A blank name sorts before text in an ordinal-culture compare; these two checks push
          // blank names behind named members.
          if (res < 0 && string.IsNullOrWhiteSpace(x.DisplayName)) return 1;
          if (res > 0 && string.IsNullOrWhiteSpace(y.DisplayName)) return -1;
        }
        if (res == 0) res = string.Compare(x.XpXmppAddress, y.XpXmppAddress);
        // DBGuid text is the last key so that different members always get an order that does not
        // depend on input order.
        if (res == 0) res = string.Compare(x.DBGuid.ToString(), y.DBGuid.ToString());
        return res;
      }
    }
    /// <summary>
    /// IComparer<ATTSetupConferenceMember> instance for sorting from owner first and then by displayname
    /// </summary>
    public static readonly IComparer<ATTSetupConferenceMember> CompareDefault = new MemberComparer();

    /// <summary>
    /// The globally unique guid of this conference member if not null, while the DBGuid identifies the XP DB entry
    /// </summary>
    [DataMember]
    public ATGuid Guid { get; private set; }
    /// <summary>
    /// The DN DB Guid of the member
    /// </summary>
    [DataMember]
    public ATGuid DBGuid { get; private set; }
    /// <summary>
    /// Type of conference member
    /// </summary>
    [DataMember]
    public ATTSetupConferenceUser User { get; set; }
    /// <summary>
    /// For XPhone and external user, this is mandatory.
    /// For XPhone users, it identifies the (company) user. If the user has both XMPP and dialin access, this id is to be used. 
    /// For external users, this is the email address.
    /// </summary>
    [DataMember]
    public ATUri UserId { get; set; }
    /// <summary>
    /// XMPP address of yes.comm user, can also be null if not XPhone or XPhone user isn't yes.comm user
    /// </summary>
    [DataMember]
    public string XpXmppAddress { get; set; }


    /// <summary>
    /// Getter for EmailAddresses
    /// See SetEmailAddresses()
    /// </summary>
    [DataMember]
    public List<ATUri> EmailAddresses { get; private set; }
    /// <summary>
    /// Sets the email addresses
    /// </summary>
    public void SetEmailAddresses(IEnumerable<ATUri> a_emails)
    {
      // The existing list is refilled in place, so holders of the old reference see the change. If
      // the list is null, nothing is set.
      if (EmailAddresses != null) EmailAddresses.Clear();
      if (EmailAddresses != null && a_emails != null) EmailAddresses.AddRange(a_emails);
    }

    /// <summary>
    /// Adds an email address
    /// </summary>
    public bool AddEmailAddress(ATUri a_email)
    {
      // Only valid email URIs are accepted; duplicates are rejected, and the return value tells
      // whether the address was added.
      if (!ATUri.IsUriValidAndNotEmpty(a_email, ATUri.UriKind.Mailto)) return false;
      if (EmailAddresses != null && EmailAddresses.Contains(a_email)) return false;
      // The list may be null after deserialization, because EmailAddresses is restored only as it
      // was sent.
      if (EmailAddresses == null) EmailAddresses = new List<ATUri>();
      EmailAddresses.Add(a_email);
      return true;
    }

    /// <summary>
    /// Company of external person
    /// </summary>
    [DataMember]
    public string Company { get; set; }
    /// <summary>
    /// In ExtendedView
    /// </summary>
    [DataMember]
    public ATTSetupConferenceSendMailResult SendMailResult { get; set; }
    /// <summary>
    /// In ExtendedView
    /// </summary>
    [DataMember]
    public string DisplayName { get; set; }
    /// <summary>
    /// In ExtendedView
    /// </summary>
    [DataMember]
    public string DnReference { get; set; }
    /// <summary>
    /// In ExtendedView
    /// </summary>
    [DataMember]
    public string ExtendedData { get; set; }

    /// <summary>
    /// Number to call for conference room 
    /// </summary>
    public ATTCallNumber RoomCallingNumber { get; set; }
    /// <summary>
    /// Extension dialable after connection with RoomCallingNumber was established
    /// </summary>
    [DataMember]
    public string RoomCallingNumberExt { get; set; }

    /// <summary>
    /// In ExtendedView
    /// </summary>
    [DataMember]
    public ATTConferenceDialInData DialInData { get; set; }
    /// <summary>
    /// In ExtendedView
    /// </summary>
    [DataMember]
    public ATTConferenceDialInData AlternativeDialInData { get; set; }

    /// <summary>
    /// Returns AlternativeDialInData if it exists and has entries, otherwise DialInData. So you can always get a valid entry.
    /// </summary>
    public ATTConferenceDialInData DefaultDialInData => AlternativeDialInData?.Entries?.Count > 0 ? AlternativeDialInData : DialInData;


    /// <summary>
    /// GUID(s) of conference member that  needs to be active before this member can dial.
    /// For e.g. delayed room
    /// </summary>
    [DataMember]
    public List<ATGuid> DependCallGuids { get; private set; }
    /// <summary>
    /// Sets "DependCallGuids"
    /// </summary>
    public void SetDependCallGuids(IEnumerable<ATGuid> a_guids)
    {
      // Like SetEmailAddresses, this clears and refills the existing list and does nothing when
      // the list is null.
      if (DependCallGuids != null) DependCallGuids.Clear();
      if (DependCallGuids != null && a_guids != null) DependCallGuids.AddRange(a_guids);
    }

    /// <summary>
    /// Possible numbers as which user can connect
    /// </summary>
    public List<ATTCallNumber> PossibleFromNumbers { get; private set; }
    /// <summary>
    /// Sets "PossibleNumbers"
    /// </summary>
    public void SetPossibleFromNumbers(IEnumerable<ATTCallNumber> a_numbers)
    {
      if (PossibleFromNumbers != null) PossibleFromNumbers.Clear();
      if (PossibleFromNumbers != null && a_numbers != null) PossibleFromNumbers.AddRange(a_numbers);
    }
    /// <summary>
    /// Adds a number to "PossibleNumbers" if it isn't already included
    /// </summary>
    public bool AddPossibleFromNumber(ATTCallNumber a_number)
    {
      // Empty numbers and numbers already in the list are ignored; true means the number was
      // added.
      if (ATTCallNumber.IsNullOrEmpty(a_number)) return false;
      if (PossibleFromNumbers != null && PossibleFromNumbers.Contains(a_number)) return false;
      if (PossibleFromNumbers == null) PossibleFromNumbers = new List<ATTCallNumber>();
      PossibleFromNumbers.Add(a_number);
      return true;
    }
    /// <summary>
    /// The flags
    /// </summary>
    [DataMember]
    int m_capabilities;
    /// <summary>
    /// Capabilities of the conference member
    /// </summary>
    public enumConferenceMemberCaps Capabilities
    {
      // The flags are stored as an int so the data contract holds a plain number instead of an
      // enum.
      get { return (enumConferenceMemberCaps)m_capabilities; }
      set { m_capabilities = (int)value; }
    }
    /// <summary>
    /// For XPhone clients, the dial-in Id (yes.telefon) as configured in XPhone settings.
    /// </summary>
    public string DialInId
    {
      get { return ATTCltRoot.GetOptionString(ExtendedData, "DialInId"); }
      set
      {
        // Options live inside the ExtendedData string. Copying to a local is needed because a
        // property cannot be passed by ref.
        var ext = ExtendedData;
        ATTCltRoot.AddOptionString(ref ext, "DialInId", value);
        ExtendedData = ext;
      }
    }

    /// <summary>
    /// Place of the member in its setup's member order, -1 when not set (see ATTSetupConference.SortMembers).
    /// </summary>
    public int SortIndex
    {
      get { return ATTCltRoot.GetOptionInt(ExtendedData, "SortIndex", -1); }
      set
      {
        var ext = ExtendedData;
        ATTCltRoot.AddOptionInt(ref ext, "SortIndex", value);
        ExtendedData = ext;
      }
    }

    /// <summary>
    /// CreatingMember
    /// </summary>
    public bool CreatingMember
    {
      get { return ATTCltRoot.GetOptionBool(ExtendedData, "CreatingMember"); }
      set
      {
        var ext = ExtendedData;
        ATTCltRoot.AddOptionBool(ref ext, "CreatingMember", value);
        ExtendedData = ext;
      }
    }

    /// <summary>
    /// If set, the member is an ActiveMember in the ExtendedView
    /// </summary>
    public bool ActivatingMember
    {
      get { return ATTCltRoot.GetOptionBool(ExtendedData, "ActivatingMember"); }
      set
      {
        var ext = ExtendedData;
        ATTCltRoot.AddOptionBool(ref ext, "ActivatingMember", value);
        ExtendedData = ext;
      }
    }

    /// <summary>
    /// If set, the member is bridged on a mute conference
    /// </summary>
    public bool MuteOnJoin
    {
      get { return ATTCltRoot.GetOptionBool(ExtendedData, "MuteOnJoin"); }
      set
      {
        var ext = ExtendedData;
        ATTCltRoot.AddOptionBool(ref ext, "MuteOnJoin", value);
        ExtendedData = ext;
      }
    }

    /// <summary>
    /// If set, the member doesn't automatically assume moderator rights and can't drop moderator rights from other users 
    /// </summary>
    public bool TemporaryMember
    {
      get { return ATTCltRoot.GetOptionBool(ExtendedData, "Temporary"); }
      set
      {
        var ext = ExtendedData;
        // Clearing the flag removes the key instead of writing false, so ExtendedData stays free
        // of it and Equals matches members that never had it.
        if (!value)
          ATTCltRoot.AddOptionString(ref ext, "Temporary", null);
        else
          ATTCltRoot.AddOptionBool(ref ext, "Temporary", value);
        ExtendedData = ext;
      }
    }

    /// <summary>
    /// Stringify for debugging
    /// </summary>
    public override string ToString()
    {
      // Both lists may be null after deserialization or after a setter call, so null is printed as
      // empty.
      var from = PossibleFromNumbers == null ? null : string.Join<ATTCallNumber>(", ", PossibleFromNumbers);
      var email = EmailAddresses == null ? null : string.Join<ATUri>(", ", EmailAddresses);
      return string.Format("ATTSCM(XMPP={0}, UserId={1}, DBGuid={2}): User={3} DisplayName='{4}' PossibleFromNumbers='{5}' EmailAddresses='{6}'", XpXmppAddress, UserId, DBGuid, User, DisplayName, from, email);
    }

    /// <summary>
    /// Shadow field that carries RoomCallingNumber as text, since the ATTCallNumber property has no
    /// DataMember.
    /// </summary>
    [DataMember]
    private string m_RoomCallingNumber;
    /// <summary>
    /// Shadow field that carries PossibleFromNumbers as text; it is filled only during
    /// serialization and cleared afterwards.
    /// </summary>
    [DataMember]
    private List<string> m_PossibleFromNumbers;

    /// <summary>
    /// Getting stored in ExtensionData
    /// </summary>
    public ExtensionDataObject ExtensionData { get; set; }

    [OnSerializing]
    void OnSerializing(StreamingContext context)
    {
      // Last to NULL, because we may use parts of it for serializing
      m_PossibleFromNumbers = null;
      // If a CnoService is set, it is written together with the raw number so the service survives
      // the round trip.
      if (RoomCallingNumber != null)
      {
        if (RoomCallingNumber.CnoService != null)
          m_RoomCallingNumber = RoomCallingNumber.GetCallNumber(enumCallNumberFormat.CNFMT_HASHCODE);
        else
          m_RoomCallingNumber = RoomCallingNumber.GetCallNumber();
      }
      else
        m_RoomCallingNumber = null;
      // pn stays null when there are no numbers, so an empty list is sent as null; empty strings
      // are skipped.
      List<string> pn = null;
      if (PossibleFromNumbers != null)
      {
        foreach (var pf in PossibleFromNumbers)
        {
          if (pn == null) pn = new List<string>();
          var ss = pf.CnoService != null ? pf.GetCallNumber(enumCallNumberFormat.CNFMT_HASHCODE) : pf.GetCallNumber();
          if (!string.IsNullOrEmpty(ss)) pn.Add(ss);
        }
      }
      m_PossibleFromNumbers = pn;
    }

    [OnSerialized]
    void OnSerialized(StreamingContext context) 
    {
    }

    [OnDeserialized]
    void OnDeserialized(StreamingContext context)
    {
      // The list is rebuilt from the shadow strings and the shadows are cleared, so they hold no
      // stale data until the next save.
      PossibleFromNumbers = new List<ATTCallNumber>();
      RoomCallingNumber = null;
      if (m_RoomCallingNumber != null)
      {
        RoomCallingNumber = new ATTCallNumber(m_RoomCallingNumber);
        m_RoomCallingNumber = null;
      }
      if (m_PossibleFromNumbers != null)
      {
        foreach (var s in m_PossibleFromNumbers) PossibleFromNumbers.Add(new ATTCallNumber(s));
        m_PossibleFromNumbers = null;
      }
    }

    public ATTSetupConferenceMember Clone()
    {
      return (this as ICloneable).Clone() as ATTSetupConferenceMember;
    }
    object ICloneable.Clone()
    {
      // MemberwiseClone shares reference fields, so call numbers are cloned and lists copied to
      // keep the clone independent. ExtensionData is dropped.
      var ret = (ATTSetupConferenceMember)MemberwiseClone();
      if (RoomCallingNumber != null)
        ret.RoomCallingNumber = RoomCallingNumber.Clone(false);
      ret.ExtensionData = null;
      if (PossibleFromNumbers != null)
      {
        ret.PossibleFromNumbers = new List<ATTCallNumber>();
        foreach (var pf in PossibleFromNumbers)
          ret.PossibleFromNumbers.Add(pf.Clone(false));
      }
      if (EmailAddresses != null) ret.EmailAddresses = EmailAddresses.ToList();
      if (DependCallGuids != null) ret.DependCallGuids = DependCallGuids.ToList();
      return ret;
    }

    private static bool ListEqual<T>(List<T> a_first, List<T> a_second)
    {
      if (a_first == a_second) return true;
      if (a_first == null || a_second == null) return false;
      return a_first.SequenceEqual(a_second);
    }

    /// <summary>
    /// Equality operator
    /// </summary>
    public bool Equals(ATTSetupConferenceMember a_other)
    {
      if (this == a_other)
        return true;
      if (a_other == null)
        return false;
      // A null list equals only a null list, and list order matters.
      // RoomCallingNumber is compared with ==, which is by reference unless ATTCallNumber
      // overloads it.
      var ret = Guid == a_other.Guid
             && DBGuid == a_other.DBGuid
             && User == a_other.User
             && UserId == a_other.UserId
             && XpXmppAddress == a_other.XpXmppAddress
             && Company == a_other.Company
             && SendMailResult == a_other.SendMailResult
             && DisplayName == a_other.DisplayName
             && DnReference == a_other.DnReference
             && ExtendedData == a_other.ExtendedData
             && RoomCallingNumber == a_other.RoomCallingNumber
             && RoomCallingNumberExt == a_other.RoomCallingNumberExt
             && Capabilities == a_other.Capabilities
             && ListEqual(EmailAddresses, a_other.EmailAddresses)
             && ListEqual(PossibleFromNumbers, a_other.PossibleFromNumbers)
             && ListEqual(DependCallGuids, a_other.DependCallGuids);
      if (!ret) return false;
      // The dial-in data can be null on either side, so it is compared separately: null equals
      // only null.
      if (DialInData == null)
      {
        if (a_other.DialInData != null)
          return false;
      }
      else if (!(DialInData.Equals(a_other.DialInData)))
        return false;
      if (AlternativeDialInData == null)
      {
        if (a_other.AlternativeDialInData != null)
          return false;
      }
      else if (!(AlternativeDialInData.Equals(a_other.AlternativeDialInData)))
        return false;
      return true;
    }
  }

}
