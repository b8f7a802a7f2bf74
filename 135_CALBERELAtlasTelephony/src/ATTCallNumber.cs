using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Permissions;
using System.Linq;

using CALBEREL.Atlas.Log;



namespace CALBEREL.Atlas.Telephony
{
/// <summary>
/// Die Klasse ATTCallNumber ermöglicht die Verwaltung und Umwandlung von Telefonnummern nach den
/// Konventionen der vom TAPI-Treiber unterstützten TK-Anlagen und aller weiteren Anlagen, für die
/// eine Anpassung- bzw. Erweiterungs-DLL verfügbar ist.
/// </summary>
[Serializable()]
public class ATTCallNumber: IComparable, ISerializable, ICloneable, IEquatable<ATTCallNumber>
  {
  /// <summary>
  /// Globales leeres Objekt, das nur für alle Fälle vorgehalten wird.
  /// </summary>
  public static readonly ATTCallNumber    Empty = new ATTCallNumber() { IsReadOnly = true };

  private static enumCallNumbers ConvertType (ATTCallNumberType a_type)
    {
    return (enumCallNumbers)a_type;
    }

  /// <summary>
  /// Konstruiert eine leere <see cref="ATTCallNumber">ATTCallNumber</see>-Instanz.
  /// </summary>
  /// <returns>Die neue <see cref="ATTCallNumber">ATTCallNumber</b>-Instanz.</returns>
  public static ATTCallNumber  Construct ()
    {
    return new ATTCallNumber();
    }

  /// <summary>
  /// Konstruiert eine <see cref="ATTCallNumber">ATTCallNumber</see>-Instanz für eine bekannte Rufnummer.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <returns>Die neue <see cref="ATTCallNumber">ATTCallNumber</b>-Instanz.</returns>
  public static ATTCallNumber  Construct (string a_sNumber)
    {
    return new ATTCallNumber (a_sNumber);
    }
  /// <summary>
  /// Konstruiert eine <see cref="ATTCallNumber">ATTCallNumber</see>-Instanz für eine
  /// Rufnummer und eine Leitung.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <param name="a_line">
  /// Ein Zeilen-Device-Objekt zur Konstruktion.
  /// </param>
  /// <returns>Die neue <see cref="ATTCallNumber">ATTCallNumber</b>-Instanz.</returns>
  public static ATTCallNumber  Construct (string a_sNumber, IATTLineBase a_line)
    {
    return new ATTCallNumber (a_sNumber, a_line);
    }
  /// <summary>
  /// Konstruiert eine <see cref="ATTCallNumber">ATTCallNumber</see>-Instanz für eine
  /// Rufnummer und einen Konferenzraum.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <param name="a_confRoom">
  /// Ein Konferenzraum-Objekt zur Konstruktion.
  /// </param>
  /// <returns>Die neue <see cref="ATTCallNumber">ATTCallNumber</b>-Instanz.</returns>
  public static ATTCallNumber  Construct (string a_sNumber, CALBEREL.Atlas.Telephony.Conference.ATTConferenceRoom a_confRoom)
    {
    return new ATTCallNumber (a_sNumber, a_confRoom);
    }
  /// <summary>
  /// Konstruiert eine <see cref="ATTCallNumber">ATTCallNumber</see>-Instanz für eine vom Typ
  /// <a_cnoType> Anlage und eine Rufnummer.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <param name="a_cnoType">
  /// Typ-Angabe (z.B. Anlage oder Leitung).
  /// </param>
  /// <returns>Die neue <see cref="ATTCallNumber">ATTCallNumber</b>-Instanz.</returns>
  public static ATTCallNumber  Construct (string a_sNumber, ATTCallNumberType a_cnoType)
    {
    return new ATTCallNumber (a_sNumber, ConvertType(a_cnoType));
    }
  /// <summary>
  /// Konstruiert eine <see cref="ATTCallNumber">ATTCallNumber</see>-Instanz für eine vom Typ Leitung,
  /// einen Adressbereich und eine Rufnummer.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <param name="a_cnoType">
  /// Typ-Angabe (z.B. Anlage oder Leitung).
  /// </param>
  /// <param name="a_line">
  /// Ein Zeilen-Device-Objekt zur Konstruktion.
  /// </param>
  /// <returns>Die neue <see cref="ATTCallNumber">ATTCallNumber</b>-Instanz.</returns>
  public static ATTCallNumber  Construct (string a_sNumber, ATTCallNumberType a_cnoType, IATTLineBase a_line)
    {
    return new ATTCallNumber (a_sNumber, ConvertType(a_cnoType), a_line);
    }
  /// <summary>
  /// Konstruiert eine <see cref="ATTCallNumber">ATTCallNumber</see>-Instanz für eine bekannte Anlage.
  /// </summary>
  /// <param name="a_cnoService">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <returns>Die neue <see cref="ATTCallNumber">ATTCallNumber</b>-Instanz.</returns>
  public static ATTCallNumber  Construct (object a_cnoService)
    {
    return new ATTCallNumber ((CnoServiceClass)a_cnoService);
    }
  /// <summary>
  /// Konstruiert eine <see cref="ATTCallNumber">ATTCallNumber</see>-Instanz für eine Rufnummer
  /// und eine Anlage.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <param name="a_cnoService">
  /// Ein Anlagen-Objekt zur Konstruktion.
  /// </param>
  /// <returns>Die neue <see cref="ATTCallNumber">ATTCallNumber</b>-Instanz.</returns>
  public static ATTCallNumber  Construct (string a_sNumber, object a_cnoService)
    {
    return new ATTCallNumber (a_sNumber, (CnoServiceClass)a_cnoService);
    }
  /// <summary>
  /// Konstruiert eine <see cref="ATTCallNumber">ATTCallNumber</see>-Instanz für eine Rufnummer
  /// und eine Anlage.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <param name="a_cnoService">
  /// Ein Anlagen-Objekt zur Konstruktion.
  /// </param>
  /// <returns>Die neue <see cref="ATTCallNumber">ATTCallNumber</b>-Instanz.</returns>
  public static ATTCallNumber  Construct (string a_sNumber, ATTCallNumber a_cnoService)
    {
    return new ATTCallNumber (a_sNumber, a_cnoService);
    }
  /// <summary>
  /// Konstruiert eine <see cref="ATTCallNumber">ATTCallNumber</see>-Instanz für eine vom Typ
  /// <a_cnoType> Anlage, eine Rufnummer und eine bereits bekannte Anlage.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <param name="a_cnoService">
  /// Eine Anlagen-Instanz zur Konstruktion.
  /// </param>
  /// <param name="a_cnoType">
  /// Typ-Angabe (z.B. Anlage oder Leitung).
  /// </param>
  /// <returns>Die neue <see cref="ATTCallNumber">ATTCallNumber</b>-Instanz.</returns>
  public static ATTCallNumber  Construct (string a_sNumber, object a_cnoService, ATTCallNumberType a_cnoType)
    {
    return new ATTCallNumber (a_sNumber, (CnoServiceClass)a_cnoService, ConvertType(a_cnoType));
    }
  /// <summary>
  /// Konstruiert eine <see cref="ATTCallNumber">ATTCallNumber</see>-Instanz für eine vom Typ
  /// <a_cnoType> Anlage, eine Rufnummer und eine bereits bekannte Anlage.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <param name="a_cnoService">
  /// Eine Anlagen-Instanz zur Konstruktion.
  /// </param>
  /// <param name="a_cnoType">
  /// Typ-Angabe (z.B. Anlage oder Leitung).
  /// </param>
  /// <returns>Die neue <see cref="ATTCallNumber">ATTCallNumber</b>-Instanz.</returns>
  public static ATTCallNumber  Construct (string a_sNumber, ATTCallNumber a_cnoService, ATTCallNumberType a_cnoType)
    {
    return new ATTCallNumber (a_sNumber, a_cnoService, ConvertType(a_cnoType));
    }
  /// <summary>
  /// Konstruiert eine <see cref="ATTCallNumber">ATTCallNumber</see>-Instanz mit der Anwendung
  /// der lokalen Funktionen der Anlagen-Anpassungs-DLL (sogenannte GetCnoServiceDirect) für
  /// Lokalinformationen.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <param name="a_countryCode">
  /// Ländervorwahl für die Anlage (z.B. 49 für Deutschland).
  /// </param>
  /// <param name="a_areaCode">
  /// Ortsvorwahl für die Anlage (z.B. 361 für Eisenach)
  /// </param>
  /// <param name="a_homeNumber">
  /// Eigene Rufnummer für die Anlage (z.B. 1234567 für Extension Nr. 1234567)
  /// </param>
  /// <param name="a_internalCnoLength">
  /// Länge der internen Rufnummern.
  /// </param>
  /// <returns>Die neue <see cref="ATTCallNumber">ATTCallNumber</b>-Instanz.</returns>
  public static ATTCallNumber  Construct (string a_sNumber, string a_countryCode, string a_areaCode, string a_homeNumber, int a_internalCnoLength)
    {
    return new ATTCallNumber (a_sNumber, a_countryCode, a_areaCode, a_homeNumber, a_internalCnoLength);
    }
  /// <summary>
  /// Konstruiert eine <see cref="ATTCallNumber">ATTCallNumber</see>-Instanz.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <param name="a_countryCode">
  /// Ländervorwahl für die Anlage, z.B. 49 für Deutschland.
  /// </param>
  /// <param name="a_areaCode">
  /// Ortsvorwahl für die Anlage, z.B. 361 für Eisenach.
  /// </param>
  /// <param name="a_homeNumber">
  /// Eigene Rufnummer für die Anlage, z.B. 1234567 für Extension Nr. 1234567.
  /// </param>
  /// <param name="a_internalCnoLength">
  /// Länge der internen Rufnummern.
  /// </param>
  /// <param name="a_cnoType">
  /// Typ-Angabe (z.B. Anlage oder Leitung).
  /// </param>
  /// <returns>Die neue <see cref="ATTCallNumber">ATTCallNumber</b>-Instanz.</returns>
  public static ATTCallNumber  Construct (string a_sNumber, string a_countryCode, string a_areaCode, string a_homeNumber, int a_internalCnoLength, ATTCallNumberType a_cnoType)
    {
    return new ATTCallNumber (a_sNumber, a_countryCode, a_areaCode, a_homeNumber, a_internalCnoLength, ConvertType(a_cnoType));
    }
  /// <summary>
  /// Konstruiert eine <see cref="ATTCallNumber">ATTCallNumber</see>-Instanz,
  /// indem eine simulierte <a href="a_dialParamStream">Anlagen-Parameter</a> gesetzt werden.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <param name="a_dialParamStream">
  /// Anlagen-Parametern aus der Konfiguration
  /// </param>
  /// <returns>Die neue <see cref="ATTCallNumber">ATTCallNumber</b>-Instanz.</returns>
  public static ATTCallNumber  Construct (string a_sNumber, string a_dialParamStream)
    {
    return new ATTCallNumber (a_sNumber, a_dialParamStream);
    }

