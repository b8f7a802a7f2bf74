/*
 * Holds a serializable snapshot of one telephony line. It keeps the line's identity guids, names
 * and extension address, a packed state/flags word, several capability bitmasks, a per-feature
 * state dictionary and a list of forwarding entries. Custom ISerializable support writes named
 * values tagged with a version byte, and the deserializing constructor reads the later groups only
 * when the stored version is high enough, so older streams still load. Equals compares every field
 * plus the dictionary and the forwarding list, while GetHashCode uses only the two guids. Clone
 * gives the copy its own dictionary, its own forwarding list and its own call number object.
 */
namespace CALBEREL.Atlas.Telephony
{
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using System.Runtime.Serialization;
using System.Security.Permissions;


/// <summary>
/// The KnownType attributes list the types that appear inside the serialized values (guid, feature
/// dictionary, call number, forwarding list), so a data contract serializer can resolve them.
/// </summary>
[Serializable, System.Runtime.Serialization.KnownType(typeof(CALBEREL.Atlas.ATGuid)), System.Runtime.Serialization.KnownType(typeof(System.Collections.Generic.Dictionary<enumFeatures, enumFeatureStates>)), System.Runtime.Serialization.KnownType(typeof(ATTCallNumber)), System.Runtime.Serialization.KnownType(typeof(ATTForwardDataList))]
public class ATTLineSerial : ICloneable, ISerializable, IEquatable<ATTLineSerial>
{
    /// <summary>
    /// Set only by the constructors and by deserialization; Clear leaves it as it is, and
    /// CallNumberFormat exposes it without a setter.
    /// </summary>
    private enumCallNumberFormat m_cnoFormat;

    //
    //  Serialize/Deserialize
    //
    const byte m_streamVersion = 3;

    /// <summary>
    /// Writes the values under fixed keys that the deserializing constructor reads back by name, so
    /// a key renamed here must be renamed there too. Enum fields are stored as uint and read back
    /// with GetUInt32.
    /// </summary>
    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue("ver", (byte)m_streamVersion);
        info.AddValue("cnoFormat", (uint)m_cnoFormat);
        info.AddValue("guid", m_guid, m_guid.GetType());
        info.AddValue("user", m_user, m_user.GetType());
        info.AddValue("name", m_lineName);
        info.AddValue("vname", m_vlineName);
        info.AddValue("address", m_address);
        info.AddValue("state", (uint)m_state);
        info.AddValue("transfer", (uint)m_transferModes);
        info.AddValue("complete", (uint)m_completeModes);
        info.AddValue("ft", (uint)m_ft);
        info.AddValue("ftRO", (uint)m_ftRO);
        info.AddValue("infos", (uint)m_callInfos);
        info.AddValue("infosRO", (uint)m_callInfosRO);
        info.AddValue("maxconf", m_maxConferenceCalls);
        info.AddValue("ftList", m_features, m_features.GetType());
        info.AddValue("ftListFwd", m_featuresFwd, m_featuresFwd.GetType());

        // Bit 1 of "mask" records whether an explicit AddressNumber was written. The write is
        // skipped when it is null because m_addressNumber.GetType() needs an instance. The reader
        // uses the bit to decide whether to look for "address2".
        int x = 0;
        if (m_addressNumber != null)
        {
            x |= 1;
            info.AddValue("address2", m_addressNumber, m_addressNumber.GetType());
        }
        info.AddValue("mask", x);

        // The reader accepts this key only from version 2 onward, and the provider and
        // virtual-line values below only from version 3.
        info.AddValue("fwdFlags", (uint)m_fwdFlags);

        info.AddValue("provider", m_providerInfo);
        info.AddValue("vlType", (uint)m_vlType);
        info.AddValue("vlFlags", (uint)m_vlFlags);
    }

