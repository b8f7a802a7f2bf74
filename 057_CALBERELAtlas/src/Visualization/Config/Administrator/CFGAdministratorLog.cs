using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.Administrator
{
    /// <summary>
    /// an administrator log entry - used if an administrator changes VELRILIXConfig parameters and logging is activated
    /// </summary>
    [DataContract()]
    public class CFGAdministratorLog : ATVisualParamObject
    {
        /// <summary>
        /// the admin - this is the accountname
        /// </summary>
        [DataMember()]
        private string admin;

        /// <summary>
        /// the changed object
        /// </summary>
        [DataMember()]
        private string changedObject;

        /// <summary>
        /// the changed object container
        /// </summary>
        [DataMember()]
        private string changedObjectContainer;

        /// <summary>
        /// the description
        /// </summary>
        [DataMember()]
        private string description;

        /// <summary>
        /// default constructor
        /// </summary>
        public CFGAdministratorLog() : base()
        {
            // The setters turn null into an empty string, so text fields are non-null after
            // construction. Created uses DateTime.MinValue to mean "not set".
            Admin = null;
            ChangedObject = null;
            ChangedObjectContainer = null;
            Created = DateTime.MinValue;
            Description = null;
            RoleSuperadmin = false;
        }

        /// <summary>
        /// constructor can be used to init a log entry
        /// </summary>
        public CFGAdministratorLog(string admin, string changedObject, string changedObjectContainer, DateTime created, string description, bool roleSuperadmin)
        {
            // setting some values
            Admin = admin;
            // This constructor does not chain to this(), but every field is assigned through its
            // setter, so the same null and trim rules apply.
            ChangedObject = changedObject;
            ChangedObjectContainer = changedObjectContainer;
            // This value is stored as given. Its DateTimeKind is only forced to Utc after
            // deserialization.
            Created = created;
            Description = description;
            RoleSuperadmin = roleSuperadmin;
        }

        /// <summary>
        /// the admin
        /// </summary>
        public string Admin
        {
            get { return admin; }
            set
            {
                // A null value is stored as empty, and whitespace around the value is trimmed.
                if (value == null)
                {
                    admin = String.Empty;
                }
                else
                {
                    admin = value.Trim();
                }
            }
        }

        /// <summary>
        /// the changed object - this is the displayname
        /// </summary>
        public string ChangedObject
        {
            get { return changedObject; }
            set
            {
                if (value == null)
                {
                    changedObject = String.Empty;
                }
                else
                {
                    // This holds a display name, not an id, so entries stay readable after the
                    // object is renamed or deleted, but they cannot be reliably matched to the
                    // object.
                    changedObject = value.Trim();
                }
            }
        }

        /// <summary>
        /// the changed object container
        /// </summary>
        public string ChangedObjectContainer
        {
            get { return changedObjectContainer; }
            set
            {
                if (value == null)
                {
                    changedObjectContainer = String.Empty;
                }
                else
                {
                    changedObjectContainer = value.Trim();
                }
            }
        }

        /// <summary>
        /// the creation DateTime
        /// </summary>
        [DataMember()]
        public DateTime Created { get; set; }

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
                    description = String.Empty;
                }
                else
                {
                    description = value.Trim();
                }
            }
        }

        /// <summary>
        /// the role superadmin
        /// </summary>
        [DataMember()]
        public bool RoleSuperadmin { get; set; }

        /// <summary>
        /// called after deserialisation
        /// </summary>
        /// <param name="context"> data of streaming context</param>
        [OnDeserialized()]
        void OnDeserializedMethod(StreamingContext context)
        {
            // the kind is not transmitted via service call, otherwise created would be datekind "unspecified" here - atlas takes care about converting it to utc
            Created = DateTime.SpecifyKind(Created, DateTimeKind.Utc);
        }

        /// <summary>
        /// ToString
        /// </summary>
        /// <returns>text representation</returns>
        public override string ToString()
        {
            // This returns a fixed label and shows no content, which keeps log text out of any
            // display that calls ToString.
            return "CFGAdministratorLog";
        }
    }
}