  /// <summary>
  /// Konstruiert einen Standardkonstruktor, bei dem der Cno-Service nicht angegeben wird.
  /// </summary>
  public ATTCallNumber ()
    {
    m_cnoService = null;
    Clear ();
    }
  /// <summary>
  /// Konstruiert einen Standardkonstruktor, bei dem der Cno-Service nicht angegeben wird, aber die Telefonnummer.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  public ATTCallNumber (string a_sNumber)
    {
    m_cnoService = null;
    
    SetCallNumber (a_sNumber);
    }
  /// <summary>
  /// Konstruiert einen Standardkonstruktor, bei dem der Cno-Service und auch die Telefonnummer angegeben werden.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <param name="a_line">
  /// Das Zeilen-Device-Objekt.
  /// </param>
  public ATTCallNumber (string a_sNumber, IATTLineBase a_line)
    {
    SetCallNumber (a_sNumber, a_line);
    }
  /// <summary>
  /// Konstruiert einen Standardkonstruktor, bei dem der Cno-Service und auch die Telefonnummer angegeben werden.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <param name="a_confRoom">
  /// Das Konferenzraum-Objekt.
  /// </param>
  public ATTCallNumber (string a_sNumber, CALBEREL.Atlas.Telephony.Conference.ATTConferenceRoom a_confRoom)
    {
    SetCallNumber (a_sNumber, a_confRoom);
    }
  /// <summary>
  /// Konstruiert einen Standardkonstruktor, bei dem der Cno-Service nicht angegeben wird, aber eine Telefonnummer.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <param name="a_cnoType">
  /// Cno-Service-Typ
  /// </param>
  public ATTCallNumber (string a_sNumber, enumCallNumbers a_cnoType)
    {
    SetCallNumber (a_sNumber, a_cnoType);
    }
  /// <summary>
  /// Konstruiert einen Standardkonstruktor, bei dem der Cno-Service und auch die Telefonnummer angegeben werden.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <param name="a_cnoType">
  /// Cno-Service-Typ
  /// </param>
  /// <param name="a_line">
  /// Das Zeilen-Device-Objekt.
  /// </param>
  public ATTCallNumber (string a_sNumber, enumCallNumbers a_cnoType, IATTLineBase a_line)
    {
    SetCallNumber (a_sNumber, a_line, a_cnoType);
    }
  /// <summary>
  /// Konstruiert einen Standardkonstruktor für den übergebenen Cno-Service.
  /// </summary>
  /// <param name="a_cnoService">
  /// Das Anlagen-Objekt zur Bestimmung der allgemeinen Einstellungen.
  /// Kann NULL sein, wenn noch kein Anlagenobjekt vorhanden ist.
  /// </param>
  public ATTCallNumber (CnoServiceClass a_cnoService)
    {
    m_cnoService = a_cnoService;
    
    Clear ();
    }
  /// <summary>
  /// Konstruiert einen Standardkonstruktor, bei dem sowohl der Cno-Service, als auch die Telefonnummer angegeben werden.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <param name="a_cnoService">
  /// Das Anlagen-Objekt zur Bestimmung der allgemeinen Einstellungen.
  /// </param>
  public ATTCallNumber (string a_sNumber, CnoServiceClass a_cnoService)
    {
    m_cnoService = a_cnoService;
    SetCallNumber (a_sNumber);
    }
  /// <summary>
  /// Konstruiert einen Standardkonstruktor, bei dem sowohl der Cno-Service, als auch die Telefonnummer angegeben werden.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <param name="a_cnoService">
  /// Das Anlagen-Objekt zur Bestimmung der allgemeinen Einstellungen.
  /// </param>
  public ATTCallNumber (string a_sNumber, ATTCallNumber a_cnoService)
    {
    m_cnoService = (a_cnoService != null) ? a_cnoService.m_cnoService : null;
    
    SetCallNumber (a_sNumber);
    }
  /// <summary>
  /// Konstruiert einen Standardkonstruktor, bei dem der Cno-Service und auch die Telefonnummer angegeben werden.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <param name="a_cnoService">
  /// Das Anlagen-Objekt zur Bestimmung der allgemeinen Einstellungen.
  /// </param>
  /// <param name="a_cnoType">
  /// Cno-Service-Typ
  /// </param>
  public ATTCallNumber (string a_sNumber, CnoServiceClass a_cnoService, enumCallNumbers a_cnoType)
    {
    m_cnoService = a_cnoService;
    
    SetCallNumber (a_sNumber, a_cnoType);
    }
  /// <summary>
  /// Konstruiert einen Standardkonstruktor, bei dem der Cno-Service und auch die Telefonnummer angegeben werden.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <param name="a_cnoService">
  /// Das Anlagen-Objekt zur Bestimmung der allgemeinen Einstellungen.
  /// </param>
  /// <param name="a_cnoType">
  /// Cno-Service-Typ
  /// </param>
  public ATTCallNumber (string a_sNumber, ATTCallNumber a_cnoService, enumCallNumbers a_cnoType)
    {
    m_cnoService = (a_cnoService != null) ? a_cnoService.m_cnoService : null;
    
    SetCallNumber (a_sNumber, a_cnoType);
    }
  /// <summary>
  /// Konstruiert einen Standardkonstruktor, bei dem der Cno-Service nicht angegeben wird, aber eine Telefonnummer.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <param name="a_countryCode">
  /// Ländervorwahl für die Anlage (z.B. 49 für Deutschland).
  /// </param>
  /// <param name="a_areaCode">
  /// Ortsvorwahl für die Anlage (z.B. 361 für Eisenach)
  /// </param>
  /// <param name="a_homeNumber">
  /// Eigene Rufnummer für die Anlage (z.B. 1234567 für Extension Nr. 1234567)
  /// </param>
  /// <param name="a_internalCnoLength">
  /// Länge der internen Rufnummern.
  /// </param>
  public ATTCallNumber (string a_sNumber, string a_countryCode, string a_areaCode, string a_homeNumber, int a_internalCnoLength)
    {
    m_cnoService = Services.GetCnoServiceDirect (a_countryCode, a_areaCode, a_homeNumber, a_internalCnoLength);

    SetCallNumber (a_sNumber);
    }
  /// <summary>
  /// Konstruiert einen Standardkonstruktor, bei dem eine Telefonnummer bereits angegeben wird.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <param name="a_countryCode">
  /// Ländervorwahl für die Anlage (z.B. 49 für Deutschland).
  /// </param>
  /// <param name="a_areaCode">
  /// Ortsvorwahl für die Anlage (z.B. 361 für Eisenach)
  /// </param>
  /// <param name="a_homeNumber">
  /// Eigene Rufnummer für die Anlage (z.B. 1234567 für Extension Nr. 1234567)
  /// </param>
  /// <param name="a_internalCnoLength">
  /// Länge der internen Rufnummern.
  /// </param>
  /// <param name="a_cnoType">
  /// Cno-Service-Typ
  /// </param>
  public ATTCallNumber (string a_sNumber, string a_countryCode, string a_areaCode, string a_homeNumber, int a_internalCnoLength, enumCallNumbers a_cnoType)
    {
    SetCallNumber (a_sNumber, Services.GetCnoServiceDirect(a_countryCode, a_areaCode, a_homeNumber, a_internalCnoLength), a_cnoType, true);
    }
  /// <summary>
  /// Konstruiert einen Standardkonstruktor, bei dem der Cno-Service nicht angegeben wird, aber eine Telefonnummer.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <param name="a_dialParamStream">
  /// Anlagen-Parametern aus der Konfiguration
  /// </param>
  public ATTCallNumber (string a_sNumber, string a_dialParamStream)
    {
    // Empty parameters are rejected. The service is created on an MTA thread, is kept out of the
    // registry, and is configured only from the given parameter stream.
    if (String.IsNullOrEmpty(a_dialParamStream))
      {
      throw new ArgumentNullException("a_dialParamStream");
      }
      
    m_lockCalculate = new Object ();
    
    m_cnoService = Services.InvokeOnMTA(() => new CnoServiceClass ());
    m_cnoService.DisableRegistryStorage = true;
    m_cnoService.set_StringStream (Type.Missing, a_dialParamStream);

    SetCallNumber (a_sNumber);
    }

  /// <summary>
  /// Dialable text is converted to display form through the service. Blank input gives an empty
  /// number that is still bound to the service. A null service throws.
  /// </summary>
  public static ATTCallNumber CreateFromDialable (string a_sNumber, CnoServiceClass a_cnoService)
    {
    if (a_cnoService == null)
      {
      throw new ArgumentNullException ("a_cnoService");
      }
      
    if (String.IsNullOrWhiteSpace(a_sNumber))
      {
      return new ATTCallNumber (a_cnoService);
      }
    
    return new ATTCallNumber (a_cnoService.DialableToDisplay(a_sNumber), a_cnoService);
    }
  public static ATTCallNumber CreateFromDialable (string a_sNumber, ATTCallNumber a_cnoService)
    {
    if (a_cnoService?.CnoService == null)
      {
      throw new ArgumentNullException ("a_cnoService");
      }
    
    return CreateFromDialable (a_sNumber, a_cnoService.CnoService);
    }
  public static ATTCallNumber CreateFromDialable (string a_sNumber, IATTLineBase a_line)
    {
    // Only ILineConnection lines carry a Cno-Service. Any other line, including null, is rejected.
    if (!(a_line is ILineConnection line))
      {
      throw new ArgumentNullException ("a_line");
      }
    
    return CreateFromDialable (a_sNumber, line.CnoService);
    }
  public static ATTCallNumber CreateFromHashCode (string a_sHashCode)
    {
    return CreateFromHashCode (a_sHashCode, enumCallNumbers.CN_UNKNOWN);
    }
  public static ATTCallNumber CreateFromHashCode (string a_sHashCode, enumCallNumbers a_cnoType)
    {
    if (String.IsNullOrEmpty(a_sHashCode))
      {
      // Empty input returns the shared read-only Empty instance, which must not be modified.
      return ATTCallNumber.Empty;
      }
    
    // Builds an E.164 number directly from a hash without a Cno-Service. Example: hash
    // "493611234567" gives number "+493611234567" and dialable hash "00493611234567". Both hashes
    // are marked as calculated so they are never recomputed.
    ATTCallNumber number = new ATTCallNumber ("+" + a_sHashCode);
    
    number.m_cnoFormat = enumCallNumberFormat.CNFMT_INTERNATIONAL_FLAT;

    number.m_hashDialable = "00" + a_sHashCode;
    number.m_calculatedProperties |= ATTCallNumber.CalculatedProperties.HashDialable;
    
    number.m_hash = a_sHashCode;
    number.m_calculatedProperties |= ATTCallNumber.CalculatedProperties.Hash;
    
    number.m_flags = ATTCallNumber.Flags.International;
    
    number.m_cnoType = a_cnoType;
    return number;
    }

  public static ATTCallNumber CreateFromInternationalMobile (string a_sNumber)
    {
    return CreateFromInternationalMobile (a_sNumber, enumCallNumbers.CN_UNKNOWN);
    }
  public static ATTCallNumber CreateFromInternationalMobile (string a_sNumber, enumCallNumbers a_cnoType)
    {
    if (String.IsNullOrEmpty(a_sNumber))
      {
      return ATTCallNumber.Empty;
      }
    
    ATTCallNumber number = new ATTCallNumber (a_sNumber);
    
    number.m_cnoFormat = enumCallNumberFormat.CNFMT_INTERNATIONAL_FLAT;

    // Example: "+49 361 1234567" gives dialable hash "0049 361 1234567" and hash "49 361 1234567".
    // Inner spaces are kept because only '+' is replaced and only outer whitespace is trimmed.
    number.m_hashDialable = a_sNumber.Replace("+", "00").Trim();
    number.m_calculatedProperties |= ATTCallNumber.CalculatedProperties.HashDialable;
    
    number.m_hash = number.m_hashDialable.TrimStart('0');
    number.m_calculatedProperties |= ATTCallNumber.CalculatedProperties.Hash;
    
    number.m_flags = ATTCallNumber.Flags.International;
    
    number.m_cnoType = a_cnoType;
    return number;
    }

  public static bool IsNullOrEmpty (ATTCallNumber a_number)
    {
    return (a_number == null) || a_number.IsEmpty;
    }

  public static ATTCallNumber ReadOnly (ATTCallNumber a_number)
    {
    // Already read-only numbers, and null, are returned as is. Otherwise a read-only copy is made.
    if ((a_number == null) || a_number.IsReadOnly)
      {
      return a_number;
      }
    
    return a_number.Clone(true);
    }

