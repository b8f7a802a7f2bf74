/*
 * Describes one API client as a data-contract object: its identity, active flag, credentials,
 * creation date, description and scope.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Visualization;
using System;
using System.Resources;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Config;


namespace CALBEREL.Atlas.Config
{
    [DataContract]
    public class CFGApiClient : ATVisualParamObject
    {
        public CFGApiClient()
        {
            // A client built with this constructor has the empty ATGuid and is active until its
            // fields are changed.
            Guid = ATGuid.Empty;
            IsActive = true;
        } 

        /// <summary>
        /// Chains to the parameterless constructor, so IsActive is still true, and then replaces
        /// the empty Guid.
        /// </summary>
        public CFGApiClient(ATGuid a_guid) : this()
        {
            Guid = a_guid;
        }

        [DataMember]
        public ATGuid Guid { get; set; }

        [DataMember]
        public bool IsActive { get; set; }

        [DataMember]
        public string ClientName { get; set; }

        [DataMember]
        public string ClientId { get; set; }

        [DataMember]
        public string ClientSecret { get; set; }

        [DataMember]
        public DateTime? CreationDateUtc { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Scope { get; set; }

        public override string ToString()
        {
            // Null parts concatenate as empty strings, so ClientName "Portal" with ClientId "abc"
            // gives "Portal (abc)", and a null name gives " (abc)".
            return ClientName + " (" + ClientId + ")";
        }
    }

}
