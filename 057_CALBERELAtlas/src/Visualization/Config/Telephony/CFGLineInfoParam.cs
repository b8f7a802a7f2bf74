/*
 * Describes a telephony line by its name, call number and extension. CallNumberComplete combines
 * the number and extension on each read.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Visualization;
using System;
using System.Resources;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [DataContract]
    public class CFGLineInfoParam : ATVisualParamObject
    {
        /// <summary>
        /// These constants spell the property names, including the computed CallNumberComplete.
        /// </summary>
        public const String ParamCallNumber = "CallNumber";

        public const String ParamCallNumberComplete = "CallNumberComplete";

        public const String ParamCallNumberExt = "CallNumberExt";

        public const String ParamLineName = "LineName";

        /// <summary>
        /// constructor
        /// </summary>
        public CFGLineInfoParam(string lineName, string callNumber, string callNumberExt)
        {
            this.LineName = lineName;
            this.CallNumber = callNumber;
            this.CallNumberExt = callNumberExt;
        }


        #region properties

        [DataMember]
        public string CallNumber { get; private set; }

        /// <summary>
        /// Not a data member, so it is recalculated from the two stored parts on every read and is
        /// not serialized.
        /// </summary>
        public string CallNumberComplete
        {
            get
            {
                // If both parts are null, empty or whitespace, the result is an empty string.
                if (String.IsNullOrWhiteSpace(CallNumber) && String.IsNullOrWhiteSpace(CallNumberExt))
                    return String.Empty;

                // If only one part is usable, it is returned as is and not trimmed; an extension
                // of " 42 " stays " 42 ".
                if (String.IsNullOrWhiteSpace(CallNumber))
                    return CallNumberExt;

                if (String.IsNullOrWhiteSpace(CallNumberExt))
                    return CallNumber;

                // For example, CallNumber " 0711 " and CallNumberExt "42" give "0711-42".
                return CallNumber.Trim() + "-" + CallNumberExt.Trim();
            }
        }

        [DataMember]
        public string CallNumberExt { get; private set; }

        [DataMember]
        public string LineName { get; private set; }

        #endregion


        #region methods

        public override string ToString()
        {
            return LineName;
        }

        #endregion
    }
}
