using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas;

namespace CALBEREL.XPGraphAPILibrary.AppId
{
    /// <summary>
    /// Base class that stores the Id and Display Name used by Atlas Java, Sense, and MindStudio, and hopefully the
    /// external app client will follow this pattern.  The Id is used for all actual logic, but the Display Name is what is
    /// displayed in the client app.  The added type will allow us to store and use deactivated, non-display, or other 
    /// restricted types without extra logic to handle all possible states.
    /// </summary>
    [DataContract]
    public abstract class CALBERELApplicationId
    {
        private string displayName;
        /// <summary>
        /// DataContractSerializer does not run constructors or the DisplayName setter checks, so a
        /// deserialized instance can carry an empty Id or blank name.
        /// </summary>
        [DataMember]
        public ATGuid Id { get; private set; }
        [DataMember]
        public string DisplayName
        {
            get => displayName;
            set
            {
                // Blank and whitespace-only names are rejected on every assignment, so a non-blank
                // DisplayName holds after construction.
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException("InvalidDisplayName");
                }
                displayName = value;
            }
        }

        public CALBERELApplicationId(string a_displayName)
        {
            // This overload always generates a fresh Id; use the other constructor to keep an
            // existing identity.
            Id = ATGuid.NewGuid();

            DisplayName = a_displayName;
        }

        public CALBERELApplicationId(ATGuid a_guid, string a_displayName)
        {
            if (a_guid.IsEmptyGuid)
            {
                throw new ArgumentException("InvalidApplicationId");
            }

            // Checked before Id is assigned, so a bad name throws without leaving a partly set
            // object.
            if (string.IsNullOrWhiteSpace(a_displayName))
            {
                throw new ArgumentException("InvalidDisplayName");
            }
            Id = a_guid;

            DisplayName = a_displayName;
        }
    }
}