    /// <summary>
    /// Rebuilds the object from the values written by GetObjectData, using the stored version to
    /// skip keys that older streams lack. For example, a version-2 stream restores fwdFlags but
    /// leaves ProviderInfo null and the virtual-line type and flags at 0. A version-1 stream also
    /// leaves fwdFlags at 0. The call number format comes from the stream rather than from the
    /// default used by the parameterless constructor.
    /// </summary>
    protected ATTLineSerial(SerializationInfo info, StreamingContext context)
    {
        byte x = info.GetByte("ver");
        m_cnoFormat = (enumCallNumberFormat)info.GetUInt32("cnoFormat");
        m_guid = (ATGuid)info.GetValue("guid", typeof(ATGuid));
        m_user = (ATGuid)info.GetValue("user", typeof(ATGuid));
        m_lineName = info.GetString("name");
        m_vlineName = info.GetString("vname");
        m_address = info.GetString("address");
        m_state = (enumLineStates)info.GetUInt32("state");
        m_transferModes = (enumTransferModes)info.GetUInt32("transfer");
        m_completeModes = (enumCompleteModes)info.GetUInt32("complete");
        m_ft = (enumFeatures)info.GetUInt32("ft");
        m_ftRO = (enumFeatures)info.GetUInt32("ftRO");
        m_callInfos = (enumCallInfo)info.GetUInt32("infos");
        m_callInfosRO = (enumCallInfo)info.GetUInt32("infosRO");
        m_maxConferenceCalls = info.GetInt32("maxconf");
        m_features = (Dictionary<enumFeatures, enumFeatureStates>)info.GetValue("ftList", typeof(Dictionary<enumFeatures, enumFeatureStates>));
        m_featuresFwd = (ATTForwardDataList)info.GetValue("ftListFwd", typeof(ATTForwardDataList));

        // Without bit 1, m_addressNumber stays null and the AddressNumber getter falls back to
        // building a number from Address.
        int x2 = info.GetInt32("mask");

        if ((x2 & 1) != 0)
        {
            m_addressNumber = (ATTCallNumber)info.GetValue("address2", typeof(ATTCallNumber));
        }

        // fwdFlags is only present in streams of version 2 or later.
        if (x > 1)
        {
            m_fwdFlags = (enumFeatureForwardFlags)info.GetUInt32("fwdFlags");
        }

		// Provider info and the virtual-line type and flags are only present in streams of version
		// 3 or later.
		if (x > 2)
		{
			m_providerInfo = info.GetString("provider");
			m_vlType = (enumVirtualLineType)info.GetUInt32("vlType");
			m_vlFlags = (enumVirtualLineFlags)info.GetUInt32("vlFlags");
		}
    }

    public ATTLineSerial(enumCallNumberFormat a_cnoFormat)
    {
        m_cnoFormat = a_cnoFormat;
    }

    /// <summary>
    /// Defaults the call number format to CNFMT_HASHCODE.
    /// </summary>
    public ATTLineSerial()
    {
        m_cnoFormat = enumCallNumberFormat.CNFMT_HASHCODE;
    }

    /// <summary>
    /// Resets every field except the call number format to its empty value. The feature dictionary
    /// and the forwarding list are emptied in place rather than replaced. ProviderInfo becomes
    /// null, not an empty string.
    /// </summary>
    public void Clear()
    {
        m_guid = ATGuid.EmptyGuid();
        m_user = ATGuid.EmptyGuid();
        m_lineName = "";
        m_vlineName = "";
        m_address = "";
        m_addressNumber = null;
        // Zeroing the whole word clears both halves: the State bits and the Flags bits.
        m_state = 0;
        m_transferModes = (enumTransferModes)0;
        m_completeModes = (enumCompleteModes)0;
        m_ft = (enumFeatures)0;
        m_ftRO = (enumFeatures)0;
        m_fwdFlags = (enumFeatureForwardFlags)0;
        m_callInfos = (enumCallInfo)0;
        m_callInfosRO = (enumCallInfo)0;
        m_maxConferenceCalls = 0;
        m_features.Clear();
        m_featuresFwd.Clear();
		m_providerInfo = null;
		m_vlType = (enumVirtualLineType)0;
		m_vlFlags = (enumVirtualLineFlags)0;
	}

