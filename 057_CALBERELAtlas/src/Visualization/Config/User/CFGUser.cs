/*
 * Holds one user's editable configuration as a data-contract object: personal and directory
 * details, login permissions, password and voicemail PIN values with change flags, mailbox and
 * messaging numbers with group IDs, and XMPP and SIP identities. The constructors fill in
 * caller-supplied lists and defaults. The Param constants spell member names, and
 * AddChangeListener hands them to the base class in four named listeners. Most properties simply
 * read and write a private field, but the relationship-role flags and the three XMPP properties
 * derive their values, and the XmppAddress setter also overwrites AccountName. After
 * deserialization a hook marks the two stored timestamps as UTC.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using CALBEREL.Atlas;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.Visualization.Config.Telephony;

namespace CALBEREL.Atlas.Visualization.Config.User
{
    /// <summary>
    /// Benutzer 
    /// </summary>
    [DataContract]
    public class CFGUser : CFGBaseDirectoryObject
    {        
        /// <summary>
        /// Sets the defaults for a user built in code. Data-contract deserialization runs neither
        /// this constructor nor the field initializers, so on that path these defaults do not apply
        /// and members missing from the payload keep their zero or null values.
        /// </summary>
        public CFGUser(String a_parentGuid, string a_objectGuid,
                      Hashtable a_loginSystemTypeList,
                      Hashtable a_primaryLineSourceList,
                      ATUserPasswordComplexity a_requiredPasswordComplexity, int a_voicemailPinMinLength, Dictionary<string, string> languages)
                        : base(a_parentGuid, a_objectGuid)
        {
            // Both change flags start cleared. Nothing in this class raises them when Password or
            // VoicemailPin is assigned, so the caller has to set them.
            m_passwordChanged = false;
            m_voicemailPinChanged = false;

            // Stores the caller's Hashtable reference, so later changes to that table show through
            // LoginSystemTypeList. A null argument leaves the property null.
            m_loginSystemTypeList = a_loginSystemTypeList;

            // Replaces the empty table from the field initializer, so passing null here makes
            // PrimaryLineSourceList return null.
            m_primaryLineSourceList = a_primaryLineSourceList;

            m_requiredPasswordComplexity = a_requiredPasswordComplexity;            

            AuthUserLocked = false;
            AuthUserUnlockDateTime = DateTime.MinValue;
            DesktopClientDisplayVersion = null;
            ErrorMessage = null;
            Language = String.Empty;
            // Languages is never null after construction: a null argument becomes an empty
            // dictionary.
            Languages = languages ?? new Dictionary<string, string>();
            MobileClientDisplayVersion = null;
            MacClientDisplayVersion = null;
            VoicemailPinMinLength = a_voicemailPinMinLength;
            // Goes through the XmppAddress setter. A null value stores an empty address and
            // returns early, so AccountName is not touched and stays null.
            XmppAddress = null;
            SIPUsername = String.Empty;
            SIPPassword = String.Empty;

            // Overrides the field initializer's null, so a newly built user reports an empty
            // string rather than null.
            LastLoginDate = String.Empty;
        }

        /// <summary>
        /// Runs the base constructor first, which sets the lock to false and the unlock time to
        /// DateTime.MinValue. It then replaces both with the caller's lock state.
        /// </summary>
        public CFGUser(String a_parentGuid, string a_objectGuid,
                      Hashtable a_loginSystemTypeList,
                      Hashtable a_primaryLineSourceList,
                      ATUserPasswordComplexity a_requiredPasswordComplexity, int a_voicemailPinMinLength,
                      Dictionary<string, string> languages,
                      bool authUserLocked, DateTime authUserUnlockDateTime)
            : this(a_parentGuid, a_objectGuid, a_loginSystemTypeList, a_primaryLineSourceList, a_requiredPasswordComplexity, a_voicemailPinMinLength, languages)
        {
            AuthUserLocked = authUserLocked;
            AuthUserUnlockDateTime = authUserUnlockDateTime;
        }

        /// <summary>
        /// Names for three of the four listeners that AddChangeListener registers. The fourth
        /// listener uses the literal name "CFGUser".
        /// </summary>
        public static class ChangeListenerNames 
        {
            public const string Assistant = "ChangeListener.User.Assistant";
            public const string Vip = "ChangeListener.User.Vip";
            public const string VirtualLines = "ChangeListener.User.VirtualLines";
        }

        /// <summary>
        /// Neither constructor calls this method, so the listeners exist only after a caller
        /// invokes it. Each listener pairs a name with the member names it is given.
        /// </summary>
        public void AddChangeListener() 
        {
            // The Assistant and Vip listeners switch logging off through the object initializer.
            // The other two keep the listener's default setting.
            base.AddChangeListener(new ATVisualParamChangeListener(ChangeListenerNames.Assistant, new string[] { ParamRelationshipRoleAssistant }) 
            {LoggingEnabled = false});
            base.AddChangeListener(new ATVisualParamChangeListener(ChangeListenerNames.Vip, new string[] { ParamRelationshipRoleVip }) 
            {LoggingEnabled = false});
            // Watches the private field by its literal name, because no Param constant exists for
            // m_virtualLines.
            base.AddChangeListener(new ATVisualParamChangeListener(ChangeListenerNames.VirtualLines, new string[] { "m_virtualLines" }));
            // The two relationship-role names are also passed to the Assistant and Vip listeners,
            // so each one is registered under two listeners.
            base.AddChangeListener(new ATVisualParamChangeListener("CFGUser", new string[] { ParamAccountName, ParamAllowOtherLogin, ParamAllowWinLogin, ParamAllowXServerLogin,
                                                              ParamCfgUserDirectAccesCallNumber, ParamCfgUserDirectAccessGroupID,
                                                              ParamCfgUserFaxGroupID, ParamCfgUserFaxNumber, ParamCfgUserMailBoxUserGroupID, 
                                                              ParamCfgUserMailBoxUserName, ParamCfgUserSMSReceiverCallNumber, 
                                                              ParamCfgUserSMSReceiverCallNumberGroupID, ParamCfgUserSMSSenderCallNumber, 
                                                              ParamCfgUserSMSSenderCallNumberGroupID, ParamCfgUserVoiceMailCallGroupID,
                                                              ParamCfgUserVoiceMailCallNumber, ParamCity, ParamCompany,
                                                              ParamCountry, ParamDepartment, ParamEmail, ParamFaxNumber,
                                                              ParamFirstName, ParamHomeOfficeNumber, ParamHomePhoneNumber,
                                                              ParamInterlock, ParamInterlockDescr, ParamLastLoginDate, ParamLanguage, ParamLastName,
                                                              ParamMobileTelephoneNumber, ParamOtherSystemSystemID,
                                                              ParamOtherSystemSystemType, ParamPassword, ParamPasswordConfirm,
                                                              ParamPosition, ParamPostalCode, ParamPrimaryLineSource,
                                                              ParamRelationshipRoleAssistant, ParamRelationshipRoleVip, ParamRoomNumber, ParamSalutation, ParamSendCredentialsMail,
                                                              ParamStreet, ParamTelephoneNumber, ParamTitle, ParamUserDefined1, ParamUserDefined2, ParamUserDefined3, ParamUserDefined4, ParamVoicemailPin, 
                                                              ParamWindowsAccountName, ParamXmppAddressLocal }));
        }

        // CFGUser-Parameter (werden zum Server uebergeben)
        public const String ParamAccountName = "AccountName";
        /// <summary>
        /// Each value spells the name of a member of this class. Most name a private field, but
        /// ParamAccountName, ParamLanguage, ParamRelationshipRoleAssistant,
        /// ParamRelationshipRoleVip and ParamXmppAddressLocal name public properties. A rename has
        /// to be applied to both the member and its string.
        /// </summary>
        public const String ParamAllowOtherLogin = "m_allowOtherLogin";
        public const String ParamAllowWinLogin = "m_allowWinLogin";
        public const String ParamAllowXServerLogin = "m_allowXServerLogin";
        public const String ParamCfgUserDirectAccesCallNumber = "m_cfgUserDirectAccessCallNumber";
        public const String ParamCfgUserDirectAccessGroupID = "m_cfgUserDirectAccessGroupID";
        public const String ParamCfgUserFaxGroupID = "m_cfgUserFaxGroupID";
        public const String ParamCfgUserFaxNumber = "m_cfgUserFaxNumber";
        public const String ParamCfgUserMailBoxUserGroupID = "m_cfgUserMailBoxUserGroupID";
        public const String ParamCfgUserMailBoxUserName = "m_cfgUserMailBoxUserName";
        public const String ParamCfgUserSMSReceiverCallNumber = "m_cfgUserSMSReceiverCallNumber";
        public const String ParamCfgUserSMSReceiverCallNumberGroupID = "m_cfgUserSMSReceiverCallNumberGroupID";
        public const String ParamCfgUserSMSSenderCallNumber = "m_cfgUserSMSSenderCallNumber";
        public const String ParamCfgUserSMSSenderCallNumberGroupID = "m_cfgUserSMSSenderCallNumberGroupID";
        public const String ParamCfgUserVoiceMailCallGroupID = "m_cfgUserVoiceMailCallGroupID";
        public const String ParamCfgUserVoiceMailCallNumber = "m_cfgUserVoiceMailCallNumber";        
        public const String ParamCity = "m_city";
        public const String ParamCompany = "m_company";
        public const String ParamCountry = "m_country";
        public const String ParamDepartment = "m_department";
        public const String ParamEmail = "m_email";
        public const String ParamFaxNumber = "m_faxNumber";
        public const String ParamFirstName = "m_firstName";
        public const String ParamHomeOfficeNumber = "m_homeOfficeNumber";
        public const String ParamHomePhoneNumber = "m_homePhoneNumber";
        public const String ParamInterlock = "m_bInterlock";
        public const String ParamInterlockDescr = "m_interlockDescr";
        public const String ParamLastLoginDate = "m_lastLoginDate";
        public const String ParamLanguage = "Language";
        public const String ParamLastName = "m_lastName";
        public const String ParamMobileTelephoneNumber = "m_mobileTelephoneNumber";
        public const String ParamOtherSystemSystemID = "m_systemID";
        public const String ParamOtherSystemSystemType = "m_systemType";
        public const String ParamPassword = "m_password";
        public const String ParamPasswordConfirm = "m_passwordConfirm";
        public const String ParamSendCredentialsMail = "m_sendCredentialsMail";
        public const String ParamPosition = "m_position";
		public const String ParamPostalCode = "m_postalCode";
        public const String ParamPrimaryLineSource = "m_primaryLineSource";        
        public const String ParamRelationshipRoleAssistant = "RelationshipRoleAssistant";
        public const String ParamRelationshipRoleVip = "RelationshipRoleVip";
        public const String ParamRoomNumber = "m_roomNumber";
        public const String ParamSalutation = "m_salutation";
        public const String ParamStreet = "m_street";
        public const String ParamTelephoneNumber = "m_telephoneNumber";
        public const String ParamTitle = "m_title";
        public const String ParamUserDefined1 = "m_userDefined1";
        public const String ParamUserDefined2 = "m_userDefined2";
        public const String ParamUserDefined3 = "m_userDefined3";
        public const String ParamUserDefined4 = "m_userDefined4";
        public const String ParamVoicemailPin = "m_voicemailPin";
        public const String ParamWindowsAccountName = "m_windowsAccountName";
        public const String ParamXmppAddressLocal = "XmppAddressLocal";
        public const String ParamSIPUsername = "m_sipUsername";
        public const String ParamSIPPassword = "m_sipPassword";

        // Datamember fuer parameterlose private Attr. 
        // In den Properties stehen CFGUser-Parameter)
        [DataMember]
        private String m_windowsAccountName = null;
        [DataMember]
        private String m_firstName = null;        
        [DataMember]
        private String m_lastName = null;        
        [DataMember]
        private String m_lastLoginDate = null;       
        [DataMember]
        private String m_password = null;
        [DataMember]
        private String m_passwordConfirm = null;        
        [DataMember]
        private String m_voicemailPin = null;
        /// <summary>
        /// Serialized alongside the PIN, so the flag's state survives a round trip.
        /// </summary>
        [DataMember]
        private Boolean m_voicemailPinChanged = false;
        [DataMember]
        private String m_systemType = null;
        [DataMember]
        private String m_systemID = null;
        [DataMember]
        private Boolean m_sendCredentialsMail = false;        
        [DataMember]
        private Boolean m_allowXServerLogin = false;
        [DataMember]
        private Boolean m_allowWinLogin = false;
        [DataMember]
        private Boolean m_allowOtherLogin = false;
        [DataMember]
        private Boolean m_bInterlock = false;
        [DataMember]
        private Boolean m_passwordChanged = false;        
        [DataMember]
        private bool m_telephonyNotAvailable = false;        
        [DataMember]
        private string m_interlockDescr = null;
        /// <summary>
        /// Set only by the constructor and exposed read-only through RequiredPasswordComplexity.
        /// </summary>
        [DataMember]
        private ATUserPasswordComplexity m_requiredPasswordComplexity;
        [DataMember]
        private String m_roomNumber = null;
        [DataMember]
        private Hashtable m_loginSystemTypeList = null;
        /// <summary>
        /// Holds its DateTimeKind as assigned, except after deserialization, when
        /// OnDeserializedMethod relabels it as UTC.
        /// </summary>
        [DataMember]
        private DateTime m_modifyTimeStamp;
        /// <summary>
        /// Not set by the constructor, so it is null until assigned. AddChangeListener refers to it
        /// by the field name string "m_virtualLines".
        /// </summary>
        [DataMember]
        private CFGVirtualLineCollectionParam m_virtualLines;


        // Directory Object
        [DataMember]
        private String m_telephoneNumber = "";
        /// <summary>
        /// The directory fields default to empty strings, whereas the fields above default to null.
        /// Code reading them after construction can therefore skip null checks only for this group.
        /// </summary>
        [DataMember]
        private String m_mobileTelephoneNumber = "";
        [DataMember]
        private String m_homeOfficeNumber = "";
        [DataMember]
        private String m_homePhoneNumber = "";
        [DataMember]
        private String m_faxNumber = "";
        [DataMember]
        private String m_email = "";
        [DataMember]
        private String m_department = "";
        [DataMember]
        private String m_company = "";
        [DataMember]
        private String m_street = "";
        [DataMember]
        private String m_salutation = "";
        [DataMember]
        private String m_title = "";
        [DataMember]
        private String m_position = "";
		[DataMember]
        private String m_postalCode = "";
        [DataMember]
        private String m_city = "";
        [DataMember]
        private String m_country = "";
        [DataMember]
        private String m_userDefined1 = "";
        [DataMember]
        private String m_userDefined2 = "";
        [DataMember]
        private String m_userDefined3 = "";
        [DataMember]
        private String m_userDefined4 = "";
        /// <summary>
        /// The primary line source starts at 1 and the old value at -1. Neither is checked against
        /// PrimaryLineSourceList.
        /// </summary>
        [DataMember]
        private int m_primaryLineSource = 1;        
        [DataMember]
        private int m_oldPrimaryLineSource = -1;        
        [DataMember]
        private Hashtable m_primaryLineSourceList = new Hashtable();

        // Einstellungen aus der UMSUser-Config
        [DataMember]
        private bool m_umsUserConfigNotAvailable = true;
        /// <summary>
        /// The UMS availability flags all start true, and the constructor leaves them that way.
        /// </summary>
        [DataMember]
        private bool m_umsUserConfigSmsAvailable = true;
        [DataMember]
        private bool m_umsUserConfigVoiceMailAvailable = true;
        [DataMember]
        private bool m_umsUserConfigFaxAvailable = true;

        /// <summary>
        /// Starts true. Setting Photo does not change this flag, and this flag does not change
        /// Photo.
        /// </summary>
        [DataMember]
        private bool m_updatePhoto = true;

        /// <summary>
        /// Marked with EnumMember and no explicit value, so each member is serialized by its name.
        /// Renaming a member therefore changes the serialized form.
        /// </summary>
        [DataContract]
        public enum emAccessType
        {
            [EnumMember]
            NO_ACCESS,
            [EnumMember]
            IMAP,
            [EnumMember]
            MAPI,
            [EnumMember]
            INTEGRIERT,
            [EnumMember]
            INTEGRIERT_ONLY_VOICE
        }

        /// <summary>
        /// Not set by the constructor, so it holds the enum's zero value, NO_ACCESS, until
        /// assigned.
        /// </summary>
        [DataMember]
        private emAccessType m_accessType;
        [DataMember]
        private string m_cfgUserMailBoxUserName;
        [DataMember]
        private int m_cfgUserMailBoxUserGroupID;
        [DataMember]
        private string m_cfgUserVoiceMailCallNumber;
        [DataMember]
        private int m_cfgUserVoiceMailCallGroupID;
        [DataMember]
        private string m_cfgUserDirectAccessCallNumber;
        [DataMember]
        private int m_cfgUserDirectAccessGroupID;
        [DataMember]
        private string m_cfgUserFaxNumber;
        [DataMember]
        private int m_cfgUserFaxGroupID;
        [DataMember]
        private string m_cfgUserSMSSenderCallNumber;
        [DataMember]
        private int m_cfgUserSMSSenderCallNumberGroupID;
        [DataMember]
        private string m_cfgUserSMSReceiverCallNumber;
        [DataMember]
        private int m_cfgUserSMSReceiverCallNumberGroupID;

        /// <summary>
        /// The constructor sets both SIP values to empty strings through their properties.
        /// </summary>
        [DataMember]
        private string m_sipUsername;
        [DataMember]
        private string m_sipPassword;

        /// <summary>
        /// Not set by either constructor, so it stays null until assigned.
        /// </summary>
        [DataMember]
        private string m_windowsAccountSid;


        /// <summary>
        /// Order 1 places this member after all unordered members and before XmppAddress, which is
        /// Order 2. When reading, the XmppAddress setter therefore runs last and replaces
        /// AccountName with the normalized address whenever that address is non-blank.
        /// </summary>
        [DataMember(Order = 1)]
        public string AccountName 
        {
            get; set;
        }

        public bool AllowOtherLogin 
        {
            get { return m_allowOtherLogin; }
            set { m_allowOtherLogin = value; }
        }

        public bool AllowWindowsLogin 
        {
            get { return m_allowWinLogin; }
            set { m_allowWinLogin = value; }
        }

        public bool AllowXServerLogin 
        {
            get { return m_allowXServerLogin; }
            set { m_allowXServerLogin = value; }
        }

        public bool SendCredentialsMail 
        {
            get { return m_sendCredentialsMail; }
            set { m_sendCredentialsMail = value; }
        }

        /// <summary>
        /// Only the constructors and the deserializer assign this property, through its private
        /// setter.
        /// </summary>
        [DataMember]
        public bool AuthUserLocked 
        {
            get; private set;
        }
        
        /// <summary>
        /// DateTime.MinValue means no unlock time was given. After deserialization its Kind is
        /// forced to UTC without shifting the ticks.
        /// </summary>
        [DataMember]
        public DateTime AuthUserUnlockDateTime
        {
            get; private set;
        }

        public emAccessType CfgMailBoxAccessType 
        {
            get { return m_accessType; }
            set { m_accessType = value; }
        }

        public string CfgUserDirectAccessCallNumber 
        {
            get { return m_cfgUserDirectAccessCallNumber; }
            set { m_cfgUserDirectAccessCallNumber = value; }
        }

        public int CfgUserDirectAccessGroupId 
        {
            get { return m_cfgUserDirectAccessGroupID; }
            set { m_cfgUserDirectAccessGroupID = value; }
        }

        public int CfgUserFaxGroupId 
        {
            get { return m_cfgUserFaxGroupID; }
            set { m_cfgUserFaxGroupID = value; }
        }

        public string CfgUserFaxNumber 
        {
            get { return m_cfgUserFaxNumber; }
            set { m_cfgUserFaxNumber = value; }
        }

        public int CfgUserMailBoxUserGroupId 
        {
            get { return m_cfgUserMailBoxUserGroupID; }
            set { m_cfgUserMailBoxUserGroupID = value; }
        }

        public string CfgUserMailBoxUserName 
        {
            get { return m_cfgUserMailBoxUserName; }
            set { m_cfgUserMailBoxUserName = value; }
        }

        public string CfgUserSmsReceiverCallNumber 
        {
            get { return m_cfgUserSMSReceiverCallNumber; }
            set { m_cfgUserSMSReceiverCallNumber = value; }
        }

        public int CfgUserSmsReceiverCallNumberGroupId 
        {
            get { return m_cfgUserSMSReceiverCallNumberGroupID; }
            set { m_cfgUserSMSReceiverCallNumberGroupID = value; }
        }

        public string CfgUserSmsSenderCallNumber 
        {
            get { return m_cfgUserSMSSenderCallNumber; }
            set { m_cfgUserSMSSenderCallNumber = value; }
        }

        public int CfgUserSmsSenderCallNumberGroupId 
        {
            get { return m_cfgUserSMSSenderCallNumberGroupID; }
            set { m_cfgUserSMSSenderCallNumberGroupID = value; }
        }

        public int CfgUserVoiceMailCallGroupId 
        {
            get { return m_cfgUserVoiceMailCallGroupID; }
            set { m_cfgUserVoiceMailCallGroupID = value; }
        }

        public string CfgUserVoiceMailCallNumber 
        {
            get { return m_cfgUserVoiceMailCallNumber; }
            set { m_cfgUserVoiceMailCallNumber = value; }
        }

        public string City 
        {
            get { return m_city; }
            set { m_city = value; }
        }


        public string Company 
        {
            get { return m_company; }
            set { m_company = value; }
        }

        public string Country 
        {
            get { return m_country; }
            set { m_country = value; }
        }

        public string Department 
        {
            get { return m_department; }
            set { m_department = value; }
        }

        /// <summary>
        /// The three client version strings start null and carry no logic of their own.
        /// </summary>
        [DataMember]
        public string DesktopClientDisplayVersion 
        {
            get; set;
        }

        public string Email 
        {
            get { return m_email; }
            set { m_email = value; }
        }

        /// <summary>
        /// Its setter is private, and nothing in this class assigns it except the constructor,
        /// which sets it to null.
        /// </summary>
        [DataMember]
        public string ErrorMessage 
        {
            get; private set;
        }

        public string FaxNumber 
        {
            get { return m_faxNumber; }
            set { m_faxNumber = value; }
        }
      
        public string FirstName 
        {
            get { return m_firstName; }
            set { m_firstName = value; }
        }

        public string LastName 
        {
            get { return m_lastName; }
            set { m_lastName = value;}
        }

        public string LastLoginDate 
        {
            get { return m_lastLoginDate; }
            set { m_lastLoginDate = value; }
        }

        [DataMember]
        public string MobileClientDisplayVersion 
        {
            get; set;
        }

        [DataMember]
        public string MacClientDisplayVersion
        {
            get; set;
        }

        public string HomeOfficeNumber 
        {
            get { return m_homeOfficeNumber; }
            set { m_homeOfficeNumber = value; }
        }

        public string HomePhoneNumber 
        {
            get { return m_homePhoneNumber; }
            set { m_homePhoneNumber = value; }
        }

        public bool Interlock 
        {
            get { return m_bInterlock; }
            set { m_bInterlock = value; }
        }

        public string InterlockDescr 
        {
            get { return m_interlockDescr; }
            set { m_interlockDescr = value; }
        }

        [DataMember]
        public string Language 
        {
            get; set;
        }

        /// <summary>
        /// The private setter means callers can change entries but cannot swap in another
        /// dictionary.
        /// </summary>
        [DataMember]
        public Dictionary<string, string> Languages 
        {
            get; private set;
        }

        /// <summary>
        /// Read-only property returning the stored table itself, so callers can add or remove
        /// entries in place.
        /// </summary>
        public Hashtable LoginSystemTypeList 
        {
            get { return m_loginSystemTypeList; }
        }

        public string MobileTelephoneNumber 
        {
            get { return m_mobileTelephoneNumber; }
            set { m_mobileTelephoneNumber = value; }
        }

        /// <summary>
        /// The setter keeps whatever Kind the caller passes. Only deserialization forces UTC.
        /// </summary>
        public DateTime ModifyTimeStamp 
        {
            get { return m_modifyTimeStamp; }
            set { m_modifyTimeStamp = value; }
        }

        /// <summary>
        /// Starts at -1 and is not updated automatically when PrimaryLineSource changes.
        /// </summary>
        public int OldPrimaryLineSource 
        {
            get { return m_oldPrimaryLineSource; }
            set { m_oldPrimaryLineSource = value; }
        }

        /// <summary>
        /// Password and PasswordConfirm are stored independently. This class neither compares them
        /// nor applies RequiredPasswordComplexity.
        /// </summary>
        public string Password 
        {
            get { return m_password; }
            set { m_password = value; }
        }

        public bool PasswordChanged 
        {
            get { return m_passwordChanged; }
            set { m_passwordChanged = value; }
        }

        public string PasswordConfirm 
        {
            get { return m_passwordConfirm; }
            set { m_passwordConfirm = value; }
        }

        /// <summary>
        /// A plain auto-property with no check or transformation.
        /// </summary>
        [DataMember]
        public string Photo 
        {
            get; set;
        }

        public string Position 
        {
            get { return m_position; }
            set { m_position = value; }
        }

		public string PostalCode
        {
            get { return m_postalCode; }
            set { m_postalCode = value; }
        }

        /// <summary>
        /// Accepts any integer. Nothing here checks it against PrimaryLineSourceList.
        /// </summary>
        public int PrimaryLineSource 
        {
            get { return m_primaryLineSource; }
            set { m_primaryLineSource = value;}
        }

        public Hashtable PrimaryLineSourceList 
        {
            get { return m_primaryLineSourceList; }
        }

        /// <summary>
        /// A flags value holding several roles at once. The two bool properties below each test or
        /// toggle a single bit.
        /// </summary>
        [DataMember]
        public ATUserRelationshipRoleEnum RelationshipRole
        {
            get; set;
        }

        /// <summary>
        /// Reads true only when the Assistant bits are all set. The setter ORs them in or masks
        /// them out and leaves the other roles untouched. For example, a role of Assistant|Vip
        /// becomes Vip after setting this to false.
        /// </summary>
        public bool RelationshipRoleAssistant
        {
            get { return (RelationshipRole & ATUserRelationshipRoleEnum.Assistant) == ATUserRelationshipRoleEnum.Assistant; }
            set { RelationshipRole = value ? (RelationshipRole | ATUserRelationshipRoleEnum.Assistant) : (RelationshipRole & ~ATUserRelationshipRoleEnum.Assistant); }
        }

        /// <summary>
        /// Behaves like RelationshipRoleAssistant, but on the Vip bit. Setting it to true when it
        /// is already set leaves the role unchanged.
        /// </summary>
        public bool RelationshipRoleVip
        {
			get { return (RelationshipRole & ATUserRelationshipRoleEnum.Vip) == ATUserRelationshipRoleEnum.Vip; }
            set 
            {
                if (value) 
                {
                    RelationshipRole = RelationshipRole | ATUserRelationshipRoleEnum.Vip;
                }
                else 
                {
                    RelationshipRole = RelationshipRole & ~ATUserRelationshipRoleEnum.Vip;
                }
            }
        }

        /// <summary>
        /// Has no setter, so the value fixed at construction or read at deserialization cannot be
        /// changed through the property.
        /// </summary>
        public ATUserPasswordComplexity RequiredPasswordComplexity 
        {
            get { return m_requiredPasswordComplexity; }
        }

        public String RoomNumber 
        {
            get { return m_roomNumber; }
            set { m_roomNumber = value; }
        }

        public String Salutation
        {
            get { return m_salutation; }
            set { m_salutation = value; }
        }

        public String Street 
        {
            get { return m_street; }
            set { m_street = value; }
        }

        public String SystemID 
        {
            get { return m_systemID; }
            set { m_systemID = value;}
        }

        public String SystemType 
        {
            get { return m_systemType; }
            set	{ m_systemType = value; }
        }

        public String TelephoneNumber 
        {
            get { return m_telephoneNumber; }
            set { m_telephoneNumber = value;}
        }

        public bool TelephonyNotAvailable 
        {
            get { return m_telephonyNotAvailable; }
            set { m_telephonyNotAvailable = value; }
        }

        public String Title 
        {
            get { return m_title; }
            set { m_title = value; }
        }

        public bool UMSUserConfigFaxAvailable 
        {
            get { return m_umsUserConfigFaxAvailable; }
            set { m_umsUserConfigFaxAvailable = value; }
        }

        public bool UMSUserConfigNotAvailable 
        {
            get { return m_umsUserConfigNotAvailable; }
            set { m_umsUserConfigNotAvailable = value; }
        }

        public bool UMSUserConfigSmsAvailable 
        {
            get { return m_umsUserConfigSmsAvailable; }
            set { m_umsUserConfigSmsAvailable = value; }
        } 

        public bool UMSUserConfigVoiceMailAvailable 
        {
            get { return m_umsUserConfigVoiceMailAvailable; }
            set { m_umsUserConfigVoiceMailAvailable = value; }
        }

        public bool UpdatePhoto 
        {
            get { return m_updatePhoto; }
            set { m_updatePhoto = value; }
        }

        public String UserDefined1 
        {
            get { return m_userDefined1; }
            set { m_userDefined1 = value; }
        }

        public String UserDefined2 
        {
            get { return m_userDefined2; }
            set { m_userDefined2 = value;}
        }

        public String UserDefined3 
        {
            get { return m_userDefined3; }
            set { m_userDefined3 = value;}
        }

        public String UserDefined4 
        {
            get { return m_userDefined4; }
            set { m_userDefined4 = value;}
        }

        public CFGVirtualLineCollectionParam VirtualLines 
        {
            get { return m_virtualLines; }
            set { m_virtualLines = value;}
        }

        /// <summary>
        /// The minimum length in VoicemailPinMinLength is not enforced here, and assigning a PIN
        /// does not raise VoicemailPinChanged.
        /// </summary>
        public String VoicemailPin 
        {
            get { return m_voicemailPin; }
            set { m_voicemailPin = value; }
        }

        public bool VoicemailPinChanged 
        {
            get { return m_voicemailPinChanged; }
            set { m_voicemailPinChanged = value; }
        }

        /// <summary>
        /// Taken from the constructor argument. The private setter keeps it fixed apart from
        /// deserialization.
        /// </summary>
        [DataMember]
        public int VoicemailPinMinLength 
        {
            get; private set;
        }

        public String WindowsAccountName 
        {
            get { return m_windowsAccountName; }
            set	{ m_windowsAccountName = value; }
        }

        public string WindowsAccountSid
        {
            get { return m_windowsAccountSid; }
            set { m_windowsAccountSid = value; }
        }

        /// <summary>
        /// Normalizes every non-blank value before storing it, and stores that same value into
        /// AccountName. Blank input clears the address but leaves AccountName as it was.
        /// </summary>
        [DataMember(Order = 2)]
        public String XmppAddress 
        {
            get { return xmppAddress; }
            set 
            {
                // Null, empty and whitespace-only input all become an empty string, so the getter
                // never returns null once this setter has run.
                if (String.IsNullOrWhiteSpace(value))
                {
                    xmppAddress = String.Empty;
                    return;
                }
                // Removes every space, not just the outer ones. For example, " al ice@host "
                // becomes "alice@host".
                value = value.Trim().Replace(" ", String.Empty);
                // Loops because a single Replace scans without overlap. For example, "a@@@b"
                // becomes "a@@b" on the first pass and "a@b" on the second.
                while (value.IndexOf("@@") != -1)
                {
                    value = value.Replace("@@", "@");
                }
                // AccountName = XmppAddress
                AccountName = xmppAddress = value;
            }
        }

        /// <summary>
        /// Splits the address at its first '@'. The domain part includes that '@', and an empty
        /// string means the address has no domain.
        /// </summary>
        public String XmppAddressDomain 
        {
            get
            {
                if (String.IsNullOrWhiteSpace(XmppAddress) || !XmppAddress.Contains("@"))
                {
                    return String.Empty;    //Empty steht für ungültig
                }
                // Keeps the '@'. For example, "alice@host" returns "@host", and "a@b@c" returns
                // "@b@c".
                return XmppAddress.Substring(XmppAddress.IndexOf('@')) ;
            }

            set
            {
                // Applies when the address is blank or has no '@'. A non-null value then builds
                // "@" plus the cleaned domain, so an existing local part such as "alice" is not
                // kept.
                if (String.IsNullOrWhiteSpace(XmppAddress) || !XmppAddress.Contains("@"))
                {
                    if (value == null)
                    {
                        XmppAddress = String.Empty;
                    }
                    
                    else 
                    {
                        // Strips any '@' from the input, so setting " @host " gives "@host".
                        XmppAddress = "@" + value.Trim().Replace("@", String.Empty);
                    }
                        
                }

                else if (value == null)
                {
                    // A null domain removes the domain and keeps only the local part. For example,
                    // "alice@host" becomes "alice".
                    XmppAddress = XmppAddress.Split('@')[0].Trim();
                }

                else
                {
                    // Replaces only the domain. For example, "alice@host" with the value "other"
                    // becomes "alice@other". A whitespace-only value leaves "alice@", which the
                    // XmppAddress setter stores unchanged.
                    XmppAddress = XmppAddress.Split('@')[0].Trim() + "@" + value.Trim().Replace("@", String.Empty);
                }
            }

        }

        /// <summary>
        /// Returns the text before the first '@'. An address with no '@' counts entirely as the
        /// local part.
        /// </summary>
        public String XmppAddressLocal 
        {
            get
            {
                if (String.IsNullOrWhiteSpace(XmppAddress))
                {
                    return String.Empty;
                }
                // For example, "alice@host" gives "alice", "@host" gives an empty string, and
                // "alice" gives "alice".
                return XmppAddress.Split('@')[0].Trim();
            }

            set
            {
                // With no domain present, the value becomes the whole address, so a null value
                // clears the address.
                if (String.IsNullOrWhiteSpace(XmppAddress) || !XmppAddress.Contains("@"))
                {
                    if (value == null)
                    {
                        XmppAddress = String.Empty;
                    }
                    else
                    {
                        // Strips any '@' from the input, so setting "bo@b" gives "bob".
                        XmppAddress = value.Trim().Replace("@", String.Empty);
                    }
                        
                }

                else if (value == null)
                {
                    // A null local part keeps only the domain with its '@'. For example,
                    // "alice@host" becomes "@host".
                    XmppAddress =  XmppAddress.Substring(XmppAddress.IndexOf('@'));
                }

                else
                {
                    // Swaps the local part and keeps everything from the first '@' onward. For
                    // example, setting "bob" on "alice@host" gives "bob@host".
                    XmppAddress = value.Trim().Replace("@", String.Empty) + XmppAddress.Substring(XmppAddress.IndexOf('@') );
                }
            }
        }

        /// <summary>
        /// Plain storage. Unlike XmppAddress, neither SIP value is trimmed or checked.
        /// </summary>
        public String SIPUsername 
        {
            get { return m_sipUsername; }
            set {
                m_sipUsername = value;
                }
        }

        public String SIPPassword
        {
            get { return m_sipPassword; }
            set
            {
                m_sipPassword = value;
            }
        }

        /// <summary>
        /// Runs after the data-contract serializer has filled every member of this object, so both
        /// timestamps already hold their stored values.
        /// </summary>
        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            // SpecifyKind changes only the Kind label, not the ticks. A stored 12:00 therefore
            // becomes 12:00 UTC rather than being converted from local time.
            m_modifyTimeStamp = DateTime.SpecifyKind(m_modifyTimeStamp, DateTimeKind.Utc);
            AuthUserUnlockDateTime = DateTime.SpecifyKind(AuthUserUnlockDateTime, DateTimeKind.Utc);
        }

        /// <summary>
        /// Joins the last and first names as "Last, First".
        /// </summary>
        public override string ToString() 
        {
            // Trimming spaces and commas from both ends covers missing names. For example, a null
            // LastName with FirstName "John" gives "John", a null FirstName gives "Doe", and both
            // missing gives an empty string.
            return (LastName + ", " + FirstName).Trim(' ',',');
        }

        /// <summary>
        /// Backing store for XmppAddress. It is not a data member itself, so its value is restored
        /// only through the XmppAddress setter during deserialization.
        /// </summary>
        private string xmppAddress;
    }
}
