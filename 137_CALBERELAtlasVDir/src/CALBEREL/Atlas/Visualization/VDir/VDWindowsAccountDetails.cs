/*
 * Serializable description of a Windows account: a credential condition, enabled and lockout
 * flags, and the password-set, SID and user name strings. The string setters turn null into an
 * empty string and trim other values. A new instance therefore starts with empty strings rather
 * than null, Unknown credentials and both flags false.
 */
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.VDir
{
    [DataContract]
    public class VDWindowsAccountDetails : IExtensibleDataObject
    {
        [DataContract]
        public enum CredentialConditions
        {
            /// <summary>
            /// Der Status der Benutzerauthentifizierung ist nicht bekannt
            /// </summary>
            [EnumMember]
            Unknown = 0,
            /// <summary>
            /// Die Benutzerauthentifizierung ist gültig
            /// </summary>
            [EnumMember]
            Valid,
            /// <summary>
            /// Die Benutzerauthentifizierung ist ungültig
            /// </summary>
            [EnumMember]
            Invalid
        }


        /// <summary>
        /// The backing fields, not the properties, carry DataMember for the strings. When a data
        /// contract serializer reads them back it sets the fields directly, so deserialized values
        /// skip the null-to-empty and trimming done by the setters.
        /// </summary>
        [DataMember]
        private string lastPasswordSet;

        [DataMember]
        private string sid;

        [DataMember]
        private string userName;


        /// <summary>
        /// Konstruktor
        /// </summary>
        public VDWindowsAccountDetails()
        {
            CredentialCondition = CredentialConditions.Unknown;
            Enabled = false;
            IsAccountLockedOut = false;
            // Goes through the setter, so the field ends up as string.Empty, not null; the same
            // holds for Sid and UserName below.
            LastPasswordSet = null;
            Sid = null;
            UserName = null;
        }


        [DataMember]
        public CredentialConditions CredentialCondition { get; set; }


        [DataMember]
        public bool Enabled { get; set; }


        [DataMember]
        public bool IsAccountLockedOut { get; set; }


        /// <summary>
        /// Stored as text, not as a date; the setter only trims it and does not check its format.
        /// </summary>
        public string LastPasswordSet
        {
            get { return lastPasswordSet; }
            set { 
                if (value == null)
                {
                    lastPasswordSet = string.Empty;
                }
                else
                {
                    lastPasswordSet = value.Trim();
                }
            }
        }


        public string Sid
        {
            get { return sid; }
            set
            {
                if (value == null)
                {
                    sid = string.Empty;
                }
                else
                {
                    sid = value.Trim();
                }
            }
        }


        public string UserName
        {
            get { return userName; }
            // Example: "  admin  " is stored as "admin" and null is stored as "".
            set { 
                if (value == null)
                {
                    userName = string.Empty;
                }
                else
                {
                    userName = value.Trim();
                }
            }
        }


        /// <summary>
        /// IExtensibleDataObject Members
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }
    }
}
