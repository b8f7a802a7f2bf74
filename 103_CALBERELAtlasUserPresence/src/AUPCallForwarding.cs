/*
 * Holds the call forwarding part of an appointment's data: a forwarding type, an optional target
 * number, a number hash and a number template. The type is stored as a lowercase string from a
 * fixed set, and the AUPCallForwardingAction view is derived from it in both directions through
 * the static m_converter map. Value packs the settings into one newline-separated string and
 * parses them back, which is why the number and hash setters reject newlines. Static lists and
 * resource maps expose the types and their descriptions, and the two comparison methods extend the
 * base comparisons with this class's fields.
 */
namespace CALBEREL.Atlas.UserPresence {

  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Collections.Specialized;
  using System.Linq;
  using System.Runtime.Serialization;

  using CALBEREL.Atlas.Model;
  using CALBEREL.Atlas.Resource;


  [DataContract]
  [Serializable]
  public class AUPCallForwarding : AUPAppointmentData, IAUPAppointmentDataCallForwarding, IAUPAppointmentData {
    #region ---Public (Constructors)---

    public AUPCallForwarding() {
    }

    public const string IDENTIFIER = "CallForwarding";
    public override string Identifier {
      get { return IDENTIFIER; }
    }


    /// <summary>
    /// Active only when the base Enabled flag is set and the type is something other than
    /// "no_change".
    /// </summary>
    public override bool Active {
      get {
        return Enabled && (!string.Equals(m_forwardingType, "no_change"));
      }
    }

    /// <summary>
    /// Starts empty, which counts as no type set; the setters store "no_change" instead of an empty
    /// value.
    /// </summary>
    [DataMember]
    private string m_forwardingType = "";
    public string ForwardingType {
      get { return m_forwardingType; }
      set {
        // An empty or null value means "no_change"; the eight known types are accepted in any case
        // and stored in lowercase, and anything else throws ArgumentOutOfRangeException.
        if (value == null || value.Length == 0) {
          m_forwardingType = "no_change";
        } else {
          switch (value.ToLower()) {
            case "no_change":
            case "off":
            case "busy":
            case "fwd_internal":
            case "fwd_external":
            case "fwd_all":
            case "fwd_busy":
            case "fwd_time":
              m_forwardingType = value.ToLower();
              break;
            default:
              throw new ArgumentOutOfRangeException("value", value);
          }
        }
      }
    }

    public AUPCallForwardingAction ForwardingAction {
      // ConvertForwardingType rejects an empty string, so reading this before a type has been set
      // throws ArgumentException. In the other direction, an action missing from the map converts
      // to an empty string, which the setter stores as "no_change".
      get { return ConvertForwardingType(m_forwardingType); }
      set { ForwardingType = ConvertForwardingType(value); }
    }

    [DataMember]
    private string m_forwardingNumber = "";

    public string ForwardingNumber {
      get { return
          m_forwardingNumber; }
      set {
        if (value == null) {
          m_forwardingNumber = "";
        } else {
          // A newline would break the newline-separated format produced and parsed by Value.
          if (value.IndexOf('\n') != -1) {
            throw new ArgumentOutOfRangeException("value", value, "ForwardingNumber contains '\\n'");
          }
          // Stored trimmed, so surrounding spaces are never part of the number.
          m_forwardingNumber = value.Trim();
        }
      }
    }

    [DataMember]
    private AUPNumberTemplate m_forwardingNumberTemplate;

    public AUPNumberTemplate ForwardingNumberTemplate {
      get {
        return m_forwardingNumberTemplate;
      }
      set {
        m_forwardingNumberTemplate = value;
      }
    }

    [DataMember]
    private string m_forwardingNumberHash = "";

    public string ForwardingNumberHash {
      get { return
          m_forwardingNumberHash; }
      set {
        if (value == null) {
          m_forwardingNumberHash = "";
        } else {
          if (value.IndexOf('\n') != -1) {
            throw new ArgumentOutOfRangeException("value", value, "ForwardingNumberHash contains '\\n'");
          }
          m_forwardingNumberHash = value.Trim();
        }
      }
    }

