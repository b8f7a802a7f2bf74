using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using CALBEREL.Atlas;
using CALBEREL.Atlas.User;

namespace CALBEREL.Atlas.Visualization.Config.Administrator
{
    /// <summary>
    /// used to define data of an administrator
    /// </summary>
    [DataContract()]
    public class CFGAdministrator : ATVisualParamObject
    {
        /// <summary>
        /// the visualization parameter is used to edit the accountname
        /// </summary>
        public const string ParamAccountname = "Accountname";

        /// <summary>
        /// the visualization parameter is used to edit the description
        /// </summary>
        public const string ParamDescription = "Description";

        /// <summary>
        /// the visualization parameter is used to edit the eMail
        /// </summary>
        public const string ParamEMail = "EMail";

        /// <summary>
        /// the visualization parameter is used to edit the firstname
        /// </summary>
        public const string ParamFirstname = "Firstname";

        /// <summary>
        /// the visualization parameter is used to edit the lastname
        /// </summary>
        public const string ParamLastname = "Lastname";

        /// <summary>
        /// the visualization parameter is used to edit list with assigned administrator branches
        /// </summary>
        public const string ParamListBranches = "ListBranches";

        /// <summary>
        /// the visualization parameter is used to edit the lock description
        /// </summary>
        public const string ParamLockDescription = "LockDescription";

        /// <summary>
        /// the visualization parameter is used to edit the locked state
        /// </summary>
        public const string ParamLocked = "Locked";

        /// <summary>
        /// the visualization parameter is used to edit the password
        /// </summary>
        public const string ParamPassword = "Password";

        /// <summary>
        /// the visualization parameter is used to edit the admin role "Config Connector"
        /// </summary>
        public const string ParamRoleConfigConnector = "RoleConfigConnector";

        /// <summary>
        /// the visualization parameter is used to edit the admin role "Config Voicemail"
        /// </summary>
        public const string ParamRoleConfigVoicemail = "RoleConfigVoicemail";

        /// <summary>
        /// the visualization parameter is used to edit the admin role "Config Workgroups"
        /// </summary>
        public const string ParamRoleConfigWorkgroups = "RoleConfigWorkgroups";

        /// <summary>
        /// the visualization parameter is used to edit the admin role "Dashboard Designer"
        /// </summary>
        public const string ParamRoleDashboardDesigner = "RoleDashboardDesigner";

        /// <summary>
        /// the visualization parameter is used to edit the admin role "Dataprotection Officer"
        /// </summary>
        public const string ParamRoleDataProtectionOfficer = "RoleDataProtectionOfficer";

        /// <summary>
        /// the visualization parameter is used to edit the admin role "Superadmin"
        /// </summary>
        public const string ParamRoleSuperadmin = "RoleSuperadmin";

        /// <summary>
        /// the visualization parameter is used to edit the admin role "TeamDesk Editor"
        /// </summary>
        public const string ParamRoleTeamDeskEditor = "RoleTeamDeskEditor";

        /// <summary>
        /// the accountname
        /// </summary>
        [DataMember()]
        private string accountname;

        /// <summary>
        /// the description
        /// </summary>
        [DataMember()]
        private string description;

        /// <summary>
        /// the eMail
        /// </summary>
        [DataMember()]
        private string email;

        /// <summary>
        /// the firstname
        /// </summary>
        [DataMember()]
        private string firstname;

        /// <summary>
        /// the id
        /// </summary>
        [DataMember()] // no need to edit this through the visualization
        private string id;

        /// <summary>
        /// the lastname
        /// </summary>
        [DataMember()]
        private string lastname;

        /// <summary>
        /// the lock description
        /// </summary>
        [DataMember()]
        private string lockDescription;

        /// <summary>
        /// the password
        /// </summary>
        [DataMember()]
        private string password;

