/*
 * Holds one connector's settings as data-contract objects. CFGConnectorParam keeps name, type,
 * description, an activation schedule and an active flag, and its constructor builds seven
 * sub-objects for account, directory, directory access, destination, file, options and line
 * creation. It passes each sub-object the lookup data it needs: config groups, dial parameters,
 * the PBX list and the domain name. Most string setters turn null into an empty string and trim,
 * and several replace invalid input with a default. The sub-object classes defined here implement
 * IExtensibleDataObject, so unknown serialized members survive a round trip.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.Visualization.Config.Connector
{
    [DataContract]
    public class CFGConnectorParam : ATVisualParamObject
    {
        /// <summary>
        /// String keys for the watched-property list in AddChangeListener; each one equals the name
        /// of the property it stands for.
        /// </summary>
        public const string ParamActivationAtDaysOfWeek = "ActivationAtDaysOfWeek";
        public const string ParamActivationInterval = "ActivationInterval";
        public const string ParamActivationStartTime = "ActivationStartTime";
        public const string ParamActivationEndTime = "ActivationEndTime";
        public const string ParamActive = "Active";
        public const string ParamConnectorType = "ConnectorType";
        public const string ParamDescription = "Description";
        public const string ParamName = "Name";

        /// <summary>
        /// Marked [DataMember] so deserialization writes stored text into these fields directly,
        /// bypassing the trimming setters; Description, Name and ConnectorTypeDisplayName are
        /// serialized only through them.
        /// </summary>
        [DataMember] private string connectorType;
        [DataMember] private string connectorTypeDisplayName;
        [DataMember] private string description;
        [DataMember] private string name;

        /// <summary>
        /// Every value goes through its property setter, so null strings arrive as empty and
        /// trimmed; the DataSets and lists are kept as the references passed in.
        /// </summary>
        public CFGConnectorParam(ATGuid guid,
                                 string name,
                                 string description,
                                 string connectorType,
                                 DataSet activationDaysOfWeek,
                                 string activationStartTime,
                                 string activationEndTime,
                                 string activationInterval,
                                 DataSet activationIntervals,
                                 DataSet configGroups,
                                 List<ATVisualListItem> dialParams,
                                 List<ATVisualListItem> pbx,
                                 bool active,
                                 string domainName)
        {
            Account = new CFGConnectorParam_Account();
            ActivationAtDaysOfWeek = activationDaysOfWeek;
            ActivationInterval = activationInterval;
            ActivationIntervals = activationIntervals;
            ActivationStartTime = activationStartTime;
            ActivationEndTime = activationEndTime;
            Active = active;
            AD = new CFGConnectorParam_AD();
            ADAccess = new CFGConnectorParam_ADAccess(domainName);
            ConnectorType = connectorType;
            // The setter stores null as an empty string, so the display name must be assigned
            // separately.
            ConnectorTypeDisplayName = null;
            Description = description;
            // Destination gets configGroups so its ConfigGroupGuid setter can mark the selected
            // row.
            Destination = new CFGConnectorParam_Destination(configGroups);
            File = new CFGConnectorParam_File();
            Guid = guid;
            Name = name;
            Options = new CFGConnectorParam_Options();
            OptionsLineCreation = new CFGConnectorParam_OptionsLineCreation(dialParams, pbx);
        }

        [DataMember] public CFGConnectorParam_Account Account { get; private set; }
        /// <summary>
        /// Days, start and end time and the interval are kept as raw DataSets and strings; nothing
        /// here parses or checks them.
        /// </summary>
        [DataMember] public DataSet ActivationAtDaysOfWeek { get; set; }
        [DataMember] public string ActivationInterval { get; set; }
        [DataMember] public DataSet ActivationIntervals { get; set; }
        [DataMember] public string ActivationStartTime { get; set; }
        [DataMember] public string ActivationEndTime { get; set; }
        [DataMember] public bool Active { get; set; }
        [DataMember] public CFGConnectorParam_AD AD { get; private set; }
        [DataMember] public CFGConnectorParam_ADAccess ADAccess { get; private set; }

        /// <summary>
        /// Null becomes an empty string and surrounding whitespace is removed, e.g. "  Csv " is
        /// stored as "Csv".
        /// </summary>
        [DataMember]
        public string ConnectorType
        {
            get { return this.connectorType; }
            set { this.connectorType = value == null ? string.Empty : value.Trim(); }
        }

        /// <summary>
        /// This property, Description and Name carry no DataMember; their backing fields do, and
        /// these setters apply the same null-to-empty and trim rule.
        /// </summary>
        public string ConnectorTypeDisplayName
        {
            get { return this.connectorTypeDisplayName; }
            set { this.connectorTypeDisplayName = value == null ? string.Empty : value.Trim(); }
        }

        public string Description
        {
            get { return this.description; }
            set { this.description = value == null ? string.Empty : value.Trim(); }
        }

        [DataMember] public CFGConnectorParam_Destination Destination { get; private set; }
        [DataMember] public CFGConnectorParam_File File { get; private set; }
        [DataMember] public ATGuid Guid { get; set; }

        public string Name
        {
            get { return this.name; }
            set { this.name = value == null ? string.Empty : value.Trim(); }
        }

        [DataMember] public CFGConnectorParam_Options Options { get; private set; }
        [DataMember] public CFGConnectorParam_OptionsLineCreation OptionsLineCreation { get; private set; }

        /// <summary>
        /// Registers one listener, named after this class, over the given names; the sub-objects
        /// are passed only by their property names, not by their inner members.
        /// </summary>
        public void AddChangeListener()
        {
            base.AddChangeListener(new ATVisualParamChangeListener(nameof(CFGConnectorParam),
                                                                   new[] {ParamActivationAtDaysOfWeek,
                                                                   ParamActivationEndTime,
                                                                   ParamActivationInterval,
                                                                   ParamActivationStartTime,
                                                                   ParamActive,
                                                                   ParamDescription,
                                                                   ParamName,
                                                                   nameof(Account),
                                                                   nameof(AD),
                                                                   nameof(ADAccess),
                                                                   nameof(Destination),
                                                                   nameof(File),
                                                                   nameof(Options),
                                                                   nameof(OptionsLineCreation) }));
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// File source settings whose setters keep Path non-null and trimmed and Delimiter within four
    /// allowed characters; both fields are serialized directly.
    /// </summary>
    [DataContract]
    public class CFGConnectorParam_File : IExtensibleDataObject
    {
        [DataMember] private string delimiter;
        [DataMember] private string path;

        /// <summary>
        /// Both setters run with null, giving Delimiter ";" and Path an empty string.
        /// </summary>
        public CFGConnectorParam_File()
        {
            Delimiter = null;
            Path = null;
        }

        /// <summary>
        /// Accepts only a single space, comma, semicolon or tab; anything else, null included,
        /// becomes a semicolon, so "|" or ", " is stored as ";". Unlike the other string setters it
        /// does not trim, because trimming would turn the space delimiter into an empty string.
        /// </summary>
        public string Delimiter
        {
            get { return this.delimiter; }
            set
            {
                if (value == null || (value != " " && value != "," && value != ";" && value != "\t"))
                {
                    this.delimiter = ";";
                }
                else
                {
                    this.delimiter = value;
                }
            }
        }

        public ExtensionDataObject ExtensionData { get; set; }

        public string Path
        {
            get { return this.path; }
            set { this.path = value == null ? string.Empty : value.Trim(); }
        }

        public override string ToString()
        {
            return "Delimiter = " + Delimiter + ", Path = " + Path;
        }
    }

    /// <summary>
    /// Account options: which logins are allowed and whether only for new users, how the login name
    /// and password are chosen, and the rename flag.
    /// </summary>
    [DataContract]
    public class CFGConnectorParam_Account : IExtensibleDataObject
    {
        /// <summary>
        /// Not a data member itself; it is serialized through the LoginPassword property.
        /// </summary>
        private string loginPassword;

        public enum LoginAccountNameTypes
        {
            File = 0, // from file
            mail = 1, // from mail AD-attribute
            sAMAccountName = 2 // from sAMAccountName AD-attribute
        }

        public enum LoginPasswordTypes
        {
            File = 0, // from file
            LoginName = 1, // same as login name
            Manual = 2, // manual
            Random = 3 // random password
        }

        /// <summary>
        /// Defaults allow both logins for every user, take the login name from the mail attribute
        /// and use a random password; LoginPassword starts empty.
        /// </summary>
        public CFGConnectorParam_Account()
        {
            AllowWindowsLogin = true;
            AllowWindowsLoginForNewUsersOnly = false;
            AllowXServerLogin = true;
            AllowXServerLoginForNewUsersOnly = false;
            AllowRenameUser = false;
            LoginAccountNameType = LoginAccountNameTypes.mail;
            LoginPassword = null;
            LoginPasswordType = LoginPasswordTypes.Random;
        }

        [DataMember] public bool AllowWindowsLogin { get; set; }
        [DataMember] public bool AllowWindowsLoginForNewUsersOnly { get; set; }
        [DataMember] public bool AllowXServerLogin { get; set; }
        [DataMember] public bool AllowXServerLoginForNewUsersOnly { get; set; }
        [DataMember] public bool AllowRenameUser { get; set; }
        public ExtensionDataObject ExtensionData { get; set; }
        [DataMember] public LoginAccountNameTypes LoginAccountNameType { get; set; }

        [DataMember]
        public string LoginPassword
        {
            get { return this.loginPassword; }
            // Null becomes empty but the text is not trimmed, so leading or trailing spaces stay
            // part of the password.
            set { this.loginPassword = value == null ? string.Empty : value; }
        }

        [DataMember] public LoginPasswordTypes LoginPasswordType { get; set; }

        /// <summary>
        /// The output shows LoginPassword only as a mask.
        /// </summary>
        public override string ToString()
        {
            // Prints "***" for any non-empty password and nothing for an empty one, so the length
            // is not shown.
            return "AllowWindowsLogin = " + AllowWindowsLogin + ", AllowWindowsLoginForNewUsersOnly = " +
                   AllowWindowsLoginForNewUsersOnly + ", AllowXServerLogin = " + AllowXServerLogin +
                   ", AllowXServerLoginForNewUsersOnly = " + AllowXServerLoginForNewUsersOnly +
                   ", LoginAccountNameType = " + LoginAccountNameType + ", LoginPassword = " +
                   (string.IsNullOrEmpty(LoginPassword) ? string.Empty : "***") +
                   ", LoginPasswordType = " + LoginPasswordType + ", AllowRenameUser = " + AllowRenameUser;
        }
    }

    [DataContract]
    public class CFGConnectorParam_Options : IExtensibleDataObject
    {
        public enum CreateLinesModes
        {
            Extended = 0,
            WithoutVerify = 1,
            WithVerify = 2
        }

        /// <summary>
        /// Defaults turn on line creation in WithoutVerify mode and line assignment for existing
        /// and new users; multiple lines, deletion, moving users and change-only mode are off.
        /// </summary>
        public CFGConnectorParam_Options()
        {
            AssignLines = true;
            AssignLinesForNewUsersOnly = false;
            AssignMultipleLines = false;
            CreateLines = true;
            CreateLinesMode = CreateLinesModes.WithoutVerify;
            DeleteLines = false;
            MoveUsers = false;
            OnlyChangeExistingAttributes = false;
        }

        [DataMember] public bool AssignLines { get; set; }
        [DataMember] public bool AssignLinesForNewUsersOnly { get; set; }
        [DataMember] public bool AssignMultipleLines { get; set; }
        [DataMember] public bool CreateLines { get; set; }
        [DataMember] public CreateLinesModes CreateLinesMode { get; set; }
        [DataMember] public bool DeleteLines { get; set; }
        public ExtensionDataObject ExtensionData { get; set; }
        [DataMember] public bool MoveUsers { get; set; }
        [DataMember] public bool OnlyChangeExistingAttributes { get; set; }

        public override string ToString()
        {
            return "AssignLines = " + AssignLines + ", AssignLinesForNewUsersOnly = " + AssignLinesForNewUsersOnly +
                   ", AssignMultipleLines = " + AssignMultipleLines + ", CreateLines = " + CreateLines +
                   ", CreateLinesMode = " + CreateLinesMode + ", DeleteLines = " + DeleteLines + ", MoveUsers = " +
                   MoveUsers + ", OnlyChangeExistingAttributes = " + OnlyChangeExistingAttributes;
        }
    }

    /// <summary>
    /// Directory query settings: search base, optional security group, recursion flag and a filter
    /// whose setter never leaves it blank.
    /// </summary>
    [DataContract]
    public class CFGConnectorParam_AD : IExtensibleDataObject
    {
        [DataMember] private string securityGroup;
        [DataMember] private string serverBase;
        [DataMember] private string serverFilter;

        /// <summary>
        /// int.ToString writes 0x30000000 in decimal, so the default filter is
        /// (&amp;(sAMAccountType=805306368)(telephoneNumber=*)): accounts of that type that have
        /// any telephoneNumber value. Static initializers run in textual order, so this field must
        /// stay above SERVERFILTER or the filter would be built with 0.
        /// </summary>
        public static readonly int SAM_NORMAL_USER_ACCOUNT = 0x30000000;

        // https://docs.microsoft.com/en-us/windows/desktop/AD/working-with-objectsids#sam-account-isgroup-and-groupscope-flag-values
        // https://ldap3.readthedocs.io/en/latest/searches.html?highlight=sam_normal_user_account
        public static readonly string SERVERFILTER =
            $"(&(sAMAccountType={SAM_NORMAL_USER_ACCOUNT.ToString()})(telephoneNumber=*))";

        /// <summary>
        /// SecurityGroup and ServerBase start empty, recursion is on, and the filter starts as
        /// SERVERFILTER.
        /// </summary>
        public CFGConnectorParam_AD()
        {
            SecurityGroup = null;
            Recursive = true;
            ServerBase = null;
            ServerFilter = SERVERFILTER;
        }

        public ExtensionDataObject ExtensionData { get; set; }
        [DataMember] public bool Recursive { get; set; }

        public string SecurityGroup
        {
            get { return this.securityGroup; }
            set { this.securityGroup = value == null ? string.Empty : value.Trim(); }
        }

        public string ServerBase
        {
            get { return this.serverBase; }
            set { this.serverBase = value == null ? string.Empty : value.Trim(); }
        }

        public string ServerFilter
        {
            get { return this.serverFilter; }
            set
            {
                // Null, empty or whitespace-only input reassigns SERVERFILTER through this same
                // setter; that value is not blank, so the recursion stops after one call and
                // stores it trimmed.
                if (string.IsNullOrWhiteSpace(value))
                {
                    ServerFilter = SERVERFILTER;
                }
                else
                {
                    this.serverFilter = value.Trim();
                }
            }
        }

        public override string ToString()
        {
            return "Recursive = " + Recursive + ", SecurityGroup = " + SecurityGroup + ", ServerBase = " + ServerBase +
                   ", ServerFilter = " + ServerFilter;
        }
    }

    /// <summary>
    /// Target config group chosen from the ConfigGroups DataSet; setting ConfigGroupGuid also
    /// updates the Selected column of its first table.
    /// </summary>
    [DataContract]
    public class CFGConnectorParam_Destination : IExtensibleDataObject
    {
        private string configGroupGuid;

        /// <summary>
        /// ConfigGroups must be assigned before ConfigGroupGuid, because the setter reads it to
        /// clear and set the Selected flags.
        /// </summary>
        public CFGConnectorParam_Destination(DataSet configGroups)
        {
            ConfigGroups = configGroups;
            ConfigGroupGuid = null;
        }

        /// <summary>
        /// Order = 2 places this after ConfigGroups (Order = 1) in serialized data, so on
        /// deserialization the DataSet is normally restored before this setter runs.
        /// </summary>
        [DataMember(Order = 2)]
        public string ConfigGroupGuid
        {
            get { return this.configGroupGuid; }
            set
            {
                // A valid value is stored as given; any other value is replaced by the text of the
                // empty guid.
                if (ATGuid.IsValidGuid(value))
                {
                    this.configGroupGuid = value;
                }
                else
                {
                    this.configGroupGuid = ATGuid.EmptyGuid().ToString();
                }

                // Rows.Find needs the first table to have a primary key, and the rows need a
                // Selected column. Every row is cleared first, so at most one row stays selected;
                // Find uses the value as passed, not the normalized one.
                if (ConfigGroups != null)
                {
                    foreach (DataRow row in ConfigGroups.Tables[0].Rows)
                    {
                        row["Selected"] = false;
                    }

                    DataRow selected = null;
                    if ((selected = ConfigGroups.Tables[0].Rows.Find(value)) != null)
                    {
                        selected["Selected"] = true;
                    }
                }
            }
        }

        [DataMember(Order = 1)] public DataSet ConfigGroups { get; private set; }

        public ExtensionDataObject ExtensionData { get; set; }

        public override string ToString()
        {
            return ConfigGroupGuid;
        }
    }

    /// <summary>
    /// Line-creation choices: dial parameter and PBX lists whose items carry a Selected flag, plus
    /// a PBX auto-configuration mode and an extra integer.
    /// </summary>
    [DataContract]
    public class CFGConnectorParam_OptionsLineCreation : IExtensibleDataObject
    {
        /// <summary>
        /// The lists are stored as passed and may be null; auto configuration starts at
        /// Verify_Device with PBXAutoConfigExt 0.
        /// </summary>
        public CFGConnectorParam_OptionsLineCreation(List<ATVisualListItem> dialParams, List<ATVisualListItem> pbx)
        {
            DialParams = dialParams;
            PBX = pbx;
            PBXAutoConfig = ATTPBXAutoConfig.Verify_Device;
            PBXAutoConfigExt = 0;
        }

        [DataMember] public List<ATVisualListItem> DialParams { get; private set; }
        public ExtensionDataObject ExtensionData { get; set; }
        [DataMember] public List<ATVisualListItem> PBX { get; private set; }
        [DataMember] public ATTPBXAutoConfig PBXAutoConfig { get; set; }
        [DataMember] public int PBXAutoConfigExt { get; set; }

        public override string ToString()
        {
            // Each list prints only the Value of its selected items, sorted by Tag and joined by
            // ", ", or NULL when the list is missing. Example: (Tag 2, "B", selected), (Tag 1,
            // "A", selected) and (Tag 3, "C", unselected) give "DialParams = A, B".
            return $"{nameof(DialParams)} = " + (DialParams == null
                       ? "NULL"
                       : string.Join(", ",
                                     from i in DialParams where i.Selected orderby i.Tag select i.Value)) +
                   ", " + $"{nameof(PBX)} = " + (PBX == null
                                                     ? "NULL"
                                                     : string.Join(", ",
                                                                   from i in PBX
                                                                   where i.Selected
                                                                   orderby i.Tag
                                                                   select i.Value)) + $", {nameof(PBXAutoConfig)} = " +
                   PBXAutoConfig + $", {nameof(PBXAutoConfigExt)} = " + PBXAutoConfigExt;
        }
    }
}
