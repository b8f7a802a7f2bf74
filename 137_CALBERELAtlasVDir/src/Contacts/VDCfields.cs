/*
 * Defines contact field types whose value is a parsed ATUri and which keep a second copy,
 * GenericValue, in step with it, along with a name-keyed converter, two comparers and a static
 * registry of all known field names. A typed field such as e-mail or SIP first runs the plain URI
 * constructor without parsing, then calls VerifyAndParseData. That call blanks GenericValue when
 * the current URI has the wrong scheme kind, and parses the raw text when no usable URI is present
 * yet. Each later DoAssignData repeats that check. VDCFields builds its lookup tables once from
 * the default schema, and the converter's static constructor reads VDCFields' name lists, so
 * touching the converter initializes VDCFields first.
 */
using CALBEREL.Atlas.Log;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using Res = CALBEREL.Atlas.VDir.VDirCltResX;

namespace CALBEREL.Atlas.VDir.Contacts
{
  /// <summary>
  /// Base for URI-valued fields. It registers the URI comparer as an extension and maintains the
  /// rule that GenericValue is never left null after construction: it holds either Value or
  /// ATUri.Empty.
  /// </summary>
  [DataContract]
  public class VDCFieldUri : VDCField<ATUri>
  {
    /// <summary>
    /// VerifyGenericData runs after the base constructor so that GenericValue reflects whatever the
    /// base made of the raw value, with ATUri.Empty standing in when that was nothing.
    /// </summary>
    public VDCFieldUri(string a_name, string a_rawvalue = null)
    : base(a_name, a_rawvalue)
    {
      Extensions.Add(VDCFieldComparerUri.Instance);
      VerifyGenericData();
    }

    /// <summary>
    /// The typed subclasses call this constructor with a_tryParse false, so that only their
    /// scheme-restricted parse runs and not an unrestricted one here.
    /// </summary>
    public VDCFieldUri(string a_name, string a_rawvalue, ATUri a_value, bool a_tryParse = true)
      : base(a_name, a_rawvalue, a_value, a_tryParse)
    {
      Extensions.Add(VDCFieldComparerUri.Instance);
      VerifyGenericData();
    }

    /// <summary>
    /// The field is built with a null raw value so nothing is parsed during construction. The
    /// four-argument DoAssignData then parses with no comparer, and its result is returned. a_field
    /// is set even when parsing fails, with GenericValue resynced afterwards.
    /// </summary>
    public static bool TryParse(string a_name, string a_rawvalue, out VDCFieldUri a_field)
    {
      a_field = new VDCFieldUri(a_name, null);
      var ret = a_field.DoAssignData(a_rawvalue, null, true, null);
      a_field.VerifyGenericData();
      return ret;
    }

    protected void VerifyGenericData()
    {
      if (Value == null)
      {
        GenericValue = ATUri.Empty;
        return;
      }
      GenericValue = Value;
    }

    /// <summary>
    /// Works in two steps. First, if Value is a valid URI of another scheme kind, only GenericValue
    /// is blanked and true is reported. For example, a tel URI checked against Mailto gives
    /// GenericValue = ATUri.Empty, while Value itself is left unchanged. Second, the raw text is
    /// parsed as a_kind, but only if parsing is requested, the raw text is not blank and Value is
    /// not already a valid non-empty URI. A success is assigned with parsing off.
    /// </summary>
    protected bool VerifyAndParseData(string a_rawvalue, bool a_tryParse, IVDCFieldComparer a_comparer, ATUri.UriKind a_kind)
    {
      var res = false;
      if (ATUri.IsUriValid(Value) && Value.SchemeKind != a_kind)
      {
        GenericValue = ATUri.Empty;
        res = true;
      }

      if (a_tryParse &&
          !string.IsNullOrWhiteSpace(a_rawvalue) &&
          !ATUri.IsUriValidAndNotEmpty(Value) &&
          ATUri.TryParse(a_rawvalue, a_kind, out var uri))
      {
        // |= keeps a true from the scheme check even when the assignment reports false.
        res |= DoAssignData(a_rawvalue, uri, false, a_comparer);
      }
      return res;
    }

