/*
 * Parameter object for one FMC configuration action, identified by an action id and a container
 * title. It carries a gateway Guid, the standalone and SIP preview options, and an optional
 * DataSet of users. ToString lists the user names from that DataSet.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Visualization;
using System;
using System.Data;
using System.Linq;
using System.Resources;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// Class for FMC-Configuration action parameter object
    /// </summary>
    [DataContract]
    public class CFGFMCConfigurationActionParam : ATVisualParamObject
    {
        /// <summary>
        /// constructor
        /// </summary>
        public CFGFMCConfigurationActionParam(string actionID, string containerTitle)
        {
            this.ActionID = actionID;
            this.ContainerTitle = containerTitle;
            // Until a caller sets a gateway, the Guid string holds the empty ATGuid.
            this.FMCGatewayGuid = ATGuid.EmptyGuid().ToString();
            this.Users = null;  // leave empty, e.g. for action "SET_FMCGATEWAYGUID"
        }


        #region properties

        /// <summary>
        /// action id
        /// </summary>
        [DataMember]
        public string ActionID { get; private set; }

        /// <summary>
        /// Like ActionID, the title is fixed by the constructor because its setter is private.
        /// </summary>
        [DataMember]
        public string ContainerTitle { get; private set; }

        [DataMember]
        public string FMCGatewayGuid { get; set; }

        [DataMember]
        public bool OptionsStandalone { get; set; }

        [DataMember]
        public bool SipPreviewEnabled { get; set; }

        [DataMember]
        public DataSet Users { get; set; }
        #endregion


        #region methods

        public override string ToString()
        {
            // All three checks are needed: Users may be null, it may have no tables, or the first
            // table may have no rows. Each case returns an empty string.
            if ((Users != null) && (Users.Tables.Count > 0) && (Users.Tables[0].Rows.Count > 0))
                return String.Join(", ", Users.Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["UserName"]));
            return string.Empty;
        }

        #endregion
    }
}
