using System.Runtime.Serialization;

using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.Visualization.Config.User
{
    /// <summary>
    /// The check routines for a user.
    /// </summary>
    [DataContract]
    public class CFGUserCheck : ATVisualParamObject
    {
        #region <<Fields>>

        /// <summary>
        /// Field for Ids.
        /// </summary>
        [DataMember]
        private string[] ids;

        /// <summary>
        /// Field for Message.
        /// </summary>
        [DataMember]
        private string message;

        #endregion

        #region <<Constructor>>

        /// <summary>
        /// Initializes a new instance of the <see cref="CFGUserCheck"/> class.
        /// </summary>
        public CFGUserCheck()
        {
            // Goes through the setters, so a new instance starts with an empty array and an empty
            // message, not nulls.
            Ids = null;
            Message = null;
        }

        #endregion

        #region <<Properties>>

        /// <summary>
        /// Gets or sets Ids. 
        /// </summary>
        /// <value>The Ids.</value>
        public string[] Ids
        {
            get
            {
                return ids;
            }
            set
            {
                // Null becomes an empty array so callers can iterate without a null check.
                if (value == null)
                {
                    // The serializer writes the field directly, so a received instance may still
                    // hold null.
                    ids = new string[0];
                }
                else
                {
                    ids = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message
        {
            get
            {
                return message;
            }
            set
            {
                // Null becomes empty; other values are trimmed, so "  x " is stored as "x".
                if (value == null)
                {
                    message = string.Empty;
                }
                else
                {
                    message = value.Trim();
                }
            }
        }

        #endregion

        public override string ToString()
        {
            // The log text says Delete although the class is used for checks in general.
            return "CFGUserCheckDelete";
        }
    }
}
