/*
 * Identifies a contact observer across the API by a GUID, and both equality and hashing use only
 * that GUID. Each new instance gets a fresh GUID, while Empty carries Guid.Empty.
 */
using System;

namespace CALBEREL.XPhone.Commander.Api
{
    [System.Runtime.Serialization.DataContract]
    public class CommanderContactObserverId
    {
        public CommanderContactObserverId()
        {
           Id = Guid.NewGuid();
        }

        [System.Runtime.Serialization.DataMember]
        public Guid Id { get; private set; }

        public bool IsEmpty { get { return Id == Guid.Empty; } }

        public override bool Equals(object obj)
        {
            // This is a reference comparison, because the type defines no == operator.
            if (this == obj)
            {
                return true;
            }

            CommanderContactObserverId rhs = obj as CommanderContactObserverId;
            if (rhs == null)
            {
                return false;
            }

            return this.Id.Equals(rhs.Id);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        /// <summary>
        /// The private Id setter can be used here because the initializer runs inside the class.
        /// </summary>
        public static readonly CommanderContactObserverId Empty = new CommanderContactObserverId { Id = Guid.Empty };
    }
}