    /// <summary>
    /// Same two steps as the single-kind overload, but any kind in a_kind is accepted. A null or
    /// zero-length array throws ArgumentNullException before anything is changed.
    /// </summary>
    protected bool VerifyAndParseData(string a_rawvalue, bool a_tryParse, IVDCFieldComparer a_comparer, ATUri.UriKind[] a_kind)
    {
      if (a_kind == null || a_kind.Length == 0) { throw new ArgumentNullException(nameof(a_kind)); }
      var res = false;
      if (ATUri.IsUriValid(Value) && !a_kind.Contains(Value.SchemeKind))
      {
        GenericValue = ATUri.Empty;
        res = true;
      }

      if (a_tryParse &&
          !string.IsNullOrWhiteSpace(a_rawvalue) &&
          !ATUri.IsUriValidAndNotEmpty(Value) &&
          ATUri.TryParse(a_rawvalue, false, a_kind) is Tuple<bool, ATUri> pres && pres.Item1
        ) { res |= DoAssignData(a_rawvalue, pres.Item2, false, a_comparer); }
      return res;
    }

    /// <summary>
    /// Mirrors a changed Value into GenericValue. A null Value is not handled here; DoAssignData
    /// resets GenericValue to ATUri.Empty in that case.
    /// </summary>
    protected override void OnChanged()
    {
      base.OnChanged();
      if (Value != null) { GenericValue = Value; }
    }

    /// <summary>
    /// Even when the base assignment reports no change, a null Value afterwards forces GenericValue
    /// to ATUri.Empty and makes the result true.
    /// </summary>
    protected override bool DoAssignData(string a_rawvalue, ATUri a_value, bool a_tryParse)
    {
      var res = base.DoAssignData(a_rawvalue, a_value, a_tryParse);
      if (Value == null)
      {
        // value is empty, generic value should be empty too
        GenericValue = ATUri.Empty;
        res = true;
      }
      return res;
    }

    /// <summary>
    /// The || short-circuits, so Value.IsEmpty is only read when the base reports the field as not
    /// empty.
    /// </summary>
    public override bool IsEmpty => (base.IsEmpty || Value.IsEmpty);

    /// <summary>
    /// Copies Name, RawValue and the already parsed Value with parsing off, so the copy does not
    /// reparse the raw text.
    /// </summary>
    public override VDCField Clone() => new VDCFieldUri(Name, RawValue, Value, false);
  }

  /// <summary>
  /// E-mail field restricted to ATUri.UriKind.Mailto. The base constructor runs without parsing,
  /// then VerifyAndParseData both drops a non-mailto GenericValue and parses the raw text as
  /// mailto.
  /// </summary>
  [DataContract]
  public class VDCFieldEMail : VDCFieldUri
  {
    public VDCFieldEMail(string a_name, string a_rawvalue = null)
      : base(a_name, a_rawvalue, null, false)
    {
      VerifyAndParseData(a_rawvalue, true, null, ATUri.UriKind.Mailto);
    }

    public VDCFieldEMail(string a_name, string a_rawvalue, ATUri a_value, bool a_tryParse = true)
      : base(a_name, a_rawvalue, a_value, false)
    {
      VerifyAndParseData(a_rawvalue, a_tryParse, null, ATUri.UriKind.Mailto);
    }

    /// <summary>
    /// a_field is always assigned. The return value is whatever the check-and-parse step reports,
    /// not whether a mailto URI was obtained.
    /// </summary>
    public static bool TryParse(string a_name, string a_rawvalue, out VDCFieldEMail a_field)
    {
      a_field = new VDCFieldEMail(a_name);
      return a_field.VerifyAndParseData(a_rawvalue, true, null, ATUri.UriKind.Mailto);
    }

    /// <summary>
    /// The single | is deliberate: unlike ||, it runs the scheme check even when the base
    /// assignment already returned true. The field's own comparer, from GetComparer, is passed on
    /// to the nested assignment.
    /// </summary>
    protected override bool DoAssignData(string a_rawvalue, ATUri a_value, bool a_tryParse)
    {
      return base.DoAssignData(a_rawvalue, a_value, a_tryParse) | VerifyAndParseData(a_rawvalue, a_tryParse, GetComparer(), ATUri.UriKind.Mailto);
    }
    public override VDCField Clone() => new VDCFieldEMail(Name, RawValue, Value, false);
  }

  /// <summary>
  /// Phone-number field following the same pattern as the e-mail field, restricted to
  /// ATUri.UriKind.Tel.
  /// </summary>
  [DataContract]
  public class VDCFieldCallNumber : VDCFieldUri
  {
    public VDCFieldCallNumber(string a_name, string a_rawvalue = null)
      : base(a_name, a_rawvalue, null, false)
    {
      VerifyAndParseData(a_rawvalue, true, null, ATUri.UriKind.Tel);
    }

