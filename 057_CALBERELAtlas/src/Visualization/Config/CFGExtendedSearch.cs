namespace CALBEREL.Atlas.Visualization.Config
{
  using System;
  using System.Data;
  using System.Runtime.Serialization;

  /// <summary>
  /// Enthält die Suchparameter für erweiterte Suche
  /// </summary>
  [DataContract]
  public class CFGExtendedSearch : ATVisualParamObject
  {
    /// <summary>
    /// Dient dem Filtern von Teilnehmern nach Kategorien
    /// </summary>
    public static class FilterType
    {
      /// <summary>
      /// Noch keine Usersuche durchgeführt
      /// </summary>
      public const string Empty = "Empty";

      /// <summary>
      /// GUI zur Konfiguration der Passwortkomplexität ausgewählt
      /// </summary>
      public const string PasswordComplexity = "PasswordComplexity";

      /// <summary>
      /// Filter value for the MobileControl category. It is compared as a plain string, so the text
      /// must stay exactly as it is on both ends of the service.
      /// </summary>
      public const string MobileControl = "MobileControl";

      /// <summary>
      /// Benutzer ohne Leitungen gesucht
      /// </summary>
      public const string Users = "Users";

      /// <summary>
      /// Benutzer mit Leitungen gesucht
      /// </summary>
      public const string UsersSearch = "UsersSearch";

      /// <summary>
      /// Filter value for the voicemail PIN security view. It goes with
      /// VoicemailPinSecurityCategory, which holds one of the VoicemailPINSecurityCategories
      /// values.
      /// </summary>
      public const string VoicemailPINSecurity = "VoicemailPINSecurity";

      /// <summary>
      /// Benutzer mit inaktiven Leitungen gesucht
      /// </summary>
      public const string WithLineInactive = "WithLineInactive";

      /// <summary>
      /// Benutzer ohne Leitungen gesucht
      /// </summary>
      public const string WithNoLine = "WithNoLine";

      /// <summary>
      /// Benutzer mit aktiver Leitung gesucht
      /// </summary>
      public const string WithLineInUse = "WithLineInUse";
    }

    /// <summary>
    /// String values for VoicemailPinSecurityCategory. They are exchanged as text, so renaming a
    /// value changes the wire contract.
    /// </summary>
    public static class VoicemailPINSecurityCategories
    {
      /// <summary>
      /// Selects all accounts regardless of PIN state.
      /// </summary>
      public const string All = "All";
      /// <summary>
      /// Selects only accounts that have no voicemail PIN.
      /// </summary>
      public const string WithoutPin = "WithoutPin";
      
    }

    /// <summary>
    /// Flags enum, so values combine bitwise. Fixedline | DynamicLine is 5. New members must use
    /// the next free power of two.
    /// </summary>
    [DataContract]
    [Flags]
    public enum eInactiveLineType
    {
      /// <summary>
      /// No inactive-line type is selected. This is the value after deserialization and after the
      /// four-argument constructor.
      /// </summary>
      [EnumMember]
      None = 0,
      [EnumMember]
      Fixedline = 1,
      [EnumMember]
      MXPLine = 2,
      [EnumMember]
      DynamicLine = 4,
    }


    /// <summary>
    /// Der Konstruktor
    /// </summary>
    public CFGExtendedSearch()
    {
      // Only this constructor sets Fixedline as the default inactive-line filter. The
      // four-argument constructor leaves it at None (0). DataContract deserialization runs neither
      // constructor.
      InactiveLineFilterDetails = eInactiveLineType.Fixedline;
    }

    /// <summary>
    /// Builds a search request from a filter type, a search text and a template. The MXP fields are
    /// reset to an empty PBX guid and certificate state 0. InactiveLineFilterDetails is left at
    /// None.
    /// </summary>
    public CFGExtendedSearch(string a_searchFilterType, string a_searchtext, string a_templateCategory, string a_templateName)
    {
      SearchFilterType = a_searchFilterType;
      Searchtext = a_searchtext;
      TemplateCategory = a_templateCategory;
      TemplateName = a_templateName;
      MXPPbxGuid = string.Empty;
      MXPCertState = 0;
    }


    /// <summary>
    /// Suchkriterium
    /// </summary>
    [DataMember]
    public string SearchFilterType { get; set; }

    /// <summary>
    /// Suchtext des Anwenders
    /// </summary>
    [DataMember]
    public string Searchtext { get; set; }

    /// <summary>
    /// Categorie des verwendeten Templates
    /// </summary>
    [DataMember]
    public string TemplateCategory { get; set; }

    /// <summary>
    /// Name des verwendeten Templates
    /// </summary>
    [DataMember]
    public string TemplateName { get; set; }

    /// <summary>
    /// Information, welchen Typ von Inaktiven Leitungen angezeigt werden sollen
    /// </summary>
    [DataMember]
    public eInactiveLineType InactiveLineFilterDetails { get; set; }

    /// <summary>
    /// Die Sicherheiteinstellung der Voicemail PIN
    /// </summary>
    [DataMember]
    public String VoicemailPinSecurityCategory { get; set; }
    /// <summary>
    /// Guids der MobilePBX für die Provisionierung der MXP-Leitungen
    /// </summary>
    [DataMember]
    public String MXPPbxGuid { get; set; }

    /// <summary>
    /// Certificate state used to filter mobile accounts. The four-argument constructor sets it to
    /// 0. The meanings of the values are defined by the service side.
    /// </summary>
    [DataMember]
    public Int32 MXPCertState { get; set; }

    /// <summary>
    /// Enthält das Ergebnis der Suche
    /// </summary>
    [DataMember]
    public DataSet SearchResult { get; set; }

    /// <summary>
    /// The same search result as a typed list of hits, next to the DataSet form. Either one may be
    /// null, depending on what the service filled in.
    /// </summary>
    [DataMember]
    public System.Collections.Generic.List<CFGExtendedSearchUsersSearchHit> SearchResultAsList { get; set; }

    /// <summary>
    /// Die ToStringMethode
    /// </summary>
    public override string ToString()
    {
      // Returns a fixed type name, not the search contents, so log output does not identify the
      // query.
      return "CFGExtendedSearch";
    }
  }
}