  /// <summary>
  /// XP-Tel3: ATTCallNumber mit CnoService sofort de-/formatieren => hohe Performance, keine asynchronen Zugriffe.
  /// </summary>
  public static string GetDisplayNumber (ATTCallNumber a_number, Func<ATTCallNumber, string> a_formatNumber = null)
    {
    if (a_number == null)
      {
      return String.Empty;
      }
    
    // A: Funktion zur Formatierung vom Caller angeben, z.B. optimiert für WPF Performance, RTF Zeilenumbrüche, Links etc.
    string num = (a_formatNumber?.Invoke(a_number)) ?? a_number.DisplayNumber;

    return (num);
    }
  /// <summary>
  /// Konvertiert eine ATTCallNumber in ein CALBEREL URI.
  /// </summary>
  public static ATUri ToUri (ATTCallNumber a_number, bool a_forceE164 = true, bool a_throw = true)
    {
    if (IsNullOrEmpty(a_number))
      {
      return ATUri.Empty;
      }
    
    try
      {
      // Forced E.164 throws when no conversion is possible. Otherwise the stored number is used as
      // the URI text when conversion fails.
      if (a_forceE164)
        {
        return new ATUri (a_number.GetCallNumber(enumCallNumberFormat.CNFMT_INTERNATIONAL_FLAT), ATUri.UriKind.Tel);
        }

      return new ATUri (a_number.TryGetCallNumber(enumCallNumberFormat.CNFMT_INTERNATIONAL_FLAT).Item1, ATUri.UriKind.Tel);
      }
    catch
      {
      // With a_throw false, any failure yields ATUri.Empty.
      if (a_throw)
        {
        throw;
        }
      }
    
    return ATUri.Empty;
    }

  /// <summary>
  /// Generiert einen Trace Output.
  /// </summary>
  public static string Trace (Func<ATTCallNumber> a_getnumber)
    {
    try
      {
      return Trace (a_getnumber.Invoke());
      }
    catch
      {
      }

    return "ATTCallNumber(error)";
    }
  /// <summary>
  /// Generiert einen Trace Output.
  /// </summary>
  public static string Trace (ATTCallNumber a_number)
    {
    if (a_number == null)
      {
      return "ATTCallNumber(null)";
      }

    try
      {
      // The number is rendered with its raw text, hash, type, format and service Guid. Any
      // exception, for example from the Guid of a missing service, gives the error marker instead.
      return String.Format ("ATTCallNumber({0}, raw={1}, #={2}, type={3}, fmt={4}, {5})",
                            a_number.DisplayNumber, a_number.GetCallNumber(), a_number.GetCnoHash(), a_number.CnoType, a_number.CnoFormat, a_number.CnoServiceGuid);
      }
    catch
      {
      }
    
    return "ATTCallNumber(error)";
    }
  
  public static CnoServiceClass GetCnoService (ATTCallNumber a_number)
    {
    if (a_number == null)
      {
      return null;
      }
    
    return a_number.CnoService;
    }
  public static CnoServiceClass GetCnoService (IATTLineBase a_line)
    {
    if (!(a_line is ILineConnection line))
      {
      return null;
      }
    
    return line.CnoService;
    }
  public static CnoServiceClass GetCnoService ()
    {
    return Atlas.Telephony.Services.CnoServiceRaw;
    }
  
  
  /// <summary>
  /// Internal ctor.
  /// </summary>
  public ATTCallNumber (string a_sNumber, CnoServiceClass a_cnoService, enumCallNumbers a_cnoType, bool a_bIncCall)
    {
    m_cnoService = a_cnoService;
    m_number = a_sNumber;

    m_cnoFormat = enumCallNumberFormat.CNFMT_UNKNOWN;
    m_cnoType = a_cnoType;
    
    bool bUpdate = true;
    
    // Numbers already starting with "+" are kept as display text. LINE numbers and explicit phone
    // types are converted by the service, the latter honouring incoming-call rules through
    // a_bIncCall. AUTO and AUTOBLIND keep the raw text.
    if ((CnoService != null) && !String.IsNullOrEmpty(a_sNumber))
      {
      try
        {
        if (a_sNumber.StartsWith("+"))
          {
          // Bereits fertiges Display-Format (mit +), wird unverändert übernommen
          SetCallNumber (a_sNumber, null, a_cnoType, false);
          
          bUpdate = false;
          }
        else if (m_cnoType == enumCallNumbers.CN_LINE)
          {
          // Intern mit - ohne +
          SetCallNumber (m_cnoService.LineToDisplayFmt(a_sNumber, enumCallNumberFormat.CNFMT_UNKNOWN), null, a_cnoType, false);
          
          bUpdate = false;
          }
        else if ((m_cnoType != enumCallNumbers.CN_UNKNOWN) && (m_cnoType != enumCallNumbers.AUTOBLIND))
          {
          // Telefonnummer (auto)
          SetCallNumber (m_cnoService.PhoneToDisplay(a_sNumber, a_bIncCall), null, a_cnoType, false);
          
          bUpdate = false;
          }
        }
      catch
        {
        // Aufruf verschluckt, damit wir im Backup-Modus noch stabil bleiben.
        }
      }

    if (bUpdate)
      {
      UpdateData ();
      }
    }

  /// <summary>
  /// De-Serialisiert diese Instanz und initialisiert alle wichtigen Einstellungen.
  /// Stellt so die Daten zur Verfügung von der die De-Serialisierung stammt.
  /// </summary>
  protected ATTCallNumber (SerializationInfo info, StreamingContext context)
    {
    // Field presence follows the stream version: 2 adds hashes, flags, format and type; 3 the
    // mobile form; 4 the internal display number; 5 the backup format and country code. All
    // derived values are marked as calculated, so nothing is recomputed without a service.
    byte version       = info.GetByte   ("ver");
    m_number           = info.GetString ("number");

    m_calculatedProperties = CalculatedProperties.All;
    
    if (version >= 2)
      {
      m_hash             = info.GetString ("hash");
      m_hashDialable     = info.GetString ("hashdialable");
      m_flags            = (Flags)info.GetInt32  ("flags");
      m_cnoFormat        = (enumCallNumberFormat)info.GetInt32 ("fmt");
      m_cnoType          = (enumCallNumbers)info.GetInt32 ("type");
      
      if (version >= 3)
        {
        m_mobile         = info.GetString ("mobile");
        }
      else
        {
        m_mobile         = String.Empty;
        }
      
      if (version >= 4)
        {
        m_displayNumberInternal = info.GetString ("internal");
        }
      else
        {
        m_displayNumberInternal = String.Empty;
        }
      
      if (version >= 5)
        {
        m_cnoServiceFormat = (enumCallNumberFormat)info.GetInt32 ("fmt2");
        m_cnoServiceCountryCode = info.GetInt16 ("cc");
        }
      else
        {
        m_cnoServiceFormat = enumCallNumberFormat.CNFMT_UNKNOWN;
        m_cnoServiceCountryCode = 0;
        }
      }
    else
      {
      m_hash                  = String.Empty;
      m_hashDialable          = String.Empty;
      m_flags                 = Flags.Empty;
      m_cnoFormat             = enumCallNumberFormat.CNFMT_UNKNOWN;
      m_cnoType               = enumCallNumbers.CN_UNKNOWN;
      m_mobile                = String.Empty;
      m_displayNumberInternal = String.Empty;
      }
    }
  /// <summary>
  /// Serialisiert diese Instanz und initialisiert alle wichtigen Einstellungen.
  /// Stellt so die Daten zur Verfügung von der die De-Serialisierung stammt.
  /// </summary>
  /// <param name="info">Die Serialisierungsinformationen</param>
  /// <param name="context">Der Serialisierungskontext</param>
  [SecurityPermission (SecurityAction.Demand, SerializationFormatter = true)]
  public virtual void GetObjectData (SerializationInfo info, StreamingContext context)
    {
    // Everything is computed while the service is still available, because the service itself is
    // not serialized.
    CalculateAll ();

    string number        = m_number;
    enumCallNumberFormat format = m_cnoFormat;
    
    try
      {
      enumCallNumberFormat cnoFormat = format;
      
      // With no stored format, the number is written in the service default format so that a
      // receiver without the service gets a formatted value. Conversion errors keep the raw
      // number.
      if ((cnoFormat == enumCallNumberFormat.CNFMT_UNKNOWN) && (CnoService != null))
        {
        // Serialisiert: Das Zielobjekt hat keinen Cno-Service, aber wir haben einen der ggf. seine
        //  folgenden Einstellungen besitzt: Dann Format und Telefonnummer konvertieren.
        cnoFormat = CnoFormatDefault ();
        
        if (cnoFormat != format)
          {
          number = GetCallNumber (cnoFormat);
          format = cnoFormat;
          }
        }
      }
    catch
      {
      }

    // The version written must match the highest version the deserialization constructor reads, so
    // any new field needs a version bump on both sides.
    info.AddValue ("ver", (byte)5);
    info.AddValue ("number", number);
    info.AddValue ("hash", m_hash);
    info.AddValue ("hashdialable", m_hashDialable);
    info.AddValue ("flags", (int)m_flags);
    info.AddValue ("fmt", (int)format);
    info.AddValue ("type", (int)m_cnoType);
    info.AddValue ("mobile", m_mobile);
    info.AddValue ("internal", m_displayNumberInternal);
    info.AddValue ("fmt2", (int)m_cnoServiceFormat);
    info.AddValue ("cc", m_cnoServiceCountryCode);
    }
  /// <summary>
  /// Setzt alle ggf. vorhandenen Daten auf den ursprünglichen Startzustand zurück.
  /// </summary>
  public void Clear ()
    {
    if (IsReadOnly)
      {
      throw new InvalidOperationException ("access denied");
      }

    m_number                = String.Empty;
    m_hash                  = String.Empty;
    m_hashDialable          = String.Empty;
    m_flags                 = Flags.Empty;
    m_cnoFormat             = enumCallNumberFormat.CNFMT_UNKNOWN;
    m_cnoType               = enumCallNumbers.CN_UNKNOWN;
    m_mobile                = String.Empty;
    m_displayNumberInternal = String.Empty;
    }