    public VDCFieldCallNumber(string a_name, string a_rawvalue, ATUri a_value, bool a_tryParse = true)
      : base(a_name, a_rawvalue, a_value, false)
    {
      VerifyAndParseData(a_rawvalue, true, null, ATUri.UriKind.Tel);
    }

    public static bool TryParse(string a_name, string a_rawvalue, out VDCFieldCallNumber a_field)
    {
      a_field = new VDCFieldCallNumber(a_name);
      return a_field.VerifyAndParseData(a_rawvalue, true, null, ATUri.UriKind.Tel);
    }

    /// <summary>
    /// Both sides of | always run, so every assignment is rechecked against the Tel kind.
    /// </summary>
    protected override bool DoAssignData(string a_rawvalue, ATUri a_value, bool a_tryParse)
    {
      return base.DoAssignData(a_rawvalue, a_value, a_tryParse) | VerifyAndParseData(a_rawvalue, a_tryParse, GetComparer(), ATUri.UriKind.Tel);
    }

    public override VDCField Clone() => new VDCFieldCallNumber(Name, RawValue, Value, false);
  }

  /// <summary>
  /// Field restricted to ATUri.UriKind.UserGuid, built the same way as the other typed URI fields.
  /// </summary>
  [DataContract]
  public class VDCFieldUserGuid : VDCFieldUri
  {
    public VDCFieldUserGuid(string a_name, string a_rawvalue = null)
      : base(a_name, a_rawvalue, null, false)
    {
      VerifyAndParseData(a_rawvalue, true, null, ATUri.UriKind.UserGuid);
    }

    public VDCFieldUserGuid(string a_name, string a_rawvalue, ATUri a_value, bool a_tryParse = true)
      : base(a_name, a_rawvalue, a_value, false)
    {
      VerifyAndParseData(a_rawvalue, a_tryParse, null, ATUri.UriKind.UserGuid);
    }
    public static bool TryParse(string a_name, string a_rawvalue, out VDCFieldUserGuid a_field)
    {
      a_field = new VDCFieldUserGuid(a_name);
      return a_field.VerifyAndParseData(a_rawvalue, true, null, ATUri.UriKind.UserGuid);
    }

    /// <summary>
    /// Non-short-circuit | so that the UserGuid scheme check follows every base assignment.
    /// </summary>
    protected override bool DoAssignData(string a_rawvalue, ATUri a_value, bool a_tryParse)
    {
      return base.DoAssignData(a_rawvalue, a_value, a_tryParse) | VerifyAndParseData(a_rawvalue, a_tryParse, GetComparer(), ATUri.UriKind.UserGuid);
    }
    public override VDCField Clone() => new VDCFieldUserGuid(Name, RawValue, Value, false);
  }

  /// <summary>
  /// Field restricted to ATUri.UriKind.XMPP; construction, TryParse and assignment mirror the
  /// e-mail field.
  /// </summary>
  [DataContract]
  public class VDCFieldXmppAddress : VDCFieldUri
  {
    public VDCFieldXmppAddress(string a_name, string a_rawvalue = null)
      : base(a_name, a_rawvalue, null, false)
    {
      VerifyAndParseData(a_rawvalue, true, null, ATUri.UriKind.XMPP);
    }

    public VDCFieldXmppAddress(string a_name, string a_rawvalue, ATUri a_value, bool a_tryParse = true)
      : base(a_name, a_rawvalue, a_value, false)
    {
      VerifyAndParseData(a_rawvalue, a_tryParse, null, ATUri.UriKind.XMPP);
    }

    public static bool TryParse(string a_name, string a_rawvalue, out VDCFieldXmppAddress a_field)
    {
      a_field = new VDCFieldXmppAddress(a_name);
      return a_field.VerifyAndParseData(a_rawvalue, true, null, ATUri.UriKind.XMPP);
    }

    /// <summary>
    /// Both the base assignment and the XMPP check always run; the result is true if either reports
    /// true.
    /// </summary>
    protected override bool DoAssignData(string a_rawvalue, ATUri a_value, bool a_tryParse)
    {
      return base.DoAssignData(a_rawvalue, a_value, a_tryParse) | VerifyAndParseData(a_rawvalue, a_tryParse, GetComparer(), ATUri.UriKind.XMPP);
    }
    public override VDCField Clone() => new VDCFieldXmppAddress(Name, RawValue, Value, false);
  }

