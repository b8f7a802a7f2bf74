/*
 * Holds a list of subscription entries, each of which gives an id, the observed party, the
 * accessor and the data element type as strings. Entries sort by their Id read as an integer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.UserService
{
    [DataContract]
    public class USMSubscriptionSnapshot : IExtensibleDataObject
    {
        [DataContract]
        public class Entry : IComparable
        {
            [DataMember]
            public string Id { get; set; }

            [DataMember]
            public string Observed { get; set; }

            [DataMember]
            public string Accessor { get; set; }

            [DataMember]
            public string DataElementType { get; set; }

            #region Implementation of IComparable

            /// <summary>
            /// When both Ids parse as int, they compare numerically, so "9" sorts before "10"; in
            /// every other case, including a non-Entry argument, the method returns -1.
            /// </summary>
            public int CompareTo(object obj)
            {
                if (!(obj is Entry))
                {
                    return -1;
                }
                Entry other = (Entry) obj;
                int thisNumber, otherNumber;
                if (int.TryParse(Id, out thisNumber)
                    && int.TryParse(other.Id, out otherNumber))
                {
                    return thisNumber.CompareTo(otherNumber);
                }
                return -1;
            }

            #endregion
        }
        [DataMember]
        public List<Entry> Entries { get; private set; }

        public USMSubscriptionSnapshot()
        {
            // The list starts empty; a data contract deserializer does not run this constructor,
            // so after deserialization Entries comes only from the serialized data.
            Entries = new List<Entry>();
        }

        #region Implementation of IExtensibleDataObject

        public ExtensionDataObject ExtensionData { get; set; }
        #endregion
    }
}
