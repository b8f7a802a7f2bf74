/*
 * Holds one call participant: a number, a reported name, a state reason, a name that applications
 * set, and a party code. The code's low byte holds a number type. Values from 0x100 up encode a
 * transfer party, with its index in the second byte; MakeTransferParty and ParseTransferParty
 * convert between the two forms. Serialization writes a version byte, so streams that lack the
 * external name still load. Equality, ordering and cloning cover all five fields.
 */
using CALBEREL.Atlas;

using System;
using System.Text;
using System.Runtime.Serialization;
using System.ServiceModel;



namespace CALBEREL.Atlas.Telephony;

/// <summary>
/// Anruf-Teilnehmer.
/// </summary>
[Serializable]
public class ATTCallParty : IComparable, ISerializable, ICloneable, IEquatable<ATTCallParty>
{
  #region Private

  private enumCallNumbers m_nParty;
  private ATTCallNumber m_number;
  private string m_name;
  private enumCallStateFlags m_nReason;
  private string m_extName;


  /// <summary>
  /// The constructor reads "extname" only when the stored version is above 1, so version 1 streams
  /// load with a null ExternalName.
  /// </summary>
  private const byte m_streamVersion = 2;

  #endregion


  #region Init/Exit/Ser...

  public ATTCallParty(enumCallNumbers a_nParty, ATTCallNumber a_number, string a_name, enumCallStateFlags a_nReason)
  {
    m_nParty = a_nParty;
    m_number = a_number;
    m_name = a_name;
    m_nReason = a_nReason;
  }

  protected ATTCallParty(SerializationInfo info, StreamingContext context)
  {
    byte ver = info.GetByte("ver");
    m_nParty = (enumCallNumbers)info.GetUInt32("party");
    m_number = (ATTCallNumber)info.GetValue("number", typeof(ATTCallNumber));
    m_name = info.GetString("name");
    m_nReason = (enumCallStateFlags)info.GetUInt32("reason");

    if (ver > 1)
    {
      m_extName = info.GetString("extname");
    }
    else  // old session or storage
    {
      m_extName = null;
    }

  }