  /// <summary>
  /// Setzt eine Rufnummer im aktuellen Format der Anlage.<br/>
  /// Interpretiert diese als Telefonnummer.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  public void SetCallNumber (string a_sNumber)
    {
    SetCallNumber (a_sNumber, null, enumCallNumbers.CN_UNKNOWN, false);
    }
  /// <summary>
  /// Setzt eine Rufnummer im aktuellen Format der Anlage.<br/>
  /// Interpretiert diese als Telefonnummer für den eingestellten Cno-Service.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <param name="a_cnoService">
  /// Das Anlagen-Objekt zur Bestimmung der allgemeinen Einstellungen.
  /// </param>
  /// <param name="a_cnoType">
  /// Cno-Service-Typ
  /// </param>
  /// <param name="a_resetCnoService">
  /// Gibt an ob der angegebene cnoService verwendet oder ob einer gesetzt oder entfernt werden soll.
  /// </param>
  private void SetCallNumber (string a_sNumber, CnoServiceClass a_cnoService, enumCallNumbers a_cnoType = enumCallNumbers.CN_UNKNOWN, bool a_resetCnoService = true)
    {
    // Read-only instances such as Empty reject every mutation.
    if (IsReadOnly)
      {
      throw new InvalidOperationException ("access denied");
      }

    // a_resetCnoService false keeps the current Cno-Service. true replaces it, including with
    // null, without recalculating data at that point.
    if (a_resetCnoService)
      {
      SetCnoService (a_cnoService, false);
      }
    
    m_number     = a_sNumber;
    m_cnoFormat  = enumCallNumberFormat.CNFMT_UNKNOWN;
    m_cnoType    = a_cnoType;

    bool bUpdate = true;
    
    if (CnoService != null)
      {
      try
        {
        // For LINE and explicit phone types, the stored number is immediately converted to the
        // Cno-Service default display format. UpdateData must run first so that the conversion
        // does not see hashes cached from the previous number.
        if (m_cnoType == enumCallNumbers.CN_LINE)
          {
          // Intern mit - ohne +
          var format = CnoService.DefaultLineToDisplayFmt;
          // UpdateData has already run here, so the final UpdateData below is skipped. Running it
          // again would only clear caches for the converted text.
          UpdateData ();
          bUpdate = false;
          
          m_number   = DoGetCallNumber (format, null, null, true);
          m_cnoFormat = format;
          }
        else if ((m_cnoType != enumCallNumbers.CN_UNKNOWN) && (m_cnoType != enumCallNumbers.AUTOBLIND))
          {
          // Telefonnummer (auto)
          var format = CnoService.DefaultPhoneToDisplayFmt;
          UpdateData ();
          bUpdate = false;
          
          m_number   = DoGetCallNumber (format, null, null, true);
          m_cnoFormat = format;
          }
        
        // If an E.164 format was recorded but the converted text has no leading "+", the original
        // input and FMT_NONE are restored.
        if (((m_cnoFormat & enumCallNumberFormat.CNFMT_INTERNATIONAL_FLAT) != 0) && !m_number.StartsWith("+"))
          {
          // FAILSAVE: Kein internationaler Nummernstandard, aber die FORMAT-Flags sind gesetzt.
          m_number   = a_sNumber;
          m_cnoFormat = enumCallNumberFormat.CNFMT_UNKNOWN;
          }
        }
      catch
        {
        // Aufruf verschluckt, damit wir im Backup-Modus noch stabil bleiben.
        }
      }

    if (bUpdate)
      {
      UpdateData ();
      }
    }
  /// <summary>
  /// Setzt eine Rufnummer im aktuellen Format der Anlage.<br/>
  /// Interpretiert diese als Telefonnummer für den eingestellten Cno-Service.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <param name="a_line">
  /// Das Zeilen-Device-Objekt zur Bestimmung der allgemeinen Einstellungen (Anruf- oder Serviceanlage).
  /// </param>
  public void SetCallNumber (string a_sNumber, IATTLineBase a_line)
    {
    if (a_line is ILineConnection line)
      {
      SetCallNumber (a_sNumber, line.CnoService);
      }
    else
      {
      SetCallNumber (a_sNumber, (CnoServiceClass)null);
      }
    }
  /// <summary>
  /// Setzt eine Rufnummer im aktuellen Format der Anlage.<br/>
  /// Interpretiert diese als Telefonnummer für den eingestellten Cno-Service.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <param name="a_line">
  /// Das Zeilen-Device-Objekt zur Bestimmung der allgemeinen Einstellungen (Anruf- oder Serviceanlage).
  /// </param>
  /// <param name="a_cnoType">
  /// Link-Typ Angabe bei der Rufnummer.
  /// </param>
  public void SetCallNumber (string a_sNumber, IATTLineBase a_line, enumCallNumbers a_cnoType)
    {
    if (a_line is ILineConnection line)
      {
      SetCallNumber (a_sNumber, line.CnoService, a_cnoType);
      }
    else
      {
      SetCallNumber (a_sNumber, (CnoServiceClass)null, a_cnoType);
      }
    }
  /// <summary>
  /// Setzt eine Rufnummer im aktuellen Format der Anlage.<br/>
  /// Interpretiert diese als Telefonnummer für den eingestellten Cno-Service.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <param name="a_cnoType">
  /// Link-Typ Angabe bei der Rufnummer.
  /// </param>
  public void SetCallNumber (string a_sNumber, enumCallNumbers a_cnoType)
    {
    SetCallNumber (a_sNumber, (CnoServiceClass)null, a_cnoType, false);
    }
  /// <summary>
  /// Setzt eine Rufnummer im aktuellen Format der Anlage.<br/>
  /// Interpretiert diese als Telefonnummer für den eingestellten Cno-Service.
  /// </summary>
  /// <param name="a_sNumber">
  /// Die Rufnummer als vollständige und optional formatierte Telefonnummer.
  /// </param>
  /// <param name="a_confRoom">
  /// Das Konferenzraum-Objekt zur Bestimmung der allgemeinen Einstellungen (Anruf- oder Serviceanlage).
  /// </param>
  /// <param name="a_cnoType">
  /// Link-Typ Angabe bei der Rufnummer.
  /// </param>
  public void SetCallNumber (string a_sNumber, CALBEREL.Atlas.Telephony.Conference.ATTConferenceRoom a_confRoom, enumCallNumbers a_cnoType = enumCallNumbers.CN_UNKNOWN)
    {
    if (a_confRoom != null)
      {
      SetCallNumber (a_sNumber, a_confRoom.CnoService, a_cnoType);
      }
    else
      {
      SetCallNumber (a_sNumber, (CnoServiceClass)null, a_cnoType);
      }
    }

  /// <summary>
  /// Liefert die Rufnummer im aktuellen Format der Anlage.
  /// </summary>
  public string GetCallNumber ()
    {
    return m_number;
    }
  /// <summary>
  /// Same value as GetCallNumber(): the stored number in its stored format.
  /// </summary>
  public string CallNumber
    {
    get
      {
      return m_number;
      }
    }

  /// <summary>
  /// Lokalisiert eine Telefonnummer.
  /// </summary>
  public Tuple<ATTCallNumberLocationFlags, string/*locale*/, string/*desc*/> LocationInfo
    {
    get
      {
      try
        {
        string telnumber;
        int    cc = m_cnoServiceCountryCode;
        
        if (CnoService != null)
          {
          telnumber = CnoService.DisplayToDisplayFmt (m_number, enumCallNumberFormat.CNFMT_DISPLAY);

          // The saved country code takes precedence, and the service's code is used only when it
          // is 0.
          if (cc == 0)
            {
            cc = Convert.ToInt32 (CnoService.CountryCode);
            }
          }
        else
          {
          telnumber = m_number;
          }

        var info = GoogleNumberWithLocationInfo (telnumber, cc);
        if (info != null)
          {
          return info.Item2;
          }
        }
      catch
        {
        }
      
      return null;
      }
    }

  /// <summary>
  /// Liefert die Rufnummer (National formatiert) ohne evtl. Leitungspräfixe.
  /// </summary>
  public string DisplayNumber
    {
    get
      {
      try
        {
        return GetCallNumber (enumCallNumberFormat.CNFMT_UNKNOWN);
        }
      catch
        {
        return GetCallNumber ();
        }
      }
    }
  /// <summary>
  /// Liefert die Rufnummer (Intern) ohne evtl. Leitungspräfixe.
  /// </summary>
  public string DisplayNumberInternal
    {
    get
      {
      try
        {
        // The internal form is shown only for internal or tie-line numbers with a usable result.
        // Otherwise the normal display number is shown.
        if (CalculateDisplayNumberInternal())
          {
          return m_displayNumberInternal;
          }
        else
          {
          return DisplayNumber;
          }
        }
      catch
        {
        return GetCallNumber ();
        }
      }
    }
  public string GetCallNumberInternal (enumCallNumberFormat a_nFormat, bool? a_autoFormat = null, enumCallNumbers? a_overrideType = null)
    {
    if (CalculateDisplayNumberInternal())
      {
      return m_displayNumberInternal;
      }
    else
      {
      return GetCallNumber (a_nFormat, a_autoFormat, a_overrideType);
      }
    }
  /// <summary>
  /// Liefert die Rufnummer (National formatiert) ohne evtl. Leitungspräfixe.
  /// </summary>
  public string DisplayNumberNational
    {
    get
      {
      try
        {
        return GetCallNumber (enumCallNumberFormat.CNFMT_NATIONAL | enumCallNumberFormat.CNFMT_DISPLAY);
        }
      catch
        {
        return GetCallNumber ();
        }
      }
    }
  /// <summary>
  /// Liefert die Rufnummer (International formatiert) ohne evtl. Leitungspräfixe.
  /// </summary>
  public string DisplayNumberInternational
    {
    get
      {
      try
        {
        return GetCallNumber (enumCallNumberFormat.CNFMT_INTERNATIONAL_FLAT | enumCallNumberFormat.CNFMT_DISPLAY);
        }
      catch
        {
        return GetCallNumber ();
        }
      }
    }

  /// <summary>
  /// Liefert die Suchnummer über den Cno-Service.
  /// </summary>
  public string GetSearchNumber ()
    {
    string num = m_number;
    
    if (CnoService != null)
      {
      // Without a service, the stored number is returned, and null becomes an empty string.
      num = CnoService.DisplayToSearch (num);
      }
    
    return (num ?? String.Empty);
    }

  /// <summary>
  /// Liefert die Rufnummer in einem wählbaren Format im Standard-Format.
  /// </summary>
  public string GetDialableNumber ()
    {
    return DoGetCallNumber (enumCallNumberFormat.CNFMT_DIALABLE, null, null, true);
    }
  public Tuple<string/*number*/, bool/*ok*/> TryGetCallNumber (enumCallNumberFormat a_nFormat)
    {
    string number = DoGetCallNumber (a_nFormat, null, null, false);
    
    if (number == null)
      {
      return Tuple.Create (GetCallNumber(), false);
      }
    
    return Tuple.Create (number, true);
    }
  public Tuple<string/*number*/, bool/*ok*/> TryGetCallNumber (enumCallNumberFormat a_nFormat, bool? a_autoFormat)
    {
    string number = DoGetCallNumber (a_nFormat, a_autoFormat, null, false);
    
    if (number == null)
      {
      return Tuple.Create (GetCallNumber(), false);
      }
    
    return Tuple.Create (number, true);
    }
  public Tuple<string/*number*/, bool/*ok*/> TryGetCallNumber (enumCallNumberFormat a_nFormat, bool? a_autoFormat, enumCallNumbers? a_overrideType)
    {
    string number = DoGetCallNumber (a_nFormat, a_autoFormat, a_overrideType, false);
    
    if (number == null)
      {
      return Tuple.Create (GetCallNumber(), false);
      }
    
    return Tuple.Create (number, true);
    }
  public string GetCallNumber (enumCallNumberFormat a_nFormat)
    {
    return DoGetCallNumber (a_nFormat, null, null, true);
    }
  public string GetCallNumber (enumCallNumberFormat a_nFormat, bool? a_autoFormat)
    {
    return DoGetCallNumber (a_nFormat, a_autoFormat, null, true);
    }
  public string GetCallNumber (enumCallNumberFormat a_nFormat, bool? a_autoFormat, enumCallNumbers? a_overrideType)
    {
    return DoGetCallNumber (a_nFormat, a_autoFormat, a_overrideType, true);
    }

  private bool HasInternalDialPrefix
    {
    get
      {
      // A number starting with 'i' or 'I' carries the internal dial prefix.
      return (m_number?.Length > 0) && s_internalDialPrefix.Contains(m_number[0]);
      }
    }
  
  private static readonly IReadOnlyList<char> s_internalDialPrefix = new List<char>{ 'i', 'I' } . AsReadOnly();

