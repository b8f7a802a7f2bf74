using System.Runtime.Serialization;

// ReSharper disable once CheckNamespace
namespace CALBEREL.Atlas.ContactList.Wcf
{
    /// <summary>
    /// Known server groups changed result.
    /// </summary>
    [DataContract]
    public class CLSKnownServerGroupsChangedResult : CLSGroupChangeResult
    {
        #region init

        /// <summary>
        /// New instance.
        /// </summary>
        public CLSKnownServerGroupsChangedResult(string a_serverTimeStamp,
            string a_prevServerTimeStamp,
            string a_knownServerGroups)
        : base(a_serverTimeStamp, a_prevServerTimeStamp)
        {
            // Stored as one string exactly as passed. This class does not parse or check it, so
            // its format is up to the sender and receiver.
            KnownServerGroups = a_knownServerGroups;
        }

        #endregion


        #region properties

        /// <summary>
        /// All known server groups.
        /// </summary>
        [DataMember]
        public string KnownServerGroups { get; set; }

        #endregion
    }
}