  [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
  public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
  {
    info.AddValue("ver", m_streamVersion);
    info.AddValue("party", (uint)m_nParty);
    // Needs a non-null number, because the number's runtime type is written too, so a derived
    // number type survives the round trip.
    info.AddValue("number", m_number, m_number.GetType());
    info.AddValue("name", m_name);
    info.AddValue("reason", (uint)m_nReason);
    info.AddValue("extname", m_extName);
  }

  #endregion


  #region Interface

  /// <summary>
  /// Rufnummerntyp
  /// </summary>
  public enumCallNumbers Party
  {
    get { return m_nParty; }
  }
  public enumCallNumbers PartyType
  {
    // Strips the transfer encoding. For example, 0x305 gives 0x05 here, while ParseTransferParty
    // reads index 2 from the same value.
    get { return m_nParty & (enumCallNumbers)0xff; }
  }

  /// <summary>
  /// Rufnummer, exakt wie gemeldet (soweit wie möglich).
  /// </summary>
  public ATTCallNumber Number
  {
    get { return m_number; }
  }

  /// <summary>
  /// Name.
  /// <para>
  /// Der Name ist bei SIP-Anrufen je nach Einstellung im Header in verschiedenen Attributen enthalten 
  /// und wird einschließlich der Anführungszeichen hier übergeben!</para>
  /// </summary>
  public string Name
  {
    get { return m_name; }
  }

  /// <summary>
  /// Anzeige-/ Rufnummernname.
  /// </summary>
  /// <remarks>
  /// Dieser Name kann von Anwendungen vergeben werden. 
  /// Beispiele: Anzeige des internen Teilnehmernamens beim "Adressbuchanruf", Anzeige des Wissensbasisnames 
  /// in der Telefonbuchsteuerung.
  /// </remarks>
  public string ExternalName
  {
    get { return m_extName; }
    set { m_extName = value; }
  }


  /// <summary>
  /// Anzeigename.
  /// </summary>
  public string DisplayName
  {
    get
    {
      return GetDisplayName(this);
    }
  }
  /// <summary>
  /// Takes the first of ExternalName, Name and the formatted number that is not null or whitespace;
  /// a null party gives an empty string.
  /// </summary>
  public static string GetDisplayName(ATTCallParty a_party, Func<ATTCallNumber, string> a_formatNumber = null)
  {
    if (a_party == null)
      return String.Empty;

    string s = a_party.ExternalName;
    if (!String.IsNullOrWhiteSpace(s))
      return s;

    s = a_party.Name;
    if (!String.IsNullOrWhiteSpace(s))
      return s;

    s = ATTCallNumber.GetDisplayNumber(a_party.Number, a_formatNumber);
    return s;
  }


  // Grund
  public enumCallStateFlags Reason
  {
    get { return m_nReason; }
  }
  public static enumCallStateFlags GetReason(ATTCallParty a_party)
  {
    if (a_party == null)
      return enumCallStateFlags.CSF_EMPTY;
    return a_party.Reason;
  }


  /// <summary>
  /// Rufnummer.
  /// <para>
  /// Je nach Art des Anrufes ist die Hauptvorwahl ja noch nicht enthalten.</para>
  /// </summary>
  public static ATTCallNumber GetNumber(ATTCallParty a_party)
  {
    if (a_party == null || a_party.Number == null)
      return ATTCallNumber.Empty;
    return a_party.Number;
  }


  /// <summary>
  /// Without a usable name this falls back to the number's own service hash. Otherwise it prefixes
  /// the number's CNO hash with "Name (number)", so the same number under different names hashes
  /// differently.
  /// </summary>
  internal string GetCnoServiceNumberHash()
  {
    ATTCallNumber number = this.Number ?? ATTCallNumber.Empty;
    if (number.IsEmpty || String.IsNullOrWhiteSpace(Name))  // no name, just number
      return number.GetCnoServiceNumberHash();

    string name = $"{Name} ({number.GetCallNumber()})";

    return $"{name}|{number.GetCnoHash(null)}";
  }

  #endregion


  #region Interface: Transfer


  /// <summary>
  /// Modifiziert die Rufnummerparty.
  /// </summary>
  internal static bool SetTransferParty(ATTCallParty a_party, enumCallNumbers a_transferParty)
  {
    if (a_party == null)
      return false;

    if (!IsValidTransferParty(a_transferParty))
      return false;

    // Only encoded transfer values reach this point. Changing the code in place also changes what
    // Equals, GetHashCode and CompareTo return for this party.
    a_party.m_nParty = a_transferParty;
    return true;
  }

  public static ATUri ToUri(ATTCallParty a_party)
  {
    if (a_party == null)
      return ATUri.Empty;

    return ATTCallNumber.ToUri(a_party.Number, true, true);
  }


  public bool IsTransferParty
  {
    get
    {
      return ATTCallParty.IsValidTransferParty(m_nParty);
    }
  }
  public int TransferPartyIndex
  {
    get
    {
      Tuple<enumCallNumbers, int> party = ATTCallParty.ParseTransferParty(m_nParty);
      if (party == null)
        return -1;
      return party.Item2;
    }
  }
  /// <summary>
  /// Encodes index and type as 0x100 * (index + 1) + type. For example, type 0x05 and index 2 give
  /// 0x305, and index 0 with CN_UNKNOWN gives 0x100.
  /// </summary>
  public static enumCallNumbers MakeTransferParty(enumCallNumbers a_partyType, int a_partyIndex)
  {
    if (a_partyIndex < 0 || a_partyIndex > TransferPartyMaxIndex)
      throw new ArgumentOutOfRangeException("a_partyIndex");
    if (a_partyType != enumCallNumbers.CN_UNKNOWN && (a_partyType & (enumCallNumbers)0xff) != a_partyType)
      throw new ArgumentOutOfRangeException("a_partyType");

    // Achtung, beachte Set.IndexOf(enumCallNumbers.CN_TRANSFER_MASK) !!
    return (enumCallNumbers)(0x100 * a_partyIndex + 0x100 + (int)a_partyType);
  }
  /// <summary>
  /// Returns null when the second byte is zero or the value is outside the transfer range.
  /// Otherwise it returns the low byte as the type and (second byte − 1) as the index.
  /// </summary>
  public static Tuple<enumCallNumbers, int> ParseTransferParty(enumCallNumbers a_party)
  {
    int i = ((int)a_party & 0xff00);
    if (i == 0 || !IsValidTransferParty(a_party))
      return null;

    return Tuple.Create<enumCallNumbers, int>((enumCallNumbers)((int)a_party & 0xff), (i - 0x100) / 0x100);
  }
  public const int TransferPartyMaxIndex = 0xef;
  public static bool IsValidTransferParty(enumCallNumbers a_party)
  {
    // Accepts codes from 0x100 through 0xF000 inclusive.
    return (int)a_party >= 0x100 && (int)a_party <= 0x100 + TransferPartyMaxIndex * 0x100;
  }

  #endregion


  #region IEquatable<ATTCallParty> Members

  /// <summary>
  /// Numbers are compared with Object.Equals so two null numbers match; names and reasons must
  /// match exactly.
  /// </summary>
  public bool Equals(ATTCallParty a_other)
  {
    if (Object.ReferenceEquals(this, a_other))
      return true;

    if (a_other == null)
      return false;

    return
      m_nParty == a_other.m_nParty &&
      String.Equals(m_name, a_other.m_name) &&
      m_nReason == a_other.m_nReason &&
      Object.Equals(m_number, a_other.m_number) &&
      String.Equals(m_extName, a_other.m_extName);
  }

  #endregion


  #region Overrides

  public override bool Equals(object a_obj)
  {
    return Equals(a_obj as ATTCallParty);
  }

  /// <summary>
  /// Uses only the number, party code and reason. Parties that are Equal share these values and
  /// hash alike. It reads IsEmpty, so the number must not be null.
  /// </summary>
  public override int GetHashCode()
  {
    if (!m_number.IsEmpty)
      return ATCSServices.CombineHashCodes(m_number.GetHashCode(), (int)m_nParty, (int)m_nReason);
    return ATCSServices.CombineHashCodes((int)m_nParty, (int)m_nReason);
  }

  public override string ToString()
  {
    StringBuilder sb = new StringBuilder();
    // Prints the plain type from the low byte; for transfer parties the full code and the index
    // are added as "tf=0x.../index".
    sb.AppendFormat("Party: {0}", ATTCltRoot.EnumToString((int)PartyType, "enumCallNumbers"));
    if (m_name != null && m_name.Length > 0)
      sb.AppendFormat(", {0}, {1}", m_name, m_number);
    else
      sb.AppendFormat(", {0}", m_number);
    if (m_nReason != enumCallStateFlags.CSF_EMPTY)
      sb.AppendFormat(", {0}", ATTCltRoot.EnumToString((int)m_nReason, "enumCallStateFlags"));

    if (IsTransferParty)
      sb.AppendFormat(", tf=0x{0:X}/{1}", Party, TransferPartyIndex);

    return sb.ToString();
  }

  #endregion


  #region IComparable -Implementierung

  /// <summary>
  /// Orders by party code, then number, name, reason and external name. A step is skipped when this
  /// party's own value is null. A non-party argument throws ArgumentNullException.
  /// </summary>
  public int CompareTo(Object a_other)
  {
    if (a_other == null)
      return 1;

    ATTCallParty b = a_other as ATTCallParty;
    if (b == null)
      throw new ArgumentNullException("a_other", "ATTCallParty.CompareTo");

    int n = m_nParty.CompareTo(b.m_nParty);
    if (n == 0 && m_number != null)
      n = m_number.CompareTo(b.m_number);
    if (n == 0 && m_name != null)
      n = m_name.CompareTo(b.m_name);
    if (n == 0)
      n = m_nReason.CompareTo(b.m_nReason);
    if (n == 0 && m_extName != null)
      n = m_extName.CompareTo(b.m_extName);
    return n;
  }

  #endregion


  #region ICloneable -Implementierung

  object ICloneable.Clone()
  {
    // The number gets its own copy through Clone(false); the name strings are shared.
    return new ATTCallParty(m_nParty, m_number.Clone(false), m_name, m_nReason)
    {
      ExternalName = ExternalName
    };
  }

  public ATTCallParty Clone()
  {
    return (this as ICloneable).Clone() as ATTCallParty;
  }

  #endregion
}