    //
    //  Serial access
    //
    private ATGuid m_guid = ATGuid.EmptyGuid();
    public ATGuid Guid { get { return m_guid; } set { m_guid = value; } }

    private ATGuid m_user = ATGuid.EmptyGuid();
    public ATGuid User { get { return m_user; } set { m_user = value; } }

    //display name of the line
    private string m_lineName = "";
    /// <summary>
    /// The setter turns null into an empty string. VirtualLineName and Address below do the same.
    /// </summary>
    public string LineName
    {
        get { return m_lineName; }
        set {
            if (value == null)
            {
                m_lineName = "";
            }
            else
            {
                m_lineName = value;
            }
        }
    } //public string LineName

    //display name of the virtual line
    private string m_vlineName = "";
    public string VirtualLineName
    {
        get { return m_vlineName; }
        set {
            if (value == null)
            {
                m_vlineName = "";
            }
            else
            {
                m_vlineName = value;
            }
        }
    } //public string VirtualLineName

    //extension number of the line (may be empty)
    private string m_address = "";
    public string Address
    {
        get { return m_address; }
        set { if (value == null) m_address = ""; else m_address = value; }
    } //public string Address

    private ATTCallNumber m_addressNumber = null;
    /// <summary>
    /// When no explicit number is set, the getter returns a new ATTCallNumber built from Address on
    /// every call, so changes made to that returned object are not kept. Assigning null returns to
    /// this fallback.
    /// </summary>
    public ATTCallNumber AddressNumber
    {
        get
        {
            if (m_addressNumber == null)
            {
                return new ATTCallNumber(m_address);
            }
            return m_addressNumber;
        }
        set
        {
            m_addressNumber = value;
        }
    }

    private enumLineStates m_state;
    /// <summary>
    /// m_state packs two values: the low 4 bits are the state and the higher bits are the flags.
    /// Example: with m_state 0x23, State is 3 and Flags is 0x20; setting State to 5 gives 0x25.
    /// Bits above 15 in the assigned value are dropped.
    /// </summary>
    public enumLineStates State
    {
        get
        {
            return (enumLineStates)((int)m_state & 15);
        }
        set
        {
            m_state = (enumLineStates)(((int)value & 15) | ((int)m_state & -16));
        }
    }
    /// <summary>
    /// -16 is the complement of 15, so the getter and setter touch only the bits above the low 4.
    /// Example: with m_state 0x23, setting Flags to 0x41 keeps state 3 and stores 0x43, because the
    /// low bit of the new value is dropped.
    /// </summary>
    public enumLineStates Flags
    {
        get
        {
            return (enumLineStates)((int)m_state & -16);
        }
        set
        {
            m_state = (enumLineStates)(((int)value & -16) | ((int)m_state & 15));
        }
    }

    private enumFeatures m_ft;
    public enumFeatures Features
    {
        get { return m_ft; }
        set { m_ft = value; }
    } //public enumFeatures Features

    private enumFeatures m_ftRO;
    public enumFeatures FeaturesReadonly
    {
        get { return m_ftRO; }
        set { m_ftRO = value; }
    } //public enumFeatures FeaturesReadonly

    private enumFeatureForwardFlags m_fwdFlags;
    public enumFeatureForwardFlags FeatureForwardFlags
    {
        get { return m_fwdFlags; }
        set { m_fwdFlags = value; }
    } //public enumFeatureForwardFlags FeatureForwardFlags

    private enumCallInfo m_callInfos;
    public enumCallInfo CallInfos
    {
        get { return m_callInfos; }
        set { m_callInfos = value; }
    } //public enumCallInfo CallInfos

