/*
 * Immutable description of an FMC gateway as seen by a call-center group: its guid string, name,
 * enabled flag and the pairs of call-center Guid and dial-in entry gateway Guid. All values are
 * set only by the constructor.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Visualization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Config
{
    [DataContract]
    public class CFGCallCenterGroup_FMCGateway
    {
        public CFGCallCenterGroup_FMCGateway(string guid, string name, bool enabled, IEnumerable<(Guid callCenterGuid, Guid dialInEntryGateway)> callCenterDialInEntries)
        {
            Guid = guid;
            Name = name;
            Enabled = enabled;
            // If the argument is null, CallCenterDialInEntries stays null and is not an empty
            // list.
            if (callCenterDialInEntries != null)
            {
                // ToList copies the sequence into a new list, so later changes to the source
                // sequence do not affect this object.
                CallCenterDialInEntries = callCenterDialInEntries.ToList();
            }
        }

        #region Properties

        [DataMember]
        public string Guid { get; private set; }

        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public bool Enabled { get; private set; }

        /// <summary>
        /// The tuple element names exist only at compile time, and the stored type is a list of
        /// two-Guid value tuples.
        /// </summary>
        [DataMember]
        public List<(Guid callCenterGuid, Guid dialInEntryGateway)> CallCenterDialInEntries { get; private set; }

        #endregion
        #region methods

        public override string ToString()
        {
            return Name;
        }


        #endregion

    }

}