  /// <summary>
  /// Central conversion for all GetCallNumber/TryGetCallNumber variants. With a_throw false, every
  /// failure yields null instead of an exception. A negative a_clientDisplayFormat always yields
  /// null, and a positive one routes FMT_NONE/FMT_SN through the Cno-Service client display
  /// feature.
  /// </summary>
  private string DoGetCallNumber (enumCallNumberFormat a_nFormat, bool? a_autoFormat, enumCallNumbers? a_overrideType, bool a_throw, int a_clientDisplayFormat = 0)
    {
    try
      {
      if (a_clientDisplayFormat < 0)
        {
        return null;
        }
      
      // An empty number converts to an empty string in every format, even without a Cno-Service.
      if (IsEmpty)
        {
        return String.Empty;
        }
      
      
      // FMT_NONE means "the default for this number's type". The stored format is passed as the
      // fallback for use when no Cno-Service is attached.
      if (a_nFormat == enumCallNumberFormat.CNFMT_UNKNOWN)
        {
        a_nFormat = CnoFormatDefault (a_overrideType, m_cnoFormat);
        }
      
      // Shortcut: if the stored number is already in the requested format, it is returned
      // untouched. This skips the client display path (a_clientDisplayFormat != 0) because that
      // path must always ask the Cno-Service.
      if ((m_cnoFormat != enumCallNumberFormat.CNFMT_UNKNOWN) && (m_cnoFormat == a_nFormat) && (a_clientDisplayFormat == 0))
        {
        return m_number;
        }

      
      string cno;
      string tmp;

      string result = String.Empty;

      enumCallNumberFormat fmt = a_nFormat;
      
      bool alreadyCanonical = false;

      // FMT_FORMAT takes precedence over FMT_SN when both bits are set, and either collapses the
      // request to a single switch case. a_nFormat keeps the original bits for the auto-format
      // decisions further down.
      if ((fmt & enumCallNumberFormat.CNFMT_DISPLAY) != 0)
        {
        fmt = enumCallNumberFormat.CNFMT_DISPLAY;
        }
      else if ((fmt & enumCallNumberFormat.CNFMT_CANONICAL) != 0)
        {
        fmt = enumCallNumberFormat.CNFMT_CANONICAL;
        }
      
      // Numbers beginning with 'i' or 'I' are passed through unchanged for every display format.
      // Only FMT_TEL and FMT_RAW still go through the conversion below.
      if (HasInternalDialPrefix)
        {
        switch (fmt)
          {
          case enumCallNumberFormat.CNFMT_DISPLAY:
          case enumCallNumberFormat.CNFMT_CANONICAL:
          case enumCallNumberFormat.CNFMT_INTERNATIONAL:
          case enumCallNumberFormat.CNFMT_NATIONAL:
          case enumCallNumberFormat.CNFMT_INTERNATIONAL_FLAT:
          case enumCallNumberFormat.CNFMT_UNKNOWN:
            return m_number;
          }
        }
      
      switch (fmt)
        {
        case enumCallNumberFormat.CNFMT_HASHCODE:
          result = GetCnoHash ();
          break;
        
        case enumCallNumberFormat.CNFMT_DIALABLE:
          if (CnoService == null)
            {
            if (a_throw)
              {
              throw new ApplicationException ("CnoService not available");
              }
            
            return null;
            }

          result = CnoService.DisplayToDialable (m_number, false, out cno, out tmp);
          // For numbers with the internal dial prefix, the second output of DisplayToDialable
          // replaces the first dialable result.
          if (HasInternalDialPrefix)
            {
            result = tmp;
            }
          break;
        
        case enumCallNumberFormat.CNFMT_UNKNOWN:
        case enumCallNumberFormat.CNFMT_CANONICAL:
          if (a_clientDisplayFormat > 0)
            {
            if (!HasFeatureClientDisplayFormat)
              {
              return null;
              }
            
            result = CnoService.DisplayToSearch (m_number, $"ClientDisplayFormat={a_clientDisplayFormat}");
            if (String.IsNullOrEmpty(result))
              {
              return null;
              }
            }
          else if (CnoService != null)
            {
            result = CnoService.DisplayToDisplayFmt (m_number, fmt);
            }
          else
            {
            result = ATUri.TrimTelephoneNumber (m_number);
            }
          
          // A: Automatische Googleformatierung für interne Rufnummern untersagen, da sie zu schweren Problemen beim Wählen führt
          //    -> Der Wunsch des Nutzers erfolgreich zu wählen ist wichtiger als perfekte GUI-Anzeige
          if ((a_autoFormat ?? ((a_nFormat & enumCallNumberFormat.CNFMT_DIALABLE) == 0)) && !IsInternal)
            {
            string num = result;
            
            if (CalculateMobile())
              {
              num = m_mobile;
              
              alreadyCanonical = true;
              }
            
            var res = GoogleFormat (num, a_nFormat, CnoService, alreadyCanonical, m_cnoServiceCountryCode);
            // The library result is used only when GoogleFormat reports success. Otherwise the
            // Cno-Service or trimmed result stays.
            if (res.Item2)
              {
              result = res.Item1;
              }
            }
          break;
        
        case enumCallNumberFormat.CNFMT_DISPLAY:
          if (CnoService != null)
            {
            result = CnoService.DisplayToDisplayFmt (m_number, fmt);
            alreadyCanonical = true;
            }
          else if (CalculateMobile())
            {
            result = m_mobile;
            alreadyCanonical = true;
            }
          else
            {
            result = ATUri.TrimTelephoneNumber (m_number);
            }
          
          if (a_autoFormat ?? ((a_nFormat & enumCallNumberFormat.CNFMT_DIALABLE) == 0))
            {
            // Unlike the FMT_NONE/FMT_SN branch, this applies the GoogleFormat string even when it
            // reports failure. That is harmless, because on failure the input is returned
            // unchanged.
            result = GoogleFormat (result, a_nFormat, CnoService, alreadyCanonical, m_cnoServiceCountryCode).Item1;
            }
          break;
        
        case enumCallNumberFormat.CNFMT_NATIONAL:
        case enumCallNumberFormat.CNFMT_INTERNATIONAL:
          if (CnoService == null)
            {
            if (a_throw)
              {
              throw new ApplicationException ("CnoService not available");
              }
            
            return null;
            }

          result = CnoService.DisplayToDisplayFmt (m_number, fmt);
          break;

        case enumCallNumberFormat.CNFMT_INTERNATIONAL_FLAT:
          {
          // An empty number gives an empty E.164 result without needing a Cno-Service. The mobile
          // form is tried before the Cno-Service conversion.
          if (m_number.Length > 0)
            {
            if (CalculateMobile())
              {
              result = m_mobile;
              }
            else if (CnoService != null)
              {
              result = CnoService.DisplayToDisplayFmt (m_number, fmt);
              }
            else
              {
              if (a_throw)
                {
                throw new ApplicationException ("CnoService not available");
                }
              
              return null;
              }
            }
          break;
          }

        default:
          if (a_throw)
            {
            throw new NotSupportedException ("ATTCallNumber.GetCallNumber: a_nFormat=" + a_nFormat);
            }
          
          return null;
        }

      return result;
      }
    catch
      {
      if (a_throw)
        {
        throw;
        }
      }

    return null;
    }

  public bool IsReadOnly
    {
    get;
    private set;
    }
  public bool HasValidCnoService
    {
    get
      {
      try
        {
        if (CnoService == null)
          {
          return false;
          }
        
        return CnoService.HasValidData();
        }
      catch
        {
        return false;
        }
      }
    }
  public bool HasFeatureClientDisplayFormat
    {
    get
      {
      try
        {
        if (CnoService == null)
          {
          return false;
          }
        
        // The feature probe result is cached for all instances after the first service answers
        // "OK" or fails.
        if (s_hasFeatureClientDisplayFormat == -1)
          {
          s_hasFeatureClientDisplayFormat = ((string)CnoService.get_StringStream("HasFeature=ClientDisplayFormat") == "OK") ? 1 : 0;
          }
        
        return s_hasFeatureClientDisplayFormat == 1;
        }
      catch
        {
        s_hasFeatureClientDisplayFormat = 0;
        return false;
        }
      }
    }
  private static int s_hasFeatureClientDisplayFormat = -1;
  public string GetClientDisplayFormat (int a_format, Func<ATTCallNumber, string> a_fallback = null)
    {
    try
      {
      if (a_format > 0)
        {
        string num = DoGetCallNumber (enumCallNumberFormat.CNFMT_CANONICAL, false, null, true, a_format);

        if (num != null)
          {
          return num;
          }
        }
      }
    catch
      {
      }
    
    if (a_fallback == null)
      {
      return null;
      }
    
    return a_fallback.Invoke(this);
    }

  public ATGuid CnoServiceGuid
    {
    get
      {
      // Empty when no Cno-Service is attached.
      return CnoService.CnoServiceGuid();
      }
    }
  public long CnoServiceKey
    {
    get
      {
      return CnoService.CnoServiceKey();
      }
    }

  public ATTCallNumber UpdateCnoService (CnoServiceClass a_cnoService)
    {
    return AutoUpdate (this, a_cnoService);
    }
  public ATTCallNumber UpdateCnoService (ATTCallNumber a_cnoService)
    {
    if (a_cnoService == null)
      {
      return this;
      }
    
    return AutoUpdate (this, a_cnoService.CnoService);
    }
  public ATTCallNumber UpdateCnoService (IATTLineBase a_line)
    {
    if (!(a_line is ILineConnection line))
      {
      return this;
      }
    
    return AutoUpdate (this, line.CnoService);
    }
  internal static ATTCallNumber AutoUpdate (ATTCallNumber a_number, CnoServiceClass a_cnoService)
    {
    // Nothing changes when the service is the same object or has the same Guid. a_cnoService must
    // not be null here when the number has a service, because its Guid is read.
    if ((a_number == null)
        || ((a_number.CnoService == a_cnoService)
            || ((a_number.CnoService != null) && (a_cnoService.CnoServiceGuid() == a_number.CnoServiceGuid))))
      {
      return a_number;
      }
    
    var result = a_number;

    // A read-only number is cloned before the service is swapped, and the clone is made read-only
    // again. The caller must use the returned instance.
    if (result.IsReadOnly)
      {
      result = result.Clone(false);
      }
    
    result.SetCnoService (a_cnoService, true);
    
    if (a_number.IsReadOnly)
      {
      result.IsReadOnly = true;
      }
    
    return result;
    }
  
  internal CnoServiceClass CnoService
    {
    get
      {
      return m_cnoService;
      }
    }
  private void SetCnoService (CnoServiceClass a_cnoService, bool a_updateData = true, bool a_throw = true)
    {
    if (IsReadOnly)
      {
      if (a_throw)
        {
        throw new InvalidOperationException ("access denied");
        }

      return;
      }
    
    // Before a Cno-Service is removed, all derived values are computed with it. With a_updateData
    // set, its default format and country code are saved so that formatting still works without
    // the service.
    if ((a_cnoService == null) && (CnoService != null))
      {
      // Vorher gab es schon einen Cno-Service, also noch alle Werte berechnen
      CalculateAll ();
      
      if (a_updateData)
        {
        // Letzte Einstellungen des Cno-Service als Backup merken
        m_cnoServiceFormat = CnoFormatDefault();

        // A country code that is not a 16-bit number is stored as 0, meaning unknown.
        if (!Int16.TryParse(CnoService.CountryCode, out m_cnoServiceCountryCode))
          {
          m_cnoServiceCountryCode = 0;
          }
        }
      }
    
    m_cnoService = a_cnoService;
    
    // Attaching a service discards the saved backup format and the stored format, because the
    // service's own defaults now apply.
    if (CnoService != null)
      {
      m_cnoServiceFormat = enumCallNumberFormat.CNFMT_UNKNOWN;
      m_cnoFormat = enumCallNumberFormat.CNFMT_UNKNOWN;
      
      if (a_updateData)
        {
        UpdateData();
        }
      }
    }