    private enumCallInfo m_callInfosRO;
    public enumCallInfo CallInfosReadonly
    {
        get { return m_callInfosRO; }
        set { m_callInfosRO = value; }
    } //public enumCallInfo CallInfosReadonly

    //-1  :   no conference allowed
    // 0  :   unlimited conference
    //>0  :   maximum number of calls allowed in the conference
    private int m_maxConferenceCalls;
    public int MaxConferenceCalls
    {
        get { return m_maxConferenceCalls; }
        set { m_maxConferenceCalls = value; }
    } //public int MaxConferenceCalls

    private enumTransferModes m_transferModes;
    public enumTransferModes CallTransferModes
    {
        get { return m_transferModes; }
        set { m_transferModes = value; }
    }

    private enumCompleteModes m_completeModes;
    public enumCompleteModes CallCompleteModes
    {
        get { return m_completeModes; }
        set { m_completeModes = value; }
    }

    /// <summary>
    /// Read-only; the value is fixed at construction or deserialization.
    /// </summary>
    public enumCallNumberFormat CallNumberFormat
    {
        get { return m_cnoFormat; }
    }


    /// <summary>
    /// Feature state per feature. A missing key means FEATURESTATE_UNKNOWN, and SetFeature removes
    /// the key rather than storing UNKNOWN.
    /// </summary>
    private Dictionary<enumFeatures, enumFeatureStates> m_features = new Dictionary<enumFeatures, enumFeatureStates>();

    public enumFeatureStates GetFeature(enumFeatures a_nFeature)
    {
        enumFeatureStates state;

        // A missing key reads as FEATURESTATE_UNKNOWN rather than throwing.
        if (m_features.TryGetValue(a_nFeature, out state))
            return state;

        return enumFeatureStates.FEATURESTATE_UNKNOWN;
    }

    /// <summary>
    /// Storing UNKNOWN removes the entry, so two lines that differ only by an explicit UNKNOWN
    /// still have equal counts in Equals.
    /// </summary>
    public void SetFeature(enumFeatures a_nFeature, enumFeatureStates a_nNewState)
    {
        if (a_nNewState == enumFeatureStates.FEATURESTATE_UNKNOWN)
        {
            m_features.Remove(a_nFeature);
        }
        else
        {
            m_features[a_nFeature] = a_nNewState;
        }
    }


    /// <summary>
    /// The two flags are independent: the first empties the feature dictionary and the second
    /// empties the forwarding list. The Features bitmask and FeatureForwardFlags are left
    /// unchanged.
    /// </summary>
    public void ClearFeatures(bool a_notForward, bool a_Forward)
    {
        if (a_notForward)
        {
            m_features.Clear();
        }
        if (a_Forward)
        {
            m_featuresFwd.Clear();
        }
    }

    //forward


    public ATTForwardDataList GetFeatureForward(enumFeatures a_nFeatures)
    {
        // Returns a new list holding the stored entries whose Type shares any bit with
        // a_nFeatures. The entry objects themselves are shared, not copied. A mask of two features
        // returns the entries of either one.
        ATTForwardDataList x = new ATTForwardDataList();

        foreach (var y in m_featuresFwd)
        {
            if ((y.Type & a_nFeatures) != 0)
            {
                x.Add(y);
            }
        }
        return x;
    }

    /// <summary>
    /// Delegates the choice of entry to ATTForwardDataList.FindSimpleMode.
    /// </summary>
    public ATTForwardData GetFeatureForwardSimpleMode()
    {
        return m_featuresFwd.FindSimpleMode();
    }

    private ATTForwardDataList m_featuresFwd = new ATTForwardDataList();
    /// <summary>
    /// Always clears first, so passing null leaves the line with no forwarding entries. The entries
    /// are copied into the line's own list, so later changes to the caller's list don't reach it,
    /// but the entry objects themselves are shared.
    /// </summary>
    public void SetFeatureForward(ATTForwardDataList a_listForwardData)
    {
        m_featuresFwd.Clear();

        if (a_listForwardData == null)
        {
            return;
        }

        foreach (ATTForwardData x in a_listForwardData)
        {
            m_featuresFwd.Add(x);
        }
    }
    