    public override string Value {
      get {
        // The three types without a target return just their name; the forwarding types return
        // four lines: type, number, hash and the template's numeric value. For example, "fwd_all"
        // with number "100" and an empty hash yields "fwd_all\n100\n\n" followed by the template
        // number; an empty type yields "no_change".
        switch (m_forwardingType) {
          case "no_change":
          case "off":
          case "busy":
            return m_forwardingType;
          case "fwd_internal":
          case "fwd_external":
          case "fwd_all":
          case "fwd_busy":
          case "fwd_time":
            return m_forwardingType + "\n" + m_forwardingNumber + "\n" + m_forwardingNumberHash + "\n" + ((uint)m_forwardingNumberTemplate).ToString();
          default:
            return "no_change";
        }
      }
      set {
        // The three string fields are cleared before parsing, but the template is not, so the
        // simple types keep the previous template. If the type is rejected, the exception leaves
        // the strings cleared.
        m_forwardingType = "";
        m_forwardingNumber = "";
        m_forwardingNumberHash = "";

        if (value == null || value.Length == 0) {
          m_forwardingType = "no_change";

        } else {
          string[] _values = value.Split(new char[] { '\n' });
          switch (_values[0].ToLower()) {
            case "no_change":
            case "off":
            case "busy":
              m_forwardingType = _values[0].ToLower();
              break;

            case "fwd_internal":
            case "fwd_external":
            case "fwd_all":
            case "fwd_busy":
            case "fwd_time":
              m_forwardingType = _values[0].ToLower();
              // Missing trailing parts leave number and hash empty and set the template to Off.
              if (_values.Length > 1) {
                m_forwardingNumber = _values[1].Trim();
              }
              if (_values.Length > 2) {
                m_forwardingNumberHash = _values[2].Trim();
              }
              if (_values.Length > 3) {
                // A non-numeric fourth part throws FormatException from Convert.ToUInt32.
                m_forwardingNumberTemplate = (AUPNumberTemplate)Convert.ToUInt32(_values[3]);
              } else {
                m_forwardingNumberTemplate = AUPNumberTemplate.Off;
              }
              break;

            default:
              throw new ArgumentException("Invalid ForwardingType: " + _values[0]);
          }
        }
      }
    }


    public static StringCollection ForwardingTypes {
      get {
        // Returns a new collection on each call, with six of the eight types; "fwd_busy" and
        // "fwd_time" are not in it.
        StringCollection _allowedFwdTypes = new StringCollection();
        _allowedFwdTypes.AddRange(new string[] {
          "no_change", "off", "busy", "fwd_internal", "fwd_external", "fwd_all"
        });
        return _allowedFwdTypes;
      }
    }

    public static Hashtable ForwardingDescriptions {
      get {
        // A new table on each call, keyed by the same six types as ForwardingTypes.
        return new Hashtable {
          { "no_change", ResX.Ids_CF_no_change },
          { "off", ResX.Ids_CF_off },
          { "busy", ResX.Ids_CF_busy },
          { "fwd_internal", ResX.Ids_CF_fwd_internal },
          { "fwd_external", ResX.Ids_CF_fwd_external },
          { "fwd_all", ResX.Ids_CF_fwd_all } };
      }
    }

    private static readonly Dictionary<AUPCallForwardingAction, ATResourceString> m_description = new Dictionary<AUPCallForwardingAction, ATResourceString> {
      { AUPCallForwardingAction.NoChange, ResX.Ids_CF_no_changeObj },
      { AUPCallForwardingAction.Off, ResX.Ids_CF_offObj },
      { AUPCallForwardingAction.DoNotDisturb, ResX.Ids_CF_busyObj },
      { AUPCallForwardingAction.FwdInternal, ResX.Ids_CF_fwd_internalObj },
      { AUPCallForwardingAction.FwdExternal, ResX.Ids_CF_fwd_externalObj },
      { AUPCallForwardingAction.FwdAll, ResX.Ids_CF_fwd_allObj },
      { AUPCallForwardingAction.FwdBusy, ResX.Ids_CF_busylineObj },
      { AUPCallForwardingAction.FwdTime, ResX.Ids_CF_noanswerObj },
    };

    /// <summary>
    /// Returns the shared static dictionary, typed as read-only, with descriptions for all eight
    /// actions.
    /// </summary>
    public static IReadOnlyDictionary<AUPCallForwardingAction, ATResourceString> ForwardingDescriptionsEx {
      get {
        return m_description;
      }
    }

    public static List<AUPCallForwardingAction> ForwardingTypesEx {
      get {
        // Built from ForwardingTypes, so it holds the same six actions.
        List<AUPCallForwardingAction> _allowedFwdTypes = new List<AUPCallForwardingAction>();
        foreach (string _t in ForwardingTypes) {
          _allowedFwdTypes.Add(ConvertForwardingType(_t));
        }
        return _allowedFwdTypes;
      }
    }