  internal static ATTCallNumber AutoUpdate (ATTCallNumber a_number, enumCallNumberFormat a_cnoFormat, bool a_cloneAndUpdateForSerialization = false)
    {
    if ((a_number == null)
        || (a_number == Empty)
        || ((a_number.CnoFormat == a_cnoFormat) && !a_cloneAndUpdateForSerialization))
      {
      return a_number;
      }
    
    var result = a_number;

    // For serialization export, the number is always cloned, converted to the target format,
    // stripped of its Cno-Service (keeping the backup format and country code) and frozen
    // read-only.
    if (result.IsReadOnly
        || a_cloneAndUpdateForSerialization)
      {
      result = a_number.Clone(false);
      }
    
    result.CnoFormat = a_cnoFormat;
    
    if (a_cloneAndUpdateForSerialization)
      {
      result.SetCnoService (null, true);
      result.IsReadOnly = true;
      }
    else if (a_number.IsReadOnly)
      {
      result.IsReadOnly = true;
      }
    
    return result;
    }
  public static ATTCallNumber ExportForSerialization (ATTCallNumber a_number, enumCallNumberFormat a_cnoFormat)
    {
    if (a_number == Empty)
      {
      return a_number;
      }
    
    return AutoUpdate (a_number, a_cnoFormat, true);
    }

  internal enumCallNumberFormat CnoFormat
    {
    get
      {
      return m_cnoFormat;
      }
    private set
      {
      if (IsReadOnly)
        {
        throw new InvalidOperationException ("access denied");
        }

      if (value == m_cnoFormat)
        {
        return;
        }
        
      // A failed conversion leaves both the number and the format unchanged.
      try
        {
        m_number    = GetCallNumber (value);
        m_cnoFormat = value;
        }
      catch
        {
        }
      }
    }
  /// <summary>
  /// AUTO always maps to FMT_SN. With a service, LINE and other types use its defaults. Without
  /// one, the fallback applies only when the requested type equals the stored type: a non-NONE
  /// fallback wins, else the saved service format. Any other type gives FMT_SN.
  /// </summary>
  internal enumCallNumberFormat CnoFormatDefault (enumCallNumbers? a_overrideType = null, enumCallNumberFormat? a_fallbackForValidType = null)
    {
    var type = a_overrideType ?? m_cnoType;
    
    if (type == enumCallNumbers.CN_UNKNOWN)
      {
      return enumCallNumberFormat.CNFMT_CANONICAL;
      }
    
    if (CnoService != null)
      {
      if (type == enumCallNumbers.CN_LINE)
        {
        return CnoService.DefaultLineToDisplayFmt;
        }
      
      return CnoService.DefaultPhoneToDisplayFmt;
      }
    
    if (m_cnoType == type)
      {
      return (a_fallbackForValidType.HasValue && (a_fallbackForValidType.Value != enumCallNumberFormat.CNFMT_UNKNOWN)) ? a_fallbackForValidType.Value : m_cnoServiceFormat;
      }
    
    return enumCallNumberFormat.CNFMT_CANONICAL;
    }
  
  public enumCallNumbers CnoType
    {
    get
      {
      return m_cnoType;
      }
    }

  public bool IsEmpty
    {
    get 
      {
      return String.IsNullOrEmpty (m_number);
      }
    }
  public bool IsExternal
    {
    get
      {
      return !IsInternal;
      }
    }
  public bool IsTieLine
    {
    get
      {
      CalculateTie();
      return ((m_flags & Flags.Tie) != 0);
      }
    }
  public bool IsInternal
    {
    get
      {
      CalculateInternal();
      return ((m_flags & Flags.Internal) != 0);
      }
    }
  public bool IsLocal
    {
    get
      {
      CalculateLocNatInt();
      return ((m_flags & Flags.Local) != 0);
      }
    }
  public bool IsNational
    {
    get
      {
      CalculateLocNatInt();
      return ((m_flags & Flags.National) != 0);
      }
    }
  public bool IsInternational
    {
    get
      {
      CalculateLocNatInt();
      return( (m_flags & Flags.International) != 0);
      }
    }

  private static string GetCnoHash (ATTCallNumber a_hash, ATTCallNumber a_cnoService, IATTLineBase a_line, bool a_bDialable = false)
    {
    if (a_hash == null)
      {
      return String.Empty;
      }
    
    // When this number lacks a service but the other has one, this number's hash is computed with
    // the other's service, so both sides of a comparison use the same rules.
    if ((a_hash.CnoService != null) || (a_cnoService == null) || (a_cnoService.CnoService == null))
      {
      return a_hash.GetCnoHash(a_bDialable, a_line);
      }
    else
      {
      return GetCnoHash(a_hash.m_number, a_hash.m_hash, a_hash.m_hashDialable, a_cnoService.CnoService, a_line, a_bDialable, true);
      }
    }
  public string GetCnoHash (IATTLineBase a_line = null)
    {
    return GetCnoHash(false, a_line);
    }
  
  private void UpdateData()
    {
    // All cached hashes, flags and derived strings are invalidated. AutoHash is set only when
    // there is no service or no number, so that simple hashes are cached later.
    lock (m_lockCalculate)
      {
      if (m_number == null)
        {
        m_number = String.Empty;
        }

      m_calculatedProperties = CalculatedProperties.None;
      
      if ((CnoService == null) || (m_number.Length == 0))
        {
        m_flags = Flags.AutoHash;
        }
      else
        {
        m_flags = Flags.Empty;
        }

      m_hash                  = String.Empty;
      m_hashDialable          = String.Empty;
      m_mobile                = String.Empty;
      m_displayNumberInternal = String.Empty;
      }
    }
  
  /// <summary>
  /// Hashes are computed lazily under the lock. The uncached call that follows adds the simple
  /// fallback hash when the service gives none.
  /// </summary>
  public string GetCnoHash (bool a_bDialable, IATTLineBase a_line = null)
    {
    lock (m_lockCalculate)
      {
      if (a_bDialable)
        {
        if ((m_calculatedProperties & CalculatedProperties.HashDialable) == 0)
          {
          m_hashDialable = GetCnoHash (m_number, null, null, CnoService, null, true, false);

          m_calculatedProperties |= CalculatedProperties.HashDialable;
          }
        }
      else
        {
        if ((m_calculatedProperties & CalculatedProperties.Hash) == 0)
          {
          m_hash = GetCnoHash (m_number, null, null, CnoService, a_line, false, false);

          m_calculatedProperties |= CalculatedProperties.Hash;
          }
        }
      }

    // Cache für String-Comparer
    string result = GetCnoHash(m_number, m_hash, m_hashDialable, CnoService, a_line, a_bDialable, true);

    // Under AutoHash, a fallback hash is cached only when a service exists or the number starts
    // with "+". This avoids caching a weak local-only hash.
    if ((m_flags & Flags.AutoHash) != 0)
      {
      // Für spätere Berechnungen merken, damit der Aufwand minimiert wird.
      if ((CnoService != null) || IsStrongSimpleHash(m_number))
        {
        if (a_bDialable)
          {
          if (String.IsNullOrEmpty(m_hashDialable))
            {
            m_hashDialable = result;
            }
          }
        else
          {
          if (String.IsNullOrEmpty(m_hash))
            {
            m_hash = result;
            }
          }
        }
      }
    
    return result;
    }

  private static bool IsStrongSimpleHash (string a_number)
    {
    if (String.IsNullOrWhiteSpace(a_number))
      {
      return false;
      }
    
    return a_number.TrimStart().StartsWith("+");
    }
  
  /// <summary>
  /// Order: cached hash, then service conversion (the service may be taken from the line), then, if
  /// a_bSimpleHash is set, digits-only stripping via the raw service, and finally the number
  /// itself. Example: "+49 (361) 12" gives dialable "004936112" and hash "4936112".
  /// </summary>
  private static string GetCnoHash (string a_number, string a_hash, string a_hashDialable, CnoServiceClass a_cnoSrv, IATTLineBase a_line, bool a_bDialable, bool a_bSimpleHash = true)
    {
    if (String.IsNullOrEmpty(a_number))
      {
      return String.Empty;
      }
    
    if (a_bDialable)
      {
      if (!String.IsNullOrEmpty(a_hashDialable))
        {
        return a_hashDialable;
        }
      }
    else
      {
      if (!String.IsNullOrEmpty(a_hash))
        {
        return a_hash;
        }
      }
    
    // Versuch der Anlagen-Cno-Service zu berechnen
    try
      {
      if (a_cnoSrv == null)
        {
        if (a_line is ILineConnection line)
          {
          a_cnoSrv = line.CnoService;
          }
        }

      if (a_cnoSrv != null)
        {
        if (a_bDialable)
          {
          string foo;
          
          a_cnoSrv.DisplayToDialable(a_number, false, out foo, out a_hashDialable);
          if (!String.IsNullOrEmpty(a_hashDialable))
            {
            return a_hashDialable;
            }
          }
        else
          {
          a_hash = a_cnoSrv.DisplayToHashCode (a_number);
          if (!String.IsNullOrEmpty(a_hash))
            {
            return a_hash;
            }
          }
        }
      }
    catch
      {
      }
    
    if (!a_bSimpleHash)
      {
      return String.Empty;
      }

    
    // Versuch der Backup-Hash-Funktion ohne Anlagen-Cno-Service (da grundlegende Backup-DLLs fehlen und
    // daher das Objekt nicht erzeugt werden konnte.
    try
      {
      var srv = Services.CnoServiceRaw;
      if (srv != null)
        {
        // '+' becomes "00" before stripping everything but digits, '*' and '#'.
        string num = a_number.Replace ("+", "00");
        srv.StripNumber ("0123456789*#", false, ref num);

        if (a_bDialable)
          {
          return num;
          }
        else
          {
          return num.TrimStart ('0');
          }
        }
      }
    catch
      {
      }
    
    return a_number;
    }

  /// <summary>
  /// Wird intern für die Konvertierung innerhalb von Datenbanken verwendet.
  /// </summary>
  internal string GetCnoServiceNumberHash ()
    {
    return String.Format ("{0}|{1}", GetCallNumber(), GetCnoHash());
    }
  /// <summary>
  /// Wird intern für die Konvertierung innerhalb von Datenbanken verwendet.
  /// </summary>
  public string GetCnoAndFormatHash()
    {
    return String.Format ("{0}|{1}|{2}", GetCallNumber(), GetCnoHash(), CnoServiceKey);
    }
  
  /// <summary>
  /// Liefert den Hash eines CallNumber-Objekts.
  /// </summary>
  public override int GetHashCode()
    {
    // Equal numbers yield equal hashes only as long as their Cno hashes are computed the same way,
    // so changing a service can change the hash code of an instance stored in a dictionary.
    return GetCnoHash().GetHashCode();
    }

  /// <summary>
  /// Prüft, ob das Objekt einen gültigen Hash-Code besitzt.
  /// </summary>
  public bool HasValidHashCode
    {
    get 
      {
      // Without a valid service, the hash counts as valid only if it equals the cached hash.
      return HasValidCnoService || String.Equals(GetCnoHash(), m_hash);
      }
    }

