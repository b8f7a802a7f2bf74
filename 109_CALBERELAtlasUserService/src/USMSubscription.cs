/*
 * Describes a subscription: which data types are observed, for which users (given as URIs) and by
 * which observing user. Three constructors accept a single user guid, a single URI or a URI array.
 * Each of them passes the optional observer through SetObservingUser, so a missing observer
 * becomes the empty guid. Only Data and ObservedUser are data members, so the observer and the
 * external flag stay outside the data contract.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;


namespace CALBEREL.Atlas.UserService
{
    [Serializable]
    [DataContract]
    public class USMSubscription : IExtensibleDataObject
    {
        #region Properties (& backing fields)

        [DataMember]
        public USMDataType[] Data { get; private set; }

        [DataMember]
        public ATUri[] ObservedUser { get; private set; }

        /// <summary>
        /// This is not a data member, so a data contract serializer neither writes nor reads it.
        /// </summary>
        public ATGuid ObservingUser { get; private set; }

        /// <summary>NOTE: this property does not make sense in Server,</summary>
        public int Count
        {
            get
            {
                // Null and empty arrays both count as 0, so callers need not null-check Data.
                if (Data == null || Data.Length == 0)
                {
                    return 0;
                }
                return Data.Length;
            }
        }

        /// <summary>NOTE: this property does not make sense in Client,</summary>
        public int ObservedUserCount
        {
            get
            {
                if (ObservedUser == null || ObservedUser.Length == 0)
                {
                    return 0;
                }
                return ObservedUser.Length;
            }
        }

        /// <summary>
        /// This flag marks an external observed user.
        /// </summary>
        public bool IsObservingExternalUser
        {
            get;
            set;
        }

        #endregion

        #region Constructors

        public USMSubscription(
            ATGuid          a_observedUser,
            USMDataType[]   a_dataArray,
            ATGuid?         a_observingUser = null,
            bool            a_isObservingExternalUser = false)
        {
            Data = a_dataArray;
            // The guid becomes a one-element array that holds a UserGuid-kind URI built from the
            // guid's string form.
            ObservedUser = new ATUri[] { new ATUri(a_observedUser.ToString(), ATUri.UriKind.UserGuid) };
            SetObservingUser(a_observingUser);
            // Only this constructor sets the external flag; the URI-based constructors leave it
            // false.
            IsObservingExternalUser = a_isObservingExternalUser;
        }

        public USMSubscription(
            ATUri           a_observedUser,
            USMDataType[]   a_dataArray,
            ATGuid? a_observingUser = null)
        {
            Data = a_dataArray;
            ObservedUser = new ATUri[] { a_observedUser };
            SetObservingUser(a_observingUser);
        }

        public USMSubscription(
            ATUri[]         a_observedUser,
            USMDataType[]   a_dataArray,
            ATGuid?         a_observingUser = null)
        {
            Data = a_dataArray;
            ObservedUser = a_observedUser;
            SetObservingUser(a_observingUser);
        }

        private void SetObservingUser(ATGuid? a_observingUser)
        {
            if (a_observingUser.HasValue)
            {
                ObservingUser = a_observingUser.Value;
            }
            else
            {
                // When no observer is given, the empty guid is stored.
                ObservingUser = ATGuid.EmptyGuid();
            }
        }
        #endregion
        #region Overrides of Object

        public override string ToString()
        {
            StringBuilder count = null;
            // Each data type is followed by a comma, so two types give "X,Y," with a trailing
            // comma; with no data, the list part is empty.
            if (Count > 0)
            {
                count = new StringBuilder();
                foreach (USMDataType dataType in Data)
                    count.Append(dataType.ToString()+",");
            }
            return string.Format("USMSubscription( ObservedUser:{0}, Data({1}): {2}", ObservedUser, Count,
            count != null ? count.ToString() : "");
        }
        #endregion

        #region Implementation of IExtensibleDataObject

        public ExtensionDataObject ExtensionData
        {
            get;
            set;
        }
        #endregion
    }
}