	/// <summary>
	/// Null by default and after Clear; Equals compares it with string.Equals, so null and an empty
	/// string differ.
	/// </summary>
	public string ProviderInfo
	{
		get { return m_providerInfo; }
		set { m_providerInfo = value; }
	}

	public enumVirtualLineType VirtualLineType
	{
		get { return m_vlType; }
		set { m_vlType = value; }
	}

	public enumVirtualLineFlags VirtualLineFlags
	{
		get { return m_vlFlags; }
		set { m_vlFlags = value; }
	}

	private string m_providerInfo;
	private enumVirtualLineType m_vlType;
	private enumVirtualLineFlags m_vlFlags;

	/// <summary>
	/// First compares the scalar fields, then the feature dictionary by count and per-key value,
	/// then the forwarding list through its own Equals. It returns at the first mismatch.
	/// </summary>
	public bool Equals(ATTLineSerial a_other)
    {
        if (a_other == this) // Short for always equal!
            return true;

        if (a_other == null)
            return false;

        bool ret =
            m_cnoFormat == a_other.m_cnoFormat &&
            m_guid == a_other.m_guid &&
            m_user == a_other.m_user &&
            m_lineName == a_other.m_lineName &&
            m_vlineName == a_other.m_vlineName &&
            m_address == a_other.m_address &&
            m_addressNumber == a_other.m_addressNumber &&
            m_state == a_other.m_state &&
            m_transferModes == a_other.m_transferModes &&
            m_completeModes == a_other.m_completeModes &&
            m_callInfos == a_other.m_callInfos &&
            m_callInfosRO == a_other.m_callInfosRO &&
            m_ft == a_other.m_ft &&
            m_ftRO == a_other.m_ftRO &&
            m_fwdFlags == a_other.m_fwdFlags &&
            m_maxConferenceCalls == a_other.m_maxConferenceCalls &&
			string.Equals(m_providerInfo, a_other.m_providerInfo) &&
			m_vlType == a_other.m_vlType &&
			m_vlFlags == a_other.m_vlFlags;

        if (!ret) return ret;

        // Keys are unique, so equal counts plus a matching value for every key here mean both
        // dictionaries hold the same pairs.
        if (m_features.Count != a_other.m_features.Count)
            return false;

        foreach (KeyValuePair<enumFeatures, enumFeatureStates> p in m_features)
        {
            enumFeatureStates state;
            if (a_other.m_features.TryGetValue(p.Key, out state) == false || state != p.Value)
                return false;
        }

        if(m_featuresFwd.Equals(a_other.m_featuresFwd) == false)
        {
            return false;
        }

        return true;
    }  //public bool Equals(ATTLineSerial a_other)

    public override bool Equals(Object a_other)
    {
        return Equals(a_other as ATTLineSerial);
    }

    /// <summary>
    /// Hashes only Guid and User. Equal objects share those two values, so the hash stays
    /// consistent with Equals. Changing Guid or User while the object sits in a hash-based
    /// collection changes its hash.
    /// </summary>
    public override int GetHashCode()
    {
        return ATCSServices.CombineHashCodes(m_guid.GetHashCode(), m_user.GetHashCode());
    }