    private static readonly Dictionary<string, AUPCallForwardingAction> m_converter = new Dictionary<string, AUPCallForwardingAction> {
      { "no_change", AUPCallForwardingAction.NoChange },
      { "off", AUPCallForwardingAction.Off },
      { "busy", AUPCallForwardingAction.DoNotDisturb },
      { "fwd_internal", AUPCallForwardingAction.FwdInternal },
      { "fwd_external", AUPCallForwardingAction.FwdExternal },
      { "fwd_all", AUPCallForwardingAction.FwdAll },
      { "fwd_busy", AUPCallForwardingAction.FwdBusy },
      { "fwd_time", AUPCallForwardingAction.FwdTime },
    };

    /// <summary>
    /// The lookup is case-sensitive because the dictionary uses the default string comparer, so
    /// "FWD_ALL" throws here even though the ForwardingType setter accepts it.
    /// </summary>
    public static AUPCallForwardingAction ConvertForwardingType(string a_type) {
      if (string.IsNullOrWhiteSpace(a_type)) {
        throw new ArgumentException("Invalid ForwardingType");
      }
      AUPCallForwardingAction _type;
      if (!m_converter.TryGetValue(a_type, out _type)) {
        throw new ArgumentException("Invalid ForwardingType");
      }

      return _type;
    }

    public static string ConvertForwardingType(AUPCallForwardingAction a_type) {
      // Linear search over the map; when no entry matches, FirstOrDefault returns a default pair
      // whose Key is null, which leads to the empty-string result.
      var _retVal = m_converter.FirstOrDefault((x) => x.Value == a_type);
      if (_retVal.Key != null) {
        return _retVal.Key;
      }
      return string.Empty;
    }

    /// <summary>
    /// Requires the base comparison and all four fields of this class to match exactly.
    /// </summary>
    public override bool CompareContent(object a_other) {
      AUPCallForwarding _other = a_other as AUPCallForwarding;
      if (_other == null) {
        return false;
      }

      if (!base.CompareContent(a_other)) {
        return false;
      }

      if (!string.Equals(m_forwardingType, _other.m_forwardingType)) {
        return false;
      }

      if (!string.Equals(m_forwardingNumber, _other.m_forwardingNumber)) {
        return false;
      }

      if (!string.Equals(m_forwardingNumberHash, _other.m_forwardingNumberHash)) {
        return false;
      }

      if (m_forwardingNumberTemplate != _other.m_forwardingNumberTemplate) {
        return false;
      }

      return true;
    }

    public override bool CompareActiveData(object a_other) {
      AUPCallForwarding _other = a_other as AUPCallForwarding;
      if (_other == null) {
        return false;
      }

      // The hash is compared only when both templates are Off, and the number itself is never
      // compared here, so two settings with different numbers can still count as equal active
      // data.
      bool _isNumberless = m_forwardingNumberTemplate == AUPNumberTemplate.Off && _other.m_forwardingNumberTemplate == AUPNumberTemplate.Off;

      if (!base.CompareActiveData(a_other)) {
        return false;
      }

      if (!string.Equals(m_forwardingType, _other.m_forwardingType)) {
        return false;
      }

      if (_isNumberless && !string.Equals(m_forwardingNumberHash, _other.m_forwardingNumberHash)) {
        return false;
      }

      if (m_forwardingNumberTemplate != _other.m_forwardingNumberTemplate) {
        return false;
      }

      return true;
    }

    public override string ToString() {
      // The type is empty only before any type has been set; the number and hash are appended,
      // each after a comma, only when they are non-empty, while the template and the enabled state
      // are always appended.
      if (ForwardingType != string.Empty) {

        return new ATFormatString("{0}{1}{2}{3}{4}{5}",
          ResX.Ids_CallForwardingText,
          ForwardingType,
          ForwardingNumber.Length > 0 ? "," + ForwardingNumber : "",
          ForwardingNumberHash.Length > 0 ? "," + ForwardingNumberHash : "",
          "," + m_forwardingNumberTemplate.ToString(),
          Enabled ? ResX.Ids_AUPDataObjectIsEnabled : ResX.Ids_AUPDataObjectIsDisabled
        ).Value;
      } else {
        return ResX.Ids_CallForwardingIsEmpty;
      }
    }
    #endregion
  }
}