  /// <summary>
  /// SIP field that accepts two scheme kinds, so it uses the array overload of VerifyAndParseData
  /// with m_sipKinds.
  /// </summary>
  [DataContract]
  public class VDCFieldSipAddress : VDCFieldUri
  {
    public VDCFieldSipAddress(string a_name, string a_rawvalue = null)
      : base(a_name, a_rawvalue, null, false)
    {
      VerifyAndParseData(a_rawvalue, true, null, m_sipKinds);
    }

    public VDCFieldSipAddress(string a_name, string a_rawvalue, ATUri a_value, bool a_tryParse = true)
      : base(a_name, a_rawvalue, a_value, false)
    {
      VerifyAndParseData(a_rawvalue, a_tryParse, null, m_sipKinds);
    }

    public static bool TryParse(string a_name, string a_rawvalue, out VDCFieldSipAddress a_field)
    {
      a_field = new VDCFieldSipAddress(a_name);
      return a_field.VerifyAndParseData(a_rawvalue, true, null, m_sipKinds);
    }

    /// <summary>
    /// The array overload is used, so a Sip or a Sip_Secure value both survive the check.
    /// </summary>
    protected override bool DoAssignData(string a_rawvalue, ATUri a_value, bool a_tryParse)
    {
      return base.DoAssignData(a_rawvalue, a_value, a_tryParse) | VerifyAndParseData(a_rawvalue, a_tryParse, GetComparer(), m_sipKinds);
    }
    public override VDCField Clone() => new VDCFieldSipAddress(Name, RawValue, Value, false);

    /// <summary>
    /// Static readonly, so it is initialized before any constructor or TryParse of this class runs,
    /// and it is shared by all calls. Its non-empty length also satisfies the array overload's
    /// argument check.
    /// </summary>
    private static readonly ATUri.UriKind[] m_sipKinds = new[] { ATUri.UriKind.Sip, ATUri.UriKind.Sip_Secure };
  }

  /// <summary>
  /// Maps a field name to conversion functions between a raw string and a typed value, with one
  /// dictionary for each direction.
  /// </summary>
  internal static class VDCFieldTypeConverter
  {
    /// <summary>
    /// Each function returns a success flag together with its result; an unknown field name means
    /// no conversion at all.
    /// </summary>
    private static readonly Dictionary<string, Func<string, (bool, object)>> m_rawToVal;
    private static readonly Dictionary<string, Func<object, (bool, string)>> m_valToRaw;

    /// <summary>
    /// Runs once. Reading VDCFields.EMailFieldNames and CallNumberFieldNames below triggers
    /// VDCFields' own static constructor first.
    /// </summary>
    static VDCFieldTypeConverter()
    {
      m_rawToVal = new Dictionary<string, Func<string, (bool, object)>>();
      m_valToRaw = new Dictionary<string, Func<object, (bool, string)>>();

      // Shared by every registered name. It succeeds only for an ATUri and then yields the URI's
      // Value string; any other object, including null, gives (false, null).
      Func<object, (bool, string)> valToRaw = val => { return (val is ATUri uri) ? (true, uri.Value) : (false, null); };
      m_valToRaw.Add(VDCFields.xmppAccount, valToRaw);
      m_valToRaw.Add(VDCFields.xmppAddress, valToRaw);
      m_valToRaw.Add(VDCFields.imAddress, valToRaw);
      m_valToRaw.Add(VDCFields.sipAddress, valToRaw);

      // Dictionary.Add throws on a name that is already present. If an e-mail or phone field name
      // matched one of the four names above, or each other, this constructor would fail with a
      // TypeInitializationException.
      VDCFields.EMailFieldNames.ForEach(f => m_valToRaw.Add(f, valToRaw));
      VDCFields.CallNumberFieldNames.ForEach(f => m_valToRaw.Add(f, valToRaw));
    }

    /// <summary>
    /// Returns false and leaves default(T) when the name has no converter or the converter reports
    /// failure. On success the object is cast to T, so a converter returning another type throws
    /// InvalidCastException rather than returning false.
    /// </summary>
    public static bool TryRawValueToValue<T>(string a_name, string a_rawValue, out T a_value)
    {
      a_value = default;
      if (m_rawToVal.TryGetValue(a_name, out var func))
      {
        var res = func(a_rawValue);
        if (!res.Item1) { return false; }
        a_value = (T)res.Item2;
        return true;
      }
      return false;
    }

