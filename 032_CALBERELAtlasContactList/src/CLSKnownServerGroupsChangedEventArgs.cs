using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.ContactList {

    /// <summary>
    /// Provides information about changes to locally known groups from the server.
    /// This is used in conjunction with CLSAdapter.KnownServerGroupboxChanged.
    /// |br|
    /// Provides informationabot added group sahres if there are any or removedgroup sharews if there are any.
    /// </summary>
    public class CLSKnownServerGroupsChangedEventArgs : EventArgs {

        /// <summary>
        /// A list of new group shares that have been added to locally known group shares.
        /// </summary>
        public HashSet<CLSGroup> AddedGroups { get; private set;}

        /// <summary>
        /// A list of locally known group share that have been removed.
        /// </summary>
        public HashSet<Guid> RemovedGroups { get; private set; }
        
        /// <summary>
        /// Construtor of this class.
        /// </summary>
        /// <param name="a_addedGroups"></param>
        /// <param name="a_removedGroups"></param>
        public CLSKnownServerGroupsChangedEventArgs(HashSet<CLSGroup> a_addedGroups, HashSet<Guid> a_removedGroups) {
            // The sets are stored as they are passed in, and either one may be null; ToString
            // prints "<null>" for that case.
            AddedGroups = a_addedGroups;
            RemovedGroups = a_removedGroups;
        }

        public override string ToString() {
            // Shows only the number of entries in each set, for example "AddedGroups: 2
            // RemovedGroups: 0", not the groups themselves.
            return $"CLSKnownServerGroupsChangedEventArgs: AddedGroups: {(AddedGroups == null ? "<null>" : AddedGroups.Count.ToString())} RemovedGroups: {(RemovedGroups == null ? "<null>" : RemovedGroups.Count.ToString())}";
        }
    }
}