    /// <summary>
    /// Builds a multi-line dump with one field per line, then one line per forwarding entry, then
    /// one line per feature dictionary pair.
    /// </summary>
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("ATTLineSerial:");
        sb.AppendLine();
        sb.AppendFormat("CnoFormat: {0}", ATTCltRoot.EnumToString((int)m_cnoFormat, "enumCallNumberFormat"));
        sb.AppendLine();
        sb.AppendFormat("Guid: {0}", m_guid);
        sb.AppendLine();
        sb.AppendFormat("User: {0}", m_user);
        sb.AppendLine();
        sb.AppendFormat("Line: {0}, {1} ({2})", m_vlineName, m_lineName, m_address);
        sb.AppendLine();
        // Uses the State and Flags properties so the two halves of m_state are printed separately.
        sb.AppendFormat("State: {0}", ATTCltRoot.EnumToString((int)State, "enumLineStates"));
        sb.AppendLine();
        sb.AppendFormat("Flags: {0}", ATTCltRoot.EnumToString((int)Flags, "enumLineStates"));
        sb.AppendLine();
        sb.AppendFormat("TransferModes: {0}", ATTCltRoot.EnumToString((int)m_transferModes, "enumTransferModes"));
        sb.AppendLine();
        sb.AppendFormat("CompleteModes: {0}", ATTCltRoot.EnumToString((int)m_completeModes, "enumCompleteModes"));
        sb.AppendLine();
        sb.AppendFormat("CallInfo: {0}", ATTCltRoot.EnumToString((int)m_callInfos, "enumCallInfo"));
        sb.AppendLine();
        sb.AppendFormat("CallInfoReadonly: {0}", ATTCltRoot.EnumToString((int)m_callInfosRO, "enumCallInfo"));
        sb.AppendLine();
        sb.AppendFormat("Features: {0}", ATTCltRoot.EnumToString((int)m_ft, "enumFeatures"));
        sb.AppendLine();
        sb.AppendFormat("FeaturesReadonly: {0}", ATTCltRoot.EnumToString((int)m_ftRO, "enumFeatures"));
        sb.AppendLine();
        sb.AppendFormat("FeatureForwardFlags: {0}", ATTCltRoot.EnumToString((int)m_fwdFlags, "enumFeatureForwardFlags"));
        sb.AppendLine();
        sb.AppendFormat("MaxConferenceCalls: {0}", m_maxConferenceCalls);
        sb.AppendLine();
		sb.AppendFormat("ProviderInfo: {0}", m_providerInfo);
		sb.AppendLine();
		sb.AppendFormat("VirtualLineType: {0}", ATTCltRoot.EnumToString(m_vlType));
		sb.AppendLine();
		sb.AppendFormat("VirtualLineFlags: {0}", ATTCltRoot.EnumToString(m_vlFlags));
		sb.AppendLine();

		foreach (ATTForwardData x in m_featuresFwd)
		{
			sb.Append(x.ToString());
			sb.AppendLine();
		}

		// The non-generic enumerator yields Key and Value as objects, which are cast to int for
		// EnumToString.
		IDictionaryEnumerator customAttribEnumerator = (IDictionaryEnumerator)m_features.GetEnumerator();
		while (customAttribEnumerator.MoveNext())
		{
			sb.AppendFormat("Feature: {0}, {1}", ATTCltRoot.EnumToString((int)customAttribEnumerator.Key, "enumFeatures"), ATTCltRoot.EnumToString((int)customAttribEnumerator.Value, "enumFeatureStates"));
			sb.AppendLine();
		}
		ATCSServices.SafeDispose(customAttribEnumerator, null);
		return sb.ToString();
    }

    /// <summary>
    /// MemberwiseClone copies the scalar fields and string references. The call number, the feature
    /// dictionary and the forwarding list are then replaced so the copy does not share those
    /// objects with the original.
    /// </summary>
    object ICloneable.Clone()
    {
        ATTLineSerial copy = (ATTLineSerial)MemberwiseClone();

        if (m_addressNumber != null)
        {
            copy.m_addressNumber = m_addressNumber.Clone(false);
        }
        copy.m_features = new Dictionary<enumFeatures, enumFeatureStates>(m_features);
        copy.m_featuresFwd = m_featuresFwd.Clone();
        return copy;
    }

    /// <summary>
    /// Typed wrapper over the explicit ICloneable implementation.
    /// </summary>
    public ATTLineSerial Clone() { return (this as ICloneable).Clone() as ATTLineSerial; }
}

}