    /// <summary>
    /// For example, the name sipAddress with an ATUri gives that URI's Value string and true. The
    /// same name with a plain string gives false and null, and an unregistered name gives false
    /// without calling anything.
    /// </summary>
    public static bool TryValueToRawValue<T>(string a_name, T a_value, out string a_rawValue)
    {
      a_rawValue = null;
      if (m_valToRaw.TryGetValue(a_name, out var func))
      {
        var res = func(a_value);
        if (!res.Item1) { return false; }
        a_rawValue = res.Item2;
        return true;
      }
      return false;
    }
  }


  /// <summary>
  /// Stateless singleton comparer that treats two raw values as equal when they match after
  /// trimming, ignoring case under the invariant culture.
  /// </summary>
  public class VDCFieldComparerIgnoreCase : IVDCFieldComparer, IExtension<VDCField>
  {
    public static readonly VDCFieldComparerIgnoreCase Instance = new VDCFieldComparerIgnoreCase();

    private VDCFieldComparerIgnoreCase() { }

    /// <summary>
    /// Only raw strings are compared and a_value is ignored. For example, " Foo " and "foo" are
    /// equal. Both raw values must be non-null, since Trim is called on each.
    /// </summary>
    public bool ValueEquals(VDCField a_field, string a_rawValue, object a_value) => string.Equals(a_field.RawValue.Trim(), a_rawValue.Trim(), StringComparison.InvariantCultureIgnoreCase);

    /// <summary>
    /// Attach and Detach do nothing because the comparer keeps no per-field state, which lets the
    /// one Instance sit in many fields' Extensions at once.
    /// </summary>
    public void Attach(VDCField owner) { }

    public void Detach(VDCField owner) { }
  }

  /// <summary>
  /// Stateless singleton comparer that compares fields as parsed ATUri values instead of as text.
  /// </summary>
  public class VDCFieldComparerUri : IVDCFieldComparer, IExtension<VDCField>
  {
    public static readonly VDCFieldComparerUri Instance = new VDCFieldComparerUri();

    private VDCFieldComparerUri() { }

    /// <summary>
    /// The field's side uses GenericValue when it is an ATUri and otherwise parses the field's
    /// RawValue. The other side uses a_value when it is an ATUri and otherwise parses a_rawValue.
    /// If either parse fails the result is false, and otherwise ATUri.Equals decides. For
    /// VDCFieldUri fields GenericValue is ATUri.Empty rather than null, so the raw-value fallback
    /// does not run for them.
    /// </summary>
    public bool ValueEquals(VDCField a_field, string a_rawValue, object a_value)
    {
      var uri1 = a_field.GenericValue as ATUri;
      var uri2 = a_value as ATUri;
      if (uri1 == null && !ATUri.TryParse(a_field.RawValue, out uri1))
      {
        return false;
      }
      if (uri2 == null && !ATUri.TryParse(a_rawValue, out uri2))
      {
        return false;
      }

      return uri1.Equals(uri2);
    }

    /// <summary>
    /// No-ops for the same reason as the ignore-case comparer: one shared instance serves every
    /// field.
    /// </summary>
    public void Attach(VDCField owner) { }

    public void Detach(VDCField owner) { }
  }