  /// <summary>
  /// Vergleicht die Rufnummern von Objekten.
  /// </summary>
  public bool Compare (ATTCallNumber a_number, bool a_bCompareEnd = false, IATTLineBase a_line = null)
    {
    if (a_number is null)
      {
      return false;
      }
    
    if (ReferenceEquals(a_number, this))
      {
      return true;
      }

    if (a_bCompareEnd)
      {
      return CompareEnd (a_number, null);
      }
    
    return (GetCnoHash(this, a_number, a_line, false) == GetCnoHash(a_number, this, a_line, false));
    }
  /// <summary>
  /// Vergleicht die Rufnummern von Objekten.
  /// </summary>
  public bool Compare (string a_number, bool a_bCompareEnd = false, IATTLineBase a_line = null)
    {
    if (a_number == null)
      {
      return false;
      }
    
    if (a_bCompareEnd)
      {
      return CompareEnd (a_number);
      }
    
    return (GetCnoHash(a_line) == GetCnoHash(a_number, null, null, CnoService, a_line, false, true));
    }
  /// <summary>
  /// Vergleicht die Rufnummern von Objekten.
  /// </summary>
  public bool CompareEnd (ATTCallNumber a_number, IATTLineBase a_line = null)
    {
    if (a_number is null)
      {
      return false;
      }

    if (ReferenceEquals(a_number, this))
      {
      return true;
      }

    return CompareEnd(GetCnoHash(this, a_number, a_line, false), GetCnoHash(a_number, this, a_line, false));
    }
  /// <summary>
  /// Vergleicht die Rufnummern von Objekten.
  /// </summary>
  public bool CompareEnd (string a_number, IATTLineBase a_line = null)
    {
    if (a_number == null)
      {
      return false;
      }
    
    return CompareEnd(GetCnoHash(a_line), GetCnoHash(a_number, null, null, CnoService, a_line, false, true));
    }
  /// <summary>
  /// Compares both ends of Telephone numbers.
  /// </summary>
  private static bool CompareEnd (string hashA, string hashB)
    {
    if (hashB == null)
      {
      return false;
      }
    
    // Equal lengths need exact equality. Otherwise the shorter hash must be a suffix of the longer
    // one; for example "1234567" matches "493611234567". An empty hash never matches a non-empty
    // one.
    if (hashA.Length == hashB.Length)
      {
      return hashA == hashB;
      }
    
    if ((hashA.Length == 0) || (hashB.Length == 0))
      {
      return false;
      }

    if (hashA.Length > hashB.Length)
      {
      return hashA.EndsWith(hashB);
      }
    else
      {
      return hashB.EndsWith(hashA);
      }
    }

  /// <summary>
  /// Vergleicht die Rufnummern von Objekten.
  /// </summary>
  public bool Equals (ATTCallNumber a_other)
    {
    return Equals(a_other, null);
    }
  /// <summary>
  /// Vergleicht die Rufnummern von Objekten.
  /// </summary>
  public override bool Equals (object a_other)
    {
    return Equals(a_other, null);
    }
  /// <summary>
  /// Vergleicht die Rufnummern von Objekten.
  /// </summary>
  public bool Equals (object a_other, IATTLineBase a_line)
    {
    if (a_other == null)
      {
      return false;
      }

    if (ReferenceEquals(a_other, this))
      {
      return true;
      }
    
    // A string is compared by hashing it with this number's service.
    var other = a_other as ATTCallNumber;
    if (other is null)
      {
      // Wir konnten vielleicht in ein direktes Objekt konvertieren...
      if (!(a_other is string number))
        {
        return false;
        }
      
      string hash1 = GetCnoHash(a_line);
      string hash2 = GetCnoHash(number, null, null, CnoService, a_line, false, true);
      return string.Equals(hash1, hash2);
      }
    
    string hashA = GetCnoHash(this, other, a_line, false);
    string hashB = GetCnoHash(other, this, a_line, false);
    return string.Equals(hashA, hashB);
    }
  /// <summary>
  /// Vergleicht die Rufnummern von Objekten.
  /// </summary>
  public static bool operator == (ATTCallNumber a_numberA, ATTCallNumber a_numberB)
    {
    if (a_numberA is null)
      {
      return (a_numberB is null);
      }
    
    return a_numberA.Equals(a_numberB);
    }
  /// <summary>
  /// Vergleicht die Rufnummern von Objekten.
  /// </summary>
  public static bool operator != (ATTCallNumber a_numberA, ATTCallNumber a_numberB)
    {
    if (a_numberA is null)
      {
      return !(a_numberB is null);
      }
    
    return !a_numberA.Equals(a_numberB);
    }
  
  /// <summary>
  /// Liefert die Rufnummer im aktuellen Format der Anlage.
  /// </summary>
  public override string ToString()
    {
    try
      {
      return GetCallNumber ();
      }
    catch
      {
      }

    if (m_number != null)
      {
      return m_number;
      }
    else
      {
      return String.Empty;
      }
    }


  /// <summary>
  /// Vergleicht die Rufnummern von Objekten.
  /// </summary>
  public int CompareTo (object a_other)
    {
    if (a_other == null)
      {
      return 1;
      }
    
    var other = a_other as ATTCallNumber;
    if (other is null)
      {
      if (!(a_other is string number))
        {
        throw new ArgumentNullException("a_other", "ATTCallNumber.CompareTo");
        }

      // A string operand is wrapped with this number's service before hashing. Any other type
      // throws.
      other = new ATTCallNumber(number, CnoService);
      }

    return GetCnoHash().CompareTo(other.GetCnoHash());
    }

  /// <summary>
  /// Erstellt eine Kopie der Instanz.
  /// </summary>
  object ICloneable.Clone ()
    {
    return MemberwiseClone ();
    }
  /// <summary>
  /// Erstellt eine Kopie der Instanz.
  /// </summary>
  public ATTCallNumber Clone (bool a_readonly = false)
    {
    // The copy is shallow: the service, lock object and cached strings are shared with the
    // original.
    ATTCallNumber nr = (this as ICloneable).Clone() as ATTCallNumber;

    nr.IsReadOnly = a_readonly;

    return nr;
    }

  private static PhoneNumbers.Locale GoogleLocale ()
    {
    switch (Atlas.Resource.ATResourceServices.CurrentResourceCultureInfo.TwoLetterISOLanguageName)
      {
      case "de": return PhoneNumbers.Locale.German;
      case "fr": return PhoneNumbers.Locale.French;
      case "it": return PhoneNumbers.Locale.Italian;
      default: return PhoneNumbers.Locale.English;
      }
    }
  private static Tuple<PhoneNumbers.PhoneNumber, string> GoogleNumber (string a_number, int a_countryCode)
    {
    string region = null;
    
    try
      {
      if (String.IsNullOrWhiteSpace(a_number))
        {
        return null;
        }
      
      var gis = PhoneNumbers.PhoneNumberUtil.GetInstance();
      // A country code resolves the parse region. A "00" prefix is rewritten to "+" only when no
      // region is known. Without either, the region comes from the Windows user location, then
      // from the current culture region.
      if (a_countryCode != 0)
        {
        // Region aus dem Ländercode
        region = gis.GetRegionCodeForCountryCode(a_countryCode);
        }

      if ((region == null) && a_number.StartsWith("00"))
        {
        // Kompatibilität: 00-Präfix als internationale Vorwahl behandeln
        a_number = "+" + a_number.Substring(2);
        }

      if (String.IsNullOrEmpty(region))
        {
        // Default-Region:  immer die aktuelle zum Parsen verwenden!!!
        RegionInfo reg = GeoTools.CurrentRegionFromLocation;

        if (reg == null)
          {
          reg = RegionInfo.CurrentRegion;
          }

        region = reg.TwoLetterISORegionName.ToUpperInvariant();
        }

      // Only numbers the library considers valid are returned. Parse failures are logged and give
      // null, and the region used for parsing is returned alongside the number.
      var number = gis.Parse(a_number, region);
      if (gis.IsValidNumber(number))
        {
        return Tuple.Create (number, region);
        }
      }
    catch (Exception ex)
      {
      ATLogFactory.Default.ERROR ("Failed: number={0}, region={1}, countryCode={2}, {3}", new object[] { a_number, region, a_countryCode, ex });
      }
    
    return null;
    }
  private static Tuple<Tuple<PhoneNumbers.PhoneNumber, string>, Tuple<ATTCallNumberLocationFlags, string, string>> GoogleNumberWithLocationInfo (string a_number, int a_countryCode)
    {
    Tuple<PhoneNumbers.PhoneNumber, string> number = null;
    
    try
      {
      number = GoogleNumber (a_number, a_countryCode);
      if (number == null)
        {
        return null;
        }
      
      var gil = PhoneNumbers.PhoneNumberOfflineGeocoder.GetInstance();
      string desc = gil.GetDescriptionForNumber(number.Item1, GoogleLocale());
      if (!String.IsNullOrEmpty(desc))
        {
        var gis = PhoneNumbers.PhoneNumberUtil.GetInstance();
        
        string            region = gis.GetRegionCodeForNumber(number.Item1);
        RegionInfo        info   = null;
        try
          {
          // An unknown region code leaves info null, and the native country name in the result is
          // then null.
          info = new RegionInfo(region.ToLower());
          }
        catch
          {
          }

        ATTCallNumberLocationFlags flags = ATTCallNumberLocationFlags.Unknown;
        switch (gis.GetNumberType(number.Item1))
          {
          case PhoneNumbers.PhoneNumberType.FIXED_LINE:
            flags |= ATTCallNumberLocationFlags.Fixed;
            break;
          case PhoneNumbers.PhoneNumberType.MOBILE:
            flags |= ATTCallNumberLocationFlags.Mobile;
            break;
          }

        // CurrentCountry is set when the number's own region equals the region used to parse it.
        if (string.Equals(region, number.Item2))
          {
          flags |= ATTCallNumberLocationFlags.CurrentCountry;
          }
        
        var tup = Tuple.Create (flags, info?.NativeName, desc);
        
        return Tuple.Create (number, tup);
        }
      }
    catch (Exception ex)
      {
      ATLogFactory.Default.ERROR (ex);
      }

    // When parsing worked but no description was found, the parsed number is returned with null
    // location info. LocationInfo then yields null.
    if (number != null)
      {
      return Tuple.Create (number, (Tuple<ATTCallNumberLocationFlags, string, string>)null);
      }
    
    return null;
    }
  /// <summary>
  /// Returns (formatted, true) on success, or (input, false) when the library cannot or should not
  /// format. No exception escapes; errors are logged.
  /// </summary>
  private static Tuple<string, bool> GoogleFormat (string a_number, enumCallNumberFormat a_format, CnoServiceClass a_cnoSrv, bool a_alreadyCanonical, int a_countryCode)
    {
    try
      {
      if (String.IsNullOrWhiteSpace(a_number))
        {
        return Tuple.Create(a_number, false);
        }
      
      // Display-type requests are always formatted nationally by the library. Any other format
      // without FMT_FORMAT is refused and returned unchanged.
      switch (a_format)
        {
        case enumCallNumberFormat.CNFMT_UNKNOWN:
        case enumCallNumberFormat.CNFMT_CANONICAL:
        case enumCallNumberFormat.CNFMT_DISPLAY:
          // Immer national formatiert
          a_format = enumCallNumberFormat.CNFMT_NATIONAL | enumCallNumberFormat.CNFMT_DISPLAY;
          break;
        }
      if ((a_format & enumCallNumberFormat.CNFMT_DISPLAY) == 0)
        {
        return Tuple.Create(a_number, false);
        }
      
      string num = a_number;
      
      // If the number is not yet canonical, the Cno-Service formatting is tried first. An empty
      // answer aborts formatting and returns the input with failure.
      if (!a_alreadyCanonical && (a_cnoSrv != null))
        {
        // Schauen ob Nummer nun schon Canonisch (fertig Strukturiert). CNO-Service kann nun mehr Features
        num = a_cnoSrv.DisplayToDisplayFmt(a_number, enumCallNumberFormat.CNFMT_DISPLAY);
        if (String.IsNullOrWhiteSpace(num))
          {
          return Tuple.Create (a_number, false);
          }
        }

      // Only numbers beginning with "0" or "+" are handed to the library. Numbers containing '*'
      // or '#' (service codes) are always left as they are.
      if (   (!a_number.StartsWith("0")
              && !a_number.StartsWith("+"))
          || (a_number.IndexOfAny(m_noGoogleFormat) >= 0))
        {
        return Tuple.Create(a_number, false);
        }
      
      // A country code of 0 means "unknown". In that case it falls back to the Cno-Service
      // configuration, and Convert.ToInt32 throws on a non-numeric code, which ends in the outer
      // catch.
      if ((a_countryCode == 0) && (a_cnoSrv != null))
        {
        // Wird ein Landescode benötigt, nutzen wird den, aus der CNO-Konfiguration (besser als nichts)
        a_countryCode = Convert.ToInt32 (a_cnoSrv.CountryCode);
        }

      var number = GoogleNumber (num, a_countryCode);
      if (number == null)
        {
        return Tuple.Create(a_number, false);
        }

      var gis = PhoneNumbers.PhoneNumberUtil.GetInstance();
      
      var region = new Lazy<string>(() => { return gis.GetRegionCodeForNumber(number.Item1); });
      
      var fmt    = PhoneNumbers.PhoneNumberFormat.INTERNATIONAL;
      
      // National format is chosen only when FMT_NAT is requested and the number belongs to the
      // region it was parsed with. Foreign numbers stay international even when national is
      // requested.
      if(((a_format & enumCallNumberFormat.CNFMT_NATIONAL) != 0)
          && String.Equals(region.Value, number.Item2))
        {
        fmt = PhoneNumbers.PhoneNumberFormat.NATIONAL;
        }

      string result;
      
      if (fmt == PhoneNumbers.PhoneNumberFormat.INTERNATIONAL)
        {
        // Format for mobile dialing as if calling from another region, so the library emits the
        // international form. When the number's region matches the parse region, "DE" is used as
        // the calling region, and "CH" if that region is itself "DE". Otherwise the parse region
        // is passed.
        result = gis.FormatNumberForMobileDialing(number.Item1, number.Item2 == region.Value ? (number.Item2 == "DE" ? "CH" : "DE") : number.Item2, true);
        }
      else
        {
        result = gis.Format (number.Item1, fmt);
        }

      // Nach dem Update 2017-03 wird von Google die Vorwahl immer von der Hauptnummer getrennt - außer aus Deutschland. Firmen wollen aber Leerzeichen.
      if (String.Equals("DE", number.Item2))
        {
        if (String.Equals("DE", region.Value))
          {
          result = result.Replace('/',' ');
          }
        }
      
      // Branch Extension kennzeichnen
      try
        {
        // For internal numbers, the extension part found by DisplayToSearch is split off with a
        // hyphen. This happens only if the extension is no longer than InternalCnoLength and the
        // formatted text ends with it. Example: "+49 361 1234567" with extension "67" and length 2
        // gives "+49 361 12345-67".
        if ((a_cnoSrv != null) && !a_cnoSrv.IsExternal(a_number))
          {
          string ext = a_cnoSrv.DisplayToSearch (result);
          if (!String.IsNullOrEmpty(ext) && (ext.Length <= a_cnoSrv.InternalCnoLength))
            {
            if (result.EndsWith(ext))
              {
              // Branch Extension abtrennen
              result = result.Insert (result.Length - ext.Length, "-");
              }
            }
          }
        }
      catch
        {
        }

      return Tuple.Create(result, true);
      }
    catch (System.Exception ex)
      {
      ATLogFactory.Default.ERROR (ex);
      }
        
    return Tuple.Create (a_number, false);
    }

  
  public static class GeoTools
    {
    private enum GEOCLASS
      {
      Nation = 16,
      Region = 14
      }
    private enum SYSGEOTYPE
      {
      GEO_NATION = 0x0001,
      GEO_LATITUDE,
      GEO_LONGITUDE,
      GEO_ISO2,
      GEO_ISO3,
      GEO_RFC1766,
      GEO_LCID,
      GEO_FRIENDLYNAME,
      GEO_OFFICIALNAME,
      GEO_TIMEZONES,
      GEO_OFFICIALLANGUAGES,
      }

