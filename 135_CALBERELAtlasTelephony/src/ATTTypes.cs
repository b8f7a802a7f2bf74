using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas.Telephony
{
  #region ATT related events and delegates

  /// <summary>
  /// Event arg to service layer extensions ATTPhoneEventArgs.GenericValues is a list delivered from the service
  /// layer data object by serialization. The list is compatible to the service layer and gives the opportunity
  /// to add/change fields independently without breaking the compatibility. As the purpose of GenericValues is
  /// to be compatible, the methods used to address the values by names have to meet the following rules
  /// 1. The method name is the same as the field name, or uses the overload method with name parameter to define an alias
  /// 2. The supported fields set is limited by the current service layer function set. Using an uninitialized value means there is no value set.
  /// 3. You cannot make sure whether a change is applied or not
  /// 4. The methods are limited to value types and strings
  /// </summary>
  public class ATTPhoneEventArgs : EventArgs
  {
    /// <summary>
    /// One shared empty list, so events without property changes allocate nothing and
    /// ChangedProperties is never null.
    /// </summary>
    private static readonly IReadOnlyList<PropertyChangedEventArgs> s_emptyProperties = new List<PropertyChangedEventArgs>().AsReadOnly();

    public ATTPhoneEventArgs(IATTPhone a_phone, enumPhoneStates a_newState, enumPhoneStates a_oldState, enumPhoneChange a_change, enumFeatures a_changedFeatures,
      IReadOnlyList<PropertyChangedEventArgs> a_changedProperties = null)
    {
      Phone = a_phone;
      Change = a_change;
      NewState = a_newState;
      OldState = a_oldState;
      ChangedFeatures = a_changedFeatures;

      // XOR keeps only the bits that differ between the old and new state; the mask then keeps
      // only attribute bits, e.g. 0b0110 ^ 0b0100 = 0b0010.
      enumPhoneStates diff = NewState ^ OldState;
      ChangedAttributes = diff & enumPhoneStates.PSA_MASK;
      // A null argument becomes the shared empty list.
      ChangedProperties = a_changedProperties ?? s_emptyProperties;
    }

    /// <summary>
    /// sp. This specifies the phone
    /// </summary>
    public IATTPhone Phone { get; private set; }

    /// <summary>
    /// sp.lChangeType This specifies the change type
    /// </summary>
    public enumPhoneChange Change { get; private set; }

    /// <summary>
    /// sp.dwPhoneState This specifies the new state of the phone
    /// </summary>
    public enumPhoneStates NewState { get; private set; }

    /// <summary>
    /// sp.dwOldPhoneState This specifies the old state of the phone
    /// </summary>
    public enumPhoneStates OldState { get; private set; }

    /// <summary>
    /// This specifies the changed Flags
    /// </summary>
    public enumPhoneStates ChangedAttributes { get; private set; }

    /// <summary>
    /// This specifies the changed features
    /// </summary>
    public enumFeatures ChangedFeatures { get; private set; }

    public IReadOnlyList<PropertyChangedEventArgs> ChangedProperties { get; private set; }
  }
  #endregion

  #region ATT complex or simple types
  /// <summary>
  /// This class holds infos related to TAPI lines.
  /// </summary>
  [Serializable]
  public class ATTSLineInfo
  {
    private string m_address;
    private ATTSLineType m_type;
    private ATGuid m_parent;

    private object m_tag;

    /// <summary>
    /// Constructor for multiple use.
    /// </summary>
    internal ATTSLineInfo(ArrayList a_data, int a_idxBase)
    {
      // The layout is checked only for a record that starts at index 0; an embedded record at a
      // later offset trusts its caller.
      if (a_idxBase == 0)
        IntSimple.ATTSVerifyDataVersion(a_data);
      //0 is the data version
      m_address = (string)a_data[a_idxBase + 1];
      m_type = (ATTSLineType)a_data[a_idxBase + 2];
      // The parent slot must hold a string in a valid GUID form, or parsing fails in the
      // constructor.
      m_parent = ATGuid.Parse((string)a_data[a_idxBase + 3]);
    }

    /// <summary>
    /// This property returns the number of this TAPI line.
    /// </summary>
    public string Address
    {
      get { return m_address; }
    }

    /// <summary>
    /// This property returns the type o this TAPI line.
    /// </summary>
    public ATTSLineType Type
    {
      get { return m_type; }
    }

    /// <summary>
    /// This property returns the parent of this TAPI line.
    /// </summary>
    public ATGuid Parent
    {
      get { return m_parent; }
    }

    /// <summary>
    /// Can be used by anyone to store additional infos.
    /// </summary>
    public object Tag
    {
      get { return m_tag; }
      set { m_tag = value; }
    }
  }

  /// <summary>
  /// This class holds the caller forwarding status of a TAPI line.
  /// </summary>
  [Serializable]
  public class ATTSForwardStatus
  {
    private ATTSForward m_type;
    private string m_number;

    private object m_tag;

    /// <summary>
    /// Constructor for multiple use.
    /// </summary>
    internal ATTSForwardStatus(ArrayList a_data)
    {
      IntSimple.ATTSVerifyDataVersion(a_data);
      //0 is the data version
      m_type = (ATTSForward)(int)a_data[1];
      // A null number becomes an empty string, so Number is never null.
      if (a_data[2] == null)
        m_number = "";
      else
        m_number = (string)a_data[2];
    }

    /// <summary>
    /// This property returns the forwarding type of this TAPI lines.
    /// </summary>
    public ATTSForward Type
    {
      get { return m_type; }
    }

    /// <summary>
    /// This property returns the forwarding number of this TAPI lines.
    /// </summary>
    public string Number
    {
      get { return m_number; }
    }

    /// <summary>
    /// Can be used by anyone to store additional infos.
    /// </summary>
    public object Tag
    {
      get { return m_tag; }
      set { m_tag = value; }
    }
  }

  /// <summary>
  /// This class holds the state of a TAPI lines.
  /// </summary>
  [Serializable]
  public class ATTSLineStatus
  {
    /// <summary>
    /// Bits 0-3 hold the line action and bits 4-19 the flags; both come out of the single state
    /// value read below.
    /// </summary>
    private const int KLineActionMask = 0xF;
    private const int KLineFlagsMask = 0xFFFF0;

    private string m_address;
    private enumLineStates m_state;
    private ATTSCap m_caps;
    private ATTSForward m_capsFwd;

    private object m_tag;

    /// <summary>
    /// Constructor for multiple use.
    /// </summary>
    internal ATTSLineStatus(ArrayList a_data)
    {
      IntSimple.ATTSVerifyDataVersion(a_data);
      m_address = (string)a_data[1];
      m_state = (enumLineStates)(int)a_data[2];
      m_caps = (ATTSCap)(int)a_data[3];
      m_capsFwd = (ATTSForward)(int)a_data[4];
    }

    /// <summary>
    /// This property returns the number of this TAPI line.
    /// </summary>
    public string Address
    {
      get { return m_address; }
    }

    /// <summary>
    /// This property returns the status of this TAPI line.
    /// </summary>
    public enumLineStates State
    {
      // The mask keeps only the action bits, e.g. a raw 0x123 gives 0x3.
      get { return (enumLineStates)((int)m_state & KLineActionMask); }
    }

    /// <summary>
    /// This property returns the state flags of this TAPI line.
    /// </summary>
    public enumLineStates Flags
    {
      // The mask keeps only the flag bits, e.g. a raw 0x123 gives 0x120.
      get { return (enumLineStates)((int)m_state & KLineFlagsMask); }
    }

    /// <summary>
    /// This property returns the available action capabilites (forwarding, chat, mail) for this TAPI line.
    /// </summary>
    public ATTSCap Caps
    {
      get { return m_caps; }
    }

    /// <summary>
    /// This property returns the available forwarding capabilites for this TAPI line.
    /// </summary>
    public ATTSForward FwdCaps
    {
      get { return m_capsFwd; }
    }

    /// <summary>
    /// Can be used by anyone to store additional infos.
    /// </summary>
    public object Tag
    {
      get { return m_tag; }
      set { m_tag = value; }
    }
  }

  /// <summary>
  /// This class holds the state of a TAPI calls
  /// </summary>
  [Serializable]
  public class ATTSCallStatus
  {
    private string m_callID;
    private enumCallStates m_state;
    private enumCallStateFlags m_flags;
    private enumCallStateFlags2 m_flags2;
    private ATTSCap m_caps;
    private string m_cnoLine;
    private string m_cnoPartner;
    private string m_namePartner;

    private object m_tag;

    /// <summary>
    /// Constructor for multiple use.
    /// </summary>
    internal ATTSCallStatus(ArrayList a_data, int a_idxBase)
    {
      // As with line info, only a record that starts at index 0 checks the data version.
      if (a_idxBase == 0)
        IntSimple.ATTSVerifyDataVersion(a_data);
      m_callID = (string)a_data[a_idxBase + 1];
      m_state = (enumCallStates)(int)a_data[a_idxBase + 2];
      m_flags = (enumCallStateFlags)(int)a_data[a_idxBase + 3];
      m_caps = (ATTSCap)(int)a_data[a_idxBase + 4];
      // Null strings from the server become empty, so the three string properties are never null.
      if (a_data[a_idxBase + 5] == null)
        m_cnoLine = "";
      else
        m_cnoLine = (string)a_data[a_idxBase + 5];
      if (a_data[a_idxBase + 6] == null)
        m_cnoPartner = "";
      else
        m_cnoPartner = (string)a_data[a_idxBase + 6];
      if (a_data[a_idxBase + 7] == null)
        m_namePartner = "";
      else
        m_namePartner = (string)a_data[a_idxBase + 7];

      //Additional parameters
      m_flags2 = (enumCallStateFlags2)(int)a_data[a_idxBase + 8];
    }

    /// <summary>
    /// This property returns the ID of this call.
    /// </summary>
    public string CallID
    {
      get { return m_callID; }
    }

    /// <summary>
    /// This property returns the status of this call.
    /// </summary>
    public enumCallStates State
    {
      get { return m_state; }
    }

    /// <summary>
    /// This property returns the state flags of this call.
    /// </summary>
    public enumCallStateFlags Flags
    {
      get { return m_flags; }
    }

    /// <summary>
    /// This property returns the relative state flags2 of this call.
    /// </summary>
    public enumCallStateFlags2 Flags2
    {
      get { return m_flags2; }
    }

    /// <summary>
    /// This property returns the available action capabilites (CNO, wave, mail) for this call.
    /// </summary>
    public ATTSCap Caps
    {
      get { return m_caps; }
    }

    /// <summary>
    /// This property returns the connected TAPI line of this call.
    /// </summary>
    public string LineNumber
    {
      get { return m_cnoLine; }
    }

    /// <summary>
    /// This property returns the partner TAPI number of this call.
    /// </summary>
    public string PartnerNumber
    {
      get { return m_cnoPartner; }
    }

    /// <summary>
    /// This property returns the partner unique name of this call.
    /// </summary>
    public string PartnerName
    {
      get { return m_namePartner; }
    }

    /// <summary>
    /// This property returns whether this call is an inbound or outbound call.
    /// </summary>
    public bool Inbound
    {
      get { return (m_flags & enumCallStateFlags.CSA_INCALL) != 0; }
    }

    /// <summary>
    /// This property returns whether this call is an internal or external call.
    /// </summary>
    public bool Internal
    {
      // A call counts as internal only when the external flag is clear.
      get { return (m_flags & enumCallStateFlags.CSA_EXTERNAL) == 0; }
    }

    /// <summary>
    /// Can be used by anyone to store additional infos.
    /// </summary>
    public object Tag
    {
      get { return m_tag; }
      set { m_tag = value; }
    }
  }
  #endregion
}