        /// <summary>
        /// default constructor
        /// </summary>
        public CFGAdministrator() : base()
        {
            // Start with the mask rather than an empty string. The Password getter then reports a
            // password as present, and a client that sends the mask back unchanged leaves this
            // field untouched.
            password = "***************";

            // The setters below turn null into an empty string, so after construction every text
            // property is non-null. Id becomes the empty GUID, because null is not a valid GUID.
            Accountname = null;
            Description = null;
            EMail = null;
            Firstname = null;
            Id = null;
            IsDefaultAdmin = false;
            Lastname = null;
            // The setter is private, so this list is only created here. Callers add or remove
            // branches on this instance and cannot replace it.
            ListBranches = new List<ATVisualListItem>();
            Locked = false;
            LockDescription = null;
            // This only describes a new password. The setter does not check it, so any check
            // against this value is done by the consumer.
            PasswordComplexity = ATUserPasswordComplexity.Low;
            RoleConfigConnector = false;
            RoleConfigVoicemail = false;
            RoleConfigWorkgroups = false;
            RoleDashboardDesigner = false;
            RoleDataProtectionOfficer = false;
            RoleSuperadmin = false;
            RoleTeamDeskEditor = false;
        }

        /// <summary>
        /// constructor can be used to init an admin
        /// </summary>
        public CFGAdministrator(string id, string accountname, string description, string email, string firstname, string lastname, bool isDefaultAdmin, bool locked, bool roleSuperadmin) : this()
        {
            // setting some admin values
            Accountname = accountname;
            // Each assignment goes through its property setter, so these arguments are trimmed,
            // null becomes empty, and an invalid id becomes the empty GUID.
            Description = description;
            EMail = email;
            Firstname = firstname;
            Id = id;
            IsDefaultAdmin = isDefaultAdmin;
            Lastname = lastname;
            Locked = locked;
            // The other roles keep the false set by the default constructor. Only Superadmin can
            // be given here.
            RoleSuperadmin = roleSuperadmin;
        }

        /// <summary>
        /// the accountname
        /// </summary>
        public string Accountname
        {
            get { return accountname; }
            set
            {
                // A null value is stored as empty, so readers never need a null check. Whitespace
                // is trimmed, so " admin " and "admin" are stored the same.
                if (value == null)
                {
                    accountname = String.Empty;
                }
                else
                {
                    accountname = value.Trim();
                }
            }
        }

        /// <summary>
        /// the description
        /// </summary>
        public string Description
        {
            get { return description; }
            set 
            {
                if (value == null)
                {
                    description = string.Empty;
                }
                else
                {
                    description = value.Trim();
                }
            }
        }

        /// <summary>
        /// the eMail
        /// </summary>
        public string EMail
        {
            get { return email; }
            set
            {
                if (value == null)
                {
                    email = String.Empty;
                }
                else
                {
                    email = value.Trim();
                }
            }
        }

        /// <summary>
        /// the firstname
        /// </summary>
        public string Firstname
        {
            get { return firstname; }
            set 
            {
                if (value == null)
                {
                    firstname = String.Empty;
                }
                else
                {
                    firstname = value.Trim();
                }
            }
        }