  /// <summary>
  /// Static registry of contact field names. It holds one VDCField per known name, category lists
  /// filtered from those fields, and schema attributes for names the schema lacks.
  /// </summary>
  public static class VDCFields
  {
    // attribute/field names
    public const string adapterType = "adapterType";
    public const string adapterDisplayName = "adapterDisplayName";
    public const string adapter = "adapter";
    public const string vdir = "vdir";
    public const string intuserguid = "intuserguid";
    public const string docref = "docref";
    public const string priority = "priority";
    public const string adapterClassification = "adapterClassification";
    public const string fuzzyMatch = "fuzzyMatch";
    public const string aggregatedMatch = "aggregatedMatch";
    public const string iconIndex = "iconIndex";
    public const string dn = "dn";
    public const string distinguishedName = "distinguishedName";
    public const string objectClass = "objectClass";
    public const string objectType = "objectType";
    public const string recordInfo = "recordInfo";
    public const string editInfo = "editInfo";
    public const string dataSource = "dataSource";
    public const string entryID = "entryID";
    public const string displayName = "displayName";
    public const string mail = "mail";
    public const string homephone = "homePhone";
    public const string pager = "pager";
    public const string mobile = "mobile";
    public const string telephoneNumber = "telephoneNumber";
    public const string facsimileTelephoneNumber = "facsimileTelephoneNumber";
    public const string personalTitle = "personalTitle";
    public const string department = "department";
    public const string physicalDeliveryOfficeName = "physicalDeliveryOfficeName";
    public const string company = "company";
    public const string url = "url";
    public const string givenName = "givenName";
    public const string initials = "initials";
    public const string sn = "sn";
    public const string l = "l";
    public const string streetAddress = "streetAddress";
    public const string postalCode = "postalCode";
    public const string co = "co";
    public const string st = "st";
    public const string privateAddressCity = "privateAddressCity";
    public const string privateAddressStreet = "privateAddressStreet";
    public const string privateAddressPostalCode = "privateAddressPostalCode";
    public const string privateAddressCountry = "privateAddressCountry";
    public const string privateAddressState = "privateAddressState";
    public const string otherAddressCity = "otherAddressCity";
    public const string otherAddressStreet = "otherAddressStreet";
    public const string otherAddressPostalCode = "otherAddressPostalCode";
    public const string otherAddressCountry = "otherAddressCountry";
    public const string otherAddressState = "otherAddressState";
    public const string mail2 = "mail2";
    public const string mail3 = "mail3";
    public const string telephoneNumber2 = "telephoneNumber2";
    public const string telephoneNumber3 = "telephoneNumber3";
    public const string salutation = "salutation";
    public const string birthdate = "birthdate";
    public const string customerID = "customerID";
    public const string title = "title";
    public const string facsimileTelephoneNumber2 = "facsimileTelephoneNumber2";
    public const string billingInformation = "billingInformation";
    public const string businessCategory = "businessCategory";
    public const string company2 = "company2";
    public const string notice = "notice";
    public const string privateMark = "privatMark";
    public const string vendorID = "vendorID";
    public const string messenger = "messenger";
    public const string messenger2 = "messenger2";
    public const string sex = "sex";
    public const string xmppAddress = "xmppAddress";
    public const string sipAddress = "sipAddress";
    public const string xmppAccount = "xmppAccount";
    public const string ContactUrl = "contactUrl";
    public const string ContactUrl2 = "contactUrl2";
    public const string ContactUrl3 = "contactUrl3";
    public const string custom1 = "custom1";
    public const string custom2 = "custom2";
    public const string custom3 = "custom3";
    public const string custom4 = "custom4";
    public const string custom5 = "custom5";
    public const string custom6 = "custom6";
    public const string custom7 = "custom7";
    public const string custom8 = "custom8";
    public const string custom9 = "custom9";
    public const string custom10 = "custom10";
    public const string custom11 = "custom11";
    public const string custom12 = "custom12";
    public const string custom13 = "custom13";
    public const string custom14 = "custom14";
    public const string custom15 = "custom15";
    public const string custom16 = "custom16";
    public const string custom17 = "custom17";
    public const string custom18 = "custom18";
    public const string custom19 = "custom19";
    public const string custom20 = "custom20";
    public const string hasPhoto = "hasPhoto";
    public const string jpegPhoto = "jpegPhoto";
    public const string dbAppVersion = "dbAppVersion";
    public const string dbApplication = "dbApplication";
    public const string dbDataBase = "dbDataBase";
    public const string dbEntityType = "dbEntityType";
    public const string dbInstance = "dbInstance";
    public const string dbNativeId = "dbNativeId";
    public const string dbParentId = "dbParentId";
    public const string dbServer = "dbServer";

    // virtual attribute names
    public const string modificationTime = "modificationTime";
    public const string adapterId = "adapterId";
    public const string sortPrefix = "sortPrefix";
    public const string providerInfo = "providerInfo";
    public const string imAddress = "imAddress";
    public const string vdirOriginalDistinguishedName = "vdirOriginalDistinguishedName";


    // static fields
    public static readonly VDConfigSchema VDirSchema = VDConfigSchema.DefaultSchema;

