/*
 * Extends the line info parameter with a DataSet of the line's users, stored as given.
 */
using System.Runtime.Serialization;
using System.Data;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [DataContract]
    public class CFGLineUsageParam : CFGLineInfoParam
    {
        public const string ParamUserOfLine = "UserOfLine";

        public CFGLineUsageParam(string lineName, string callNumber, string callNumberExt, DataSet userOfLine) : base(lineName, callNumber, callNumberExt)
        {
            this.UserOfLine = userOfLine;
        }

        [DataMember]
        public DataSet UserOfLine { get; set; }
    }
    
}