        /// <summary>
        /// the id
        /// </summary>
        [DataMember()] // no need to edit this through the visualization
        public string Id
        {
            get { return id; }
            set
            {
                // Any value that is not a valid GUID, including null, is replaced silently by the
                // empty GUID, and no exception is thrown. An invalid id therefore cannot be told
                // apart from one that was never set.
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
        /// is default admin
        /// </summary>
        /// <returns> True if the admin is a default-admin - otherwise false</returns>
        [DataMember()]
        public bool IsDefaultAdmin { get; set; }

        /// <summary>
        /// the lastname
        /// </summary>
        public string Lastname
        {
            get { return lastname; }
            set 
            {
                if (value == null)
                {
                    lastname = String.Empty;
                }
                else
                {
                    lastname = value.Trim();
                }
            }
        }

        /// <summary>
        /// list of assigned branches
        /// </summary>
        [DataMember()]
        public List<ATVisualListItem> ListBranches { get; private set; }

        /// <summary>
        /// the lock description
        /// </summary>
        public string LockDescription
        {
            get { return lockDescription; }
            set 
            {
                if (value == null)
                {
                    lockDescription = String.Empty;
                }
                else
                {
                    lockDescription = value.Trim();
                }
            }
        }


        /// <summary>
        /// the locked status
        /// </summary>
        [DataMember()]
        public bool Locked { get; set; }

        /// <summary>
        /// the password
        /// </summary>
        [DataMember()]
        public string Password
        {
            get
            {
                // Never return the stored value. A non-empty password always reads back as the
                // fixed mask, so a serialized copy carries only the mask.
                if (String.IsNullOrEmpty(password))
                {
                    return String.Empty;
                }
                else
                {
                    return "***************";
                }
            }
            set
            {
                // A null or empty value clears the stored password.
                if (string.IsNullOrEmpty(value))
                {
                    password = String.Empty;
                }
                else
                {
                    // save only, if it is a new password
                    if (!value.Equals("***************"))
                    {
                        password = value;
                    }
                }
            }

        }

        /// <summary>
        /// the passwordcomplexity - used for new password only
        /// </summary>
        [DataMember()]
        public ATUserPasswordComplexity PasswordComplexity { get; set; }

        /// <summary>
        /// return the internal password of the administrator
        /// </summary>
        public string PasswordInternal
        {
            get
            {
                // This returns the stored value without the mask and may be null if the field was
                // never set. Unlike Password, this property has no DataMember, so the serializer
                // never reads it, although the field behind it is serialized.
                return password; 
            }
        }

        /// <summary>
        /// role "config connector" was set
        /// </summary>
        [DataMember()]
        public bool RoleConfigConnector { get; set; }

        /// <summary>
        /// role "config voicemail" was set
        /// </summary>
        [DataMember()]
        public bool RoleConfigVoicemail { get; set; }

        /// <summary>
        /// role "config workgroups" was set
        /// </summary>
        [DataMember()]
        public bool RoleConfigWorkgroups { get; set; }

        /// <summary>
        /// role "Dashboard Designer" was set
        /// </summary>
        [DataMember()]
        public bool RoleDashboardDesigner { get; set; }

        /// <summary>
        /// role "Dataprotection Officer" was set
        /// </summary>
        [DataMember()]
        public bool RoleDataProtectionOfficer { get; set; }

        /// <summary>
        /// role "Superadmin" was set
        /// </summary>
        [DataMember()]
        public bool RoleSuperadmin { get; set; }

        /// <summary>
        /// role "TeamDesk Editor" was set
        /// </summary>
        [DataMember()]
        public bool RoleTeamDeskEditor { get; set; }
        
        /// <summary>
        /// Add Changelistener
        /// </summary>
        public void AddChangeListener()
        {
            // This list names the parameters whose changes are reported under
            // "CFGAdministratorChanged". A new editable parameter must also be added here, or its
            // edits go unreported. Id, IsDefaultAdmin and PasswordComplexity are not included.
            this.AddChangeListener(new ATVisualParamChangeListener("CFGAdministratorChanged", new[] {ParamAccountname, ParamDescription, ParamEMail, ParamFirstname, ParamLastname, ParamListBranches, ParamLockDescription, ParamLocked, ParamPassword, ParamRoleConfigConnector, ParamRoleConfigVoicemail, ParamRoleConfigWorkgroups, ParamRoleDashboardDesigner, ParamRoleDataProtectionOfficer, ParamRoleTeamDeskEditor, ParamRoleSuperadmin }));
        }

        /// <summary>
        /// ToString of an Administrator
        /// </summary>
        /// <returns>Administratordisplayname</returns>
        public override string ToString()
        {
            // Missing name parts are removed: "Doe, " becomes "Doe", ", John" becomes "John", and
            // two empty names give "". A space or comma at the outer ends of the names is also
            // stripped.
            return (Lastname + ", " + Firstname).Trim(' ', ',');
        }
    }
}
