/*
 * Carries a password request for one of two fixed account names, with Password and PasswordHash to
 * hold the result. The only public constructor takes the account name and rejects any other. Every
 * instance built in code therefore names one of those two accounts.
 */
using System;
using System.Runtime.Serialization;

using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.Visualization.Config.User
{
    /// <summary>
    /// Summary description for CFGUserGetPassword.
    /// </summary>
    [DataContract]
    public class CFGUserGetPassword : ATVisualParamObject
    {
        #region <<Constructor>>

        private CFGUserGetPassword()
        {
            // Set on the field directly because the User setter throws for every value other than
            // the two accepted names, an empty string included.
            user = string.Empty;
            Password = null;
            PasswordHash = null;
        }

        public CFGUserGetPassword(string user) : this()
        {
            // Goes through the private setter, so an unknown name makes the constructor throw.
            User = user;
        }

        #endregion

        #region <<Properties>>

        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                // Null becomes an empty string; unlike PasswordHash, the value is kept untrimmed.
                if (value == null)
                {
                    password = string.Empty;
                }
                else
                {
                    password = value;
                }
            }
        }

        public string PasswordHash
        {
            get
            {
                return passwordHash;
            }
            set
            {
                if (value == null)
                {
                    passwordHash = string.Empty;
                }
                else
                {
                    passwordHash = value.Trim();
                }
            }
        }

        public string User
        {
            get
            {
                return user;
            }
            private set
            {
                // string.Equals compares ordinally and case-sensitively, so only the exact strings
                // ClientIdentity and TSPSystemAccess pass. Anything else, null included, throws
                // ArgumentException.
                if (string.Equals(value, "ClientIdentity") ||
                    string.Equals(value, "TSPSystemAccess"))
                {
                    user = value;
                }
                else
                {
                    throw new ArgumentException();
                }
            }
        }

        #endregion

        #region <<Fields>>

        /// <summary>
        /// Field for Password. 
        /// </summary>
        [DataMember]
        private string password;

        /// <summary>
        /// Field for PasswordHash. 
        /// </summary>
        [DataMember]
        private string passwordHash;

        /// <summary>
        /// Field for User. 
        /// </summary>
        [DataMember]
        private string user;

        #endregion

        #region <<Common>>

        public override string ToString()
        {
            return "CFGUserGetPassword";
        }

        #endregion
    }
}