    /// <summary>
    /// All of these are built once in the static constructor and are read-only afterwards.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, VDCField> m_lookup;
    private static readonly IReadOnlyList<VDCField> m_fields;
    private static readonly IReadOnlyList<VDCField> m_emails;
    private static readonly IReadOnlyList<VDCField> m_callnumbers;
    private static readonly IReadOnlyList<VDCField> m_faxnumbers;
    private static readonly IReadOnlyList<VDCField> m_ids;
    private static readonly IReadOnlyList<VDCField> m_ims;
    /// <summary>
    /// A single shared empty list, returned by EmptyFields so callers get the same instance each
    /// time.
    /// </summary>
    private static readonly IReadOnlyList<VDCField> m_empty = new List<VDCField>().AsReadOnly();

    private static readonly string[] m_fieldNames;
    private static readonly string[] m_emailNames;
    private static readonly string[] m_callnumberNames;
    private static readonly string[] m_faxnumberNames;
    private static readonly string[] m_idNames;
    private static readonly string[] m_imNames;

    /// <summary>
    /// VDirSchema and the initialized static fields are set before this body runs, so the schema
    /// can be read here. Each step below depends on the one before it: m_lookup, then m_fields,
    /// then the category lists, then their names.
    /// </summary>
    static VDCFields()
    {
      // One field per schema attribute except internalXmppAddress. ToDictionary throws on a
      // duplicate attribute name, which would make the whole type fail to initialize.
      var lookup = VDirSchema.Attributes.Where(x => x.AttributeName != "internalXmppAddress").Select(x => new VDCField(x.AttributeName)).ToDictionary(x => x.Name);
      // Dictionary.Add throws if the schema already defines one of these virtual names, so each of
      // the five must be absent from the schema.
      lookup.Add(VDCFields.modificationTime, new VDCField(VDCFields.modificationTime));
      lookup.Add(VDCFields.vdirOriginalDistinguishedName, new VDCField(VDCFields.vdirOriginalDistinguishedName));
      lookup.Add(VDCFields.sortPrefix, new VDCField(VDCFields.sortPrefix));
      lookup.Add(VDCFields.imAddress, new VDCField(VDCFields.imAddress));
      lookup.Add(VDCFields.xmppAccount, new VDCField(VDCFields.xmppAccount));
      m_lookup = lookup;
    
      // Schema attributes for three of the virtual names; GetAttribute consults these before the
      // schema.
      m_attributes = new Dictionary<string, VDConfigSchemaAttribute>
      {
        { VDCFields.sortPrefix, new VDConfigSchemaAttribute(VDCFields.sortPrefix, AttributeType.Other, AttributeFlags.Unspecified) },
        { VDCFields.imAddress, new VDConfigSchemaAttribute(VDCFields.imAddress, Res.Ids_SchemaIMAddressObj, AttributeType.Other, AttributeFlags.IMSearch) },
        { VDCFields.xmppAccount, new VDConfigSchemaAttribute(VDCFields.xmppAccount, Res.Ids_SchemaXMPPAccountObj, AttributeType.Other, AttributeFlags.XMPPSearch | AttributeFlags.IMSearch) },
      };
      
      m_fields = m_lookup.Values.ToList().AsReadOnly();
      // Locks the extension collection of each registry field, so the shared fields cannot gain or
      // lose comparers later.
      m_fields.ForEach(x => VDCField.MakeExtensionsReadonly(x));

      // The three type lists are filtered by each field's AttributeType and keep the order of
      // m_fields.
      m_emails = m_fields.Where(x => x.AttributeType == AttributeType.eMail).ToList().AsReadOnly();
      m_callnumbers = m_fields.Where(x => x.AttributeType == AttributeType.Phone).ToList().AsReadOnly();
      m_faxnumbers = m_fields.Where(x => x.AttributeType == AttributeType.Fax).ToList().AsReadOnly();
      // The id list keeps only those of these six names that actually exist, in m_fields order
      // rather than the order of this array.
      var names = new[] { VDCFields.objectClass, VDCFields.distinguishedName, VDCFields.adapter, VDCFields.vdir, VDCFields.docref, VDCFields.dn };
      m_ids = m_fields.Where(x => names.Contains(x.Name)).ToList().AsReadOnly();
      names = new[] { VDCFields.xmppAccount, VDCFields.sipAddress, VDCFields.xmppAddress, VDCFields.mail };
      // Here the order of the names array is kept, and Lookup[x] throws KeyNotFoundException for a
      // missing name. xmppAccount is always present because it was added above, but sipAddress,
      // xmppAddress and mail must come from the schema. Lookup already works at this point because
      // m_lookup was assigned earlier.
      m_ims = names.Select(x => Lookup[x]).ToList().AsReadOnly();

      // Name arrays line up index by index with their field lists.
      m_fieldNames = m_fields.Select(x => x.Name).ToArray();
      m_emailNames = m_emails.Select(x => x.Name).ToArray();
      m_callnumberNames = m_callnumbers.Select(x => x.Name).ToArray();
      m_faxnumberNames = m_faxnumbers.Select(x => x.Name).ToArray();
      m_idNames = m_ids.Select(x => x.Name).ToArray();
      m_imNames = m_ims.Select(x => x.Name).ToArray();
    }

