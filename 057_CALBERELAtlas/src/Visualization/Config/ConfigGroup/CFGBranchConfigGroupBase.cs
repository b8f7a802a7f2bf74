namespace CALBEREL.Atlas.Visualization.Config.ConfigGroup
{
  using System;
  using System.Runtime.Serialization;
  using CALBEREL.Atlas.Template;

  /// <summary>
  /// Enthält das Konfigurationsgruppen-Objekt für die Weitergabe über den WCF-Service
  /// </summary>
  [DataContract]
  public class CFGBranchConfigGroupBase : ATVisualParamObject
  {
    /// <summary>
    /// Der Name des Descriptions-Parameters im Listener
    /// </summary>
    public const string ParamDescription = "Description";
    /// <summary>
    /// Der Name des Announcement-Parameters im Listener
    /// </summary>
    public const string ParamFunctionAnnouncement = "FunctionAnnouncement";
    /// <summary>
    /// Der Name des Client-Parameters im Listener
    /// </summary>
    public const string ParamFunctionClient = "FunctionClient";
    /// <summary>
    /// Der Name des Collaboration-Parameters im Listener
    /// </summary>
    public const string ParamFunctionCollaboration = "FunctionCollaboration";
    /// <summary>
    /// Der Name des ContactList-Parameters im Listener
    /// </summary>
    public const string ParamFunctionContactList = "FunctionContactList";
    /// <summary>
    /// Der Name des Fax-Parameters im Listener
    /// </summary>
    public const string ParamFunctionFax = "FunctionFax";
    /// <summary>
    /// Der Name des InstantMessaging-Parameters im Listener
    /// </summary>
    public const string ParamFunctionInstantMessaging = "FunctionInstantMessaging";
    /// <summary>
    /// Der Name des Language-Parameters im Listener
    /// </summary>
    public const string ParamFunctionLanguage = "FunctionLanguage";
    /// <summary>
    /// Der Name des Mailbox-Parameters im Listener
    /// </summary>
    public const string ParamFunctionMailbox = "FunctionMailbox";
    /// <summary>
    /// Der Name des MobileControl-Parameters im Listener
    /// </summary>
    public const string ParamFunctionMobileControl = "FunctionMobileControl";
    /// <summary>
    /// Der Name des PasswordComplexity-Parameters im Listener
    /// </summary>
    public const string ParamFunctionPasswordComplexity = "FunctionPasswordComplexity";
    /// <summary>
    /// Der Name des Presence-Parameters im Listener
    /// </summary>
    public const string ParamFunctionPresence = "FunctionPresence";
    /// <summary>
    /// Der Name des Sms-Parameters im Listener
    /// </summary>
    public const string ParamFunctionSms = "FunctionSms";
    /// <summary>
    /// Der Name des Telephony-Parameters im Listener
    /// </summary>
    public const string ParamFunctionTelephony = "FunctionTelephony";
    /// <summary>
    /// Der Name des Voicemail-Parameters im Listener
    /// </summary>
    public const string ParamFunctionVoicemail = "FunctionVoicemail";

    /// <summary>
    /// The parameter name for FunctionFederation. It is included in the change-listener
    /// registration.
    /// </summary>
    public const string ParamFunctionFederation = "FunctionFederation";
    /// <summary>
    /// Der Name des Name-Parameters im Listener
    /// </summary>
    public const string ParamName = "Name";


    /// <summary>
    /// Der Standard-Konstruktor
    /// </summary>
    public CFGBranchConfigGroupBase()
    {
      // These go through the normalizing setters: Description and Name become "", and Id becomes
      // the empty-guid string.
      Description = null;
      // Every feature switch defaults to ConfigGroupInherit. FunctionFederation is not set and keeps the
      // enum's default value.
      FunctionAnnouncement = ATTemplateFunctionTypes.ConfigGroupInherit;
      FunctionClient = ATTemplateFunctionTypes.ConfigGroupInherit;
      FunctionCollaboration = ATTemplateFunctionTypes.ConfigGroupInherit;
      FunctionContactList = ATTemplateFunctionTypes.ConfigGroupInherit;
      FunctionFax = ATTemplateFunctionTypes.ConfigGroupInherit;
      FunctionInstantMessaging = ATTemplateFunctionTypes.ConfigGroupInherit;
      FunctionLanguage = ATTemplateFunctionTypes.ConfigGroupInherit;
      FunctionMailbox = ATTemplateFunctionTypes.ConfigGroupInherit;
      FunctionMobileControl = ATTemplateFunctionTypes.ConfigGroupInherit;
      FunctionPasswordComplexity = ATTemplateFunctionTypes.ConfigGroupInherit;
      FunctionPresence = ATTemplateFunctionTypes.ConfigGroupInherit;
      FunctionSms = ATTemplateFunctionTypes.ConfigGroupInherit;
      FunctionTelephony = ATTemplateFunctionTypes.ConfigGroupInherit;
      FunctionVoicemail = ATTemplateFunctionTypes.ConfigGroupInherit;
      Name = null;
      Id = null;
    }

    /// <summary>
    /// Der Konstruktor mit allen benötigten Parametern 
    /// </summary>
    /// <param name="id">Die Id der Konfigurationsgruppe</param>
    /// <param name="name">Der Name der Konfigurationsgruppe</param>
    /// <param name="description">Die Beschreibung der Konfigurationsgruppe</param>
    public CFGBranchConfigGroupBase(string id, string name, string description) : this()
    {
      // Runs after this(), so the given values replace the defaults and still pass through the
      // normalizing setters.
      Description = description;
      Name = name;
      Id = id;
    }

    /// <summary>
    /// Beschreibung der Konfigurationsgruppe
    /// </summary>
    [DataMember]
    private String description;

    /// <summary>
    /// Id der Konfigurationsgruppe
    /// </summary>
    [DataMember]
    private String id;

    /// <summary>
    /// Name der Konfigurationsgruppe
    /// </summary>
    [DataMember]
    private String name;

    /// <summary>
    /// Gibt die Beschreibung der Konfigurationsgruppe zurück
    /// </summary>
    public String Description
    {
      get { return description; }
      set { description = (value == null) ? "" : value.Trim(); }
    }

    /// <summary>
    /// Gibt an, ob die Announcement-Funktion für das Template aktiviert oder standardmäßig deaktiviert sein soll
    /// </summary>
    [DataMember]
    public ATTemplateFunctionTypes FunctionAnnouncement { get; set; }

    /// <summary>
    /// Gibt an, ob die Client-Funktion für das Template aktiviert oder standardmäßig deaktiviert sein soll
    /// </summary>
    [DataMember]
    public ATTemplateFunctionTypes FunctionClient { get; set; }

    /// <summary>
    /// Gibt an, ob die Collaboration-Funktion für das Template aktiviert oder standardmäßig deaktiviert sein soll
    /// </summary>
    [DataMember]
    public ATTemplateFunctionTypes FunctionCollaboration { get; set; }

    /// <summary>
    /// Gibt an, ob die ContactList-Funktion für das Template aktiviert oder standardmäßig deaktiviert sein soll
    /// </summary>
    [DataMember]
    public ATTemplateFunctionTypes FunctionContactList { get; set; }

    /// <summary>
    /// Gibt an, ob die Fax-Funktion für das Template aktiviert oder standardmäßig deaktiviert sein soll
    /// </summary>
    [DataMember]
    public ATTemplateFunctionTypes FunctionFax { get; set; }

    /// <summary>
    /// Gibt an, ob die InstantMessaging-Funktion für das Template aktiviert oder standardmäßig deaktiviert sein soll
    /// </summary>
    [DataMember]
    public ATTemplateFunctionTypes FunctionInstantMessaging { get; set; }

    /// <summary>
    /// Gibt an, ob die Language-Funktion für das Template aktiviert oder standardmäßig deaktiviert sein soll
    /// </summary>
    [DataMember]
    public ATTemplateFunctionTypes FunctionLanguage { get; set; }

    /// <summary>
    /// Gibt an, ob die Mailbox-Funktion für das Template aktiviert oder standardmäßig deaktiviert sein soll
    /// </summary>
    [DataMember]
    public ATTemplateFunctionTypes FunctionMailbox { get; set; }

    /// <summary>
    /// Gibt an, ob die MobileControl-Funktion für das Template aktiviert oder standardmäßig deaktiviert sein soll
    /// </summary>
    [DataMember]
    public ATTemplateFunctionTypes FunctionMobileControl { get; set; }

    /// <summary>
    /// Gibt an, ob die Passwortkompexität für die Configgruppe aktiviert oder standardmäßig deaktiviert sein soll
    /// </summary>
    [DataMember]
    public ATTemplateFunctionTypes FunctionPasswordComplexity { get; set; }

    /// <summary>
    /// Gibt an, ob die Presence-Funktion für das Template aktiviert oder standardmäßig deaktiviert sein soll
    /// </summary>
    [DataMember]
    public ATTemplateFunctionTypes FunctionPresence { get; set; }

    /// <summary>
    /// Gibt an, ob die Sms-Funktion für das Template aktiviert oder standardmäßig deaktiviert sein soll
    /// </summary>
    [DataMember]
    public ATTemplateFunctionTypes FunctionSms { get; set; }

    /// <summary>
    /// Gibt an, ob die Telephony-Funktion für das Template aktiviert oder standardmäßig deaktiviert sein soll
    /// </summary>
    [DataMember]
    public ATTemplateFunctionTypes FunctionTelephony { get; set; }

    /// <summary>
    /// Gibt an, ob die Voicemail-Funktion für das Template aktiviert oder standardmäßig deaktiviert sein soll
    /// </summary>
    [DataMember]
    public ATTemplateFunctionTypes FunctionVoicemail { get; set; }

    /// <summary>
    /// The feature switch for federation. Unlike the other switches, it is not given a Template
    /// default in the constructor.
    /// </summary>
    [DataMember]
    public ATTemplateFunctionTypes FunctionFederation { get; set; }

    /// <summary>
    /// Gibt die Id der Konfigurationsgruppe zurück
    /// </summary>
    public String Id
    {
      // Deserialization writes the id field directly, so the Id setter's validation does not apply
      // to received data.
      get { return id; }
      set 
      {
        // Only a value that ATGuid accepts as a valid guid is stored. Anything else becomes the
        // empty-guid string, so the id is never null after assignment.
        if (ATGuid.IsValidGuid(value))
        {
          id = value;
        }
        else
        {
          id = ATGuid.EmptyGuid().ToString();
        }           
      }
    }

    /// <summary>
    /// Gibt den Namen der Konfigurationsgruppe zurück
    /// </summary>
    public String Name 
    {
      // Deserialization writes the name field directly, so this can return null.
      get { return name; }
      // Null becomes "" and surrounding whitespace is removed.
      set { name = (value == null) ? "" : value.Trim(); }
    }

    /// <summary>
    /// Fügt Änderungslistener hinzu
    /// </summary>
    public void AddChangeListener()
    {
      // Registers every Param name under the listener key "CFGBranchConfigGroupBaseChanged". A new
      // property is tracked only if its Param constant is added to this list.
      AddChangeListener(new ATVisualParamChangeListener("CFGBranchConfigGroupBaseChanged", new[] {ParamDescription,
        ParamFunctionAnnouncement, ParamFunctionClient, ParamFunctionCollaboration, ParamFunctionContactList,
        ParamFunctionFax, ParamFunctionInstantMessaging, ParamFunctionLanguage, ParamFunctionMailbox,
        ParamFunctionMobileControl, ParamFunctionPasswordComplexity, ParamFunctionPresence, ParamFunctionSms,
        ParamFunctionTelephony, ParamFunctionVoicemail, ParamFunctionFederation, ParamName }));
    }

    /// <summary>
    /// Gibt den Namen der Konfigurationgruppe zurück
    /// </summary>
    /// <returns>Namen der Konfigurationgruppe</returns>
    public override string ToString()
    {
      // Returns the group name, which is "" after construction. After deserialization without a
      // name it may be null.
      return Name;
    }
  }
}