    private static System.Globalization.RegionInfo m_cacheRegion = null;
    private static bool                            m_initRegion  = true;

    [System.Runtime.InteropServices.DllImport ("kernel32.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode, SetLastError=true)]
    private static extern int GetUserGeoID (ATTCallNumber.GeoTools.GEOCLASS GeoClass);
    [System.Runtime.InteropServices.DllImport ("kernel32.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode, SetLastError=true)]
    private static extern int GetGeoInfo (int Location, ATTCallNumber.GeoTools.SYSGEOTYPE GeoType, System.Text.StringBuilder GeoData, int Length, ushort LangID);
    public static System.Globalization.RegionInfo CurrentRegionFromLocation
      {
      get
        {
        // The location lookup runs only once per process, because the finally clause clears
        // m_initRegion even on failure. Every later call returns the cached region, which may be
        // null.
        if (m_initRegion)
          {
          try
            {
            int id = GetUserGeoID (ATTCallNumber.GeoTools.GEOCLASS.Nation);
            // A negative geo id, or an ISO2 answer shorter than two characters, gives null without
            // caching anything.
            if (id < 0)
              {
              return null;
              }

            System.Text.StringBuilder b = new System.Text.StringBuilder (256);
            int size = GetGeoInfo (id, SYSGEOTYPE.GEO_ISO2, b, 256, 0);
            if (size < 2)
              {
              return null;
              }

            var reg = new RegionInfo (b.ToString());
              
            m_cacheRegion = reg;
            
            return reg;
            }
          catch
            {
            }
          finally
            {
            m_initRegion = false;
            }
          }

        return m_cacheRegion;
        }
      }
    }
    
  /// <summary>
  /// Calculates flags and hashes.
  /// </summary>
  private void CalculateTie()
    {
    lock (m_lockCalculate)
      {
      if ((m_calculatedProperties & CalculatedProperties.FlagTie) == 0)
        {
        try
          {
          if ((CnoService != null) && CnoService.IsTie(m_number))
            {
            m_flags |= Flags.Tie;
            }
          }
        catch
          {
          }

        m_calculatedProperties |= CalculatedProperties.FlagTie;
        }
      }
    }
  /// <summary>
  /// Calculates flags and hashes.
  /// </summary>
  private void CalculateInternal()
    {
    lock (m_lockCalculate)
      {
      if ((m_calculatedProperties & CalculatedProperties.FlagInternal) == 0)
        {
        try
          {
          if ((CnoService != null) && !CnoService.IsExternal(m_number))
            {
            m_flags |= Flags.Internal;
            }
          }
        catch
          {
          }

        m_calculatedProperties |= CalculatedProperties.FlagInternal;
        }
      }
    }
  /// <summary>
  /// Calculates flags and hashes.
  /// </summary>
  private void CalculateLocNatInt()
    {
    lock (m_lockCalculate)
      {
      if ((m_calculatedProperties & CalculatedProperties.FlagLocNatInt) == 0)
        {
        if (CnoService != null)
          {
          // Classification uses the dialable hash. Internal and tie-line numbers are never local,
          // national or international. Local requires a number longer than the internal length.
          string number = GetCnoHash (true);
          if ((number.Length > 0) && !IsInternal && !IsTieLine)
            {
            if ((CnoService.InternationalDialPrefix.Length > 0) && number.StartsWith(CnoService.InternationalDialPrefix))
              {
              m_flags |= Flags.International;
              }
            else if ((CnoService.LongDistanceDialPrefix.Length > 0) && number.StartsWith(CnoService.LongDistanceDialPrefix))
              {
              m_flags |= Flags.National;
              }
            else if (number.Length > CnoService.InternalCnoLength)
              {
              m_flags |= Flags.Local;
              }
            }
          }
        
        m_calculatedProperties |= CalculatedProperties.FlagLocNatInt;
        }
      }
    }
  
  /// <summary>
  /// Calculates flags and hashes.
  /// </summary>
  private void CalculateAll ()
    {
    lock (m_lockCalculate)
      {
      GetCnoHash(false);
      GetCnoHash(true);
      CalculateInternal();
      CalculateTie();
      CalculateLocNatInt();
      CalculateMobile ();
      CalculateDisplayNumberInternal ();
      }
    }
  /// <summary>
  /// The E.164 form is computed at most once per data update. It stays empty without a service or
  /// with the internal prefix, and the return value reports whether one exists.
  /// </summary>
  private bool CalculateMobile ()
    {
    lock (m_lockCalculate)
      {
      if ((m_calculatedProperties & CalculatedProperties.Mobile) == 0)
        {
        if (   (CnoService != null) 
            && !HasInternalDialPrefix)
          {
          try
            {
            m_mobile = CnoService.DisplayToDisplayFmt (m_number, enumCallNumberFormat.CNFMT_INTERNATIONAL_FLAT);
            }
          catch
            {
            // unresolveable
            m_mobile = String.Empty;
            }
          }
        else
          {
          m_mobile = String.Empty;
          }

        m_calculatedProperties |= CalculatedProperties.Mobile;
        }
      
      return (!String.IsNullOrEmpty(m_mobile));
      }
    }
  private bool CalculateDisplayNumberInternal ()
    {
    lock (m_lockCalculate)
      {
      if ((m_calculatedProperties & CalculatedProperties.DisplayNumberInternal) == 0)
        {
        if (   (CnoService != null) 
            && !HasInternalDialPrefix)
          {
          try
            {
            if (IsInternal)
              {
              m_displayNumberInternal = CnoService.DisplayToDisplayFmt (m_number, enumCallNumberFormat.CNFMT_CANONICAL);
              }
            else if (IsTieLine)
              {
              CnoService.DisplayToDialable(m_number, false, out String foo, out m_displayNumberInternal);
              // A tie-line dial string that begins with "0" is discarded and is not used as the
              // internal display.
              if (m_displayNumberInternal.StartsWith("0"))
                {
                // Tie-Line-Dial Prefix folgt immer, wenn die eigene Nummer nicht gewählt werden muss.
                m_displayNumberInternal = String.Empty;
                }
              }
            else
              {
              m_displayNumberInternal = String.Empty;
              }
            }
          catch
            {
            // unresolveable
            m_displayNumberInternal = String.Empty;
            }
          }
        else
          {
          m_displayNumberInternal = String.Empty;
          }

        m_calculatedProperties |= CalculatedProperties.DisplayNumberInternal;
        }
      
      return (!String.IsNullOrEmpty(m_displayNumberInternal));
      }
    }

  /// <summary>
  /// Guards every lazy calculation, because derived values may be requested from several threads.
  /// </summary>
  private readonly object m_lockCalculate = new Object(); // Lock for internal calculations and lazy loaded values
  
  private static readonly char[] m_noGoogleFormat = new char[]{ '*', '#' };
  
  // serialized
  private CnoServiceClass             m_cnoService;             // CNO            - NOT SERIALIZED (ONLY LATER FMT)
  private string                      m_number;                 // serialized     - IMPORTANT
  private string                      m_hash;                   // serialized (V2)
  private string                      m_hashDialable;           // serialized (V2)
  private string                      m_mobile;                 // serialized (V3)
  private string                      m_displayNumberInternal;  // serialized (V4)
  private Flags                       m_flags;                  // serialized (V2)
  private enumCallNumberFormat        m_cnoFormat;              // serialized (V2)
  private enumCallNumberFormat        m_cnoServiceFormat;       // serialized (V5)
  private short                       m_cnoServiceCountryCode;  // serialized (V5)
  private enumCallNumbers             m_cnoType;                // serialized (V2)

  
  private enum Flags : int
    {
    Empty      = 0,
    
    Internal   = 1,
    Tie        = 2,
    
    Local      = 4,
    National   = 8,
    International = 16,
    
    AutoHash = 32,
    }

  [System.Flags]
  private  enum CalculatedProperties : uint
    {
    None              = 0,

    Hash              = 0x00000001,
    HashDialable      = 0x00000002,
    
    Mobile            = 0x00000004,
  
    FlagInternal      = 0x00000008,
    FlagTie           = 0x00000010,
    FlagLocNatInt     = 0x00000020,
    
    DisplayNumberInternal   = 0x00000040,
    
    All               = 0x0000007F
    }

  private CalculatedProperties        m_calculatedProperties = CalculatedProperties.None;

  private const byte                  m_streamVersion = 5;
  }
}
