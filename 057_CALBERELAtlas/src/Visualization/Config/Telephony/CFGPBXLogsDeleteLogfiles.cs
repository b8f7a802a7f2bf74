/*
 * Carries the options for deleting the log files of one PBX: whether active logs and recent logs
 * should be deleted, and which PBX is meant, identified by an ATGuid. The constructor switches
 * both deletions off and sets GuidPBX to ATGuid.Empty.
 */
using System.Runtime.Serialization;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// [R]                 = Readonly Parameter
    /// [R]      [C][M8]    = macro expansion ([M8]) in Configs5~
    /// [R][V]   [C][M8]    = macro expansion ([M8]) in Configs6~
    /// </summary>
    [DataContract]
    public class CFGPBXLogsDeleteLogfiles : ATVisualParamObject
    {
        #region Public Construction

        public CFGPBXLogsDeleteLogfiles()
        {
            DeleteActive = false;
            DeleteRecent = false;
            GuidPBX = ATGuid.Empty;
        }

        #endregion

        #region Public Properties

        #region [C][M8]     DeleteActive

        [DataMember] // [R]
        public bool DeleteActive { get; set; }

        #endregion

        #region [C][M8]     DeleteRecent

        [DataMember] // [R]
        public bool DeleteRecent { get; set; }

        #endregion

        #region [C][M8]     GuidPBX

        [DataMember] // [R]
        public ATGuid GuidPBX { get; set; }

        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the text of GuidPBX, so the label is the PBX identifier rather than a readable
        /// name.
        /// </summary>
        public override string ToString()
        {
            return GuidPBX.ToString();
        }

        #endregion
    }
}