    public static IReadOnlyDictionary<string, VDCField> Lookup { get { return m_lookup; } }
    public static IReadOnlyList<VDCField> Fields { get { return m_fields; } }
    public static string[] FieldNames { get { return m_fieldNames; } }
    public static IReadOnlyList<VDCField> EMailFields { get { return m_emails; } }
    public static string[] EMailFieldNames { get { return m_emailNames; } }
    public static IReadOnlyList<VDCField> CallNumberFields { get { return m_callnumbers; } }
    public static string[] CallNumberFieldNames { get { return m_callnumberNames; } }
    public static IReadOnlyList<VDCField> FaxNumberFields { get { return m_faxnumbers; } }
    public static string[] FaxNumberFieldNames { get { return m_faxnumberNames; } }
    public static IReadOnlyList<VDCField> IdFields { get { return m_ids; } }
    public static string[] IdFieldNames { get { return m_idNames; } }
    public static IReadOnlyList<VDCField> EmptyFields { get { return m_empty; } }
    public static IReadOnlyList<VDCField> IMFields { get { return m_ims; } }
    public static string[] IMFieldNames { get { return m_imNames; } }

    /// <summary>
    /// Delegates to the dictionary, so a null name throws ArgumentNullException rather than
    /// returning false.
    /// </summary>
    public static bool Contains(string a_fieldName)
    {
      return m_lookup.ContainsKey(a_fieldName);
    }

    /// <summary>
    /// Only the name is checked, so a separate VDCField instance that shares a registered name also
    /// counts as contained.
    /// </summary>
    public static bool Contains(VDCField a_field)
    {
      return m_lookup.ContainsKey(a_field.Name);
    }

    public static int Count { get { return m_fields.Count; } }
    public static IEnumerator<VDCField> GetEnumerator() => m_fields.GetEnumerator();

    /// <summary>
    /// Returns null both for a null name and for an unknown one; the null check avoids the
    /// exception TryGetValue would throw.
    /// </summary>
    public static VDCField At(string a_fieldName)
    {
      if (a_fieldName != null && m_lookup.TryGetValue(a_fieldName, out VDCField ret))
      {
        return ret;
      }
      return null;
    }

    /// <summary>
    /// Names that are displayed flattened with commas; every other name falls back to Flat_Space.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, VDCStringDisplay> m_flatStringDisplay = new Dictionary<string, VDCStringDisplay>
    {
      { company, VDCStringDisplay.Flat_Comma },
      { company2, VDCStringDisplay.Flat_Comma },
      { streetAddress, VDCStringDisplay.Flat_Comma },
    };

    /// <summary>
    /// For example, company gives Flat_Comma, while givenName, an unknown name or null each give
    /// Flat_Space.
    /// </summary>
    public static VDCStringDisplay FlatStringDisplay(string a_fieldName)
    {
      if (a_fieldName != null && m_flatStringDisplay.TryGetValue(a_fieldName, out var ret))
      {
        return ret;
      }
      return VDCStringDisplay.Flat_Space;
    }

    private static IReadOnlyDictionary<string, VDConfigSchemaAttribute> m_attributes;
    /// <summary>
    /// Null or empty gives null. sortPrefix, imAddress and xmppAccount resolve to the local
    /// attributes, and all other names go to the schema's own lookup.
    /// </summary>
    public static VDConfigSchemaAttribute GetAttribute(string a_fieldName)
    {
      if(string.IsNullOrEmpty(a_fieldName)) { return null; }

      if(m_attributes.TryGetValue(a_fieldName, out var ret) ){ return ret; }

      return VDirSchema.GetAttribute(a_fieldName);
    }
  }

}
