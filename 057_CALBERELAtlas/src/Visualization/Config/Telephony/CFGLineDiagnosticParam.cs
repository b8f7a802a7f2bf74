/*
 * Extends the line info parameter with diagnostic state: a status description and four action
 * flags. The constructor clears all four flags, and each is a serialized property with a public
 * setter.
 */
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [DataContract]
    public class CFGLineDiagnosticParam : CFGLineInfoParam
    {
        public const string ParamStatusDescription = "StatusDescription";

        /// <summary>
        /// Line name and call numbers go to the base class; only the status description is set
        /// here.
        /// </summary>
        public CFGLineDiagnosticParam(string lineName, string callNumber, string callNumberExt, string statusDescription) : base(lineName, callNumber, callNumberExt)
        {
            ActionRunning = false;
            RefreshStatusInfo = false;
            ReopenLine = false;
            TestLine = false;
            StatusDescription = statusDescription;
        }

        [DataMember]
        public bool ActionRunning { get; set; }

        [DataMember]
        public bool RefreshStatusInfo { get; set; }

        [DataMember]
        public bool ReopenLine { get; set; }

        [DataMember]
        public string StatusDescription { get; set; }

        [DataMember]
        public bool TestLine { get; set; }
    }
}
