using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Telephony
{
    // ------------------------------------
    [CollectionDataContract]
    [KnownType(typeof(ATTCallFollowUp))]
    [Serializable]
    public class ATTCallFollowUpList : List<ATTCallFollowUp>, ICloneable, IEquatable<ATTCallFollowUpList>
    {
        // ------------------------------------
        public ATTCallFollowUpList() { }

        // ------------------------------------
        /// <summary>
        /// Adds the given followup to the list ensuring time based order. 
        /// If there is another followup with the same CallGuid, this one will be removed. 
        /// Equal followups will not be added.
        /// If onlyOne is true, only one Followup will be added. 
        /// </summary>
        /// <param name="a_followUp">The a follow up.</param>
        /// <returns>True, Falls das Element der Liste hinzugefügt wurde.</returns>
        internal bool AddSorted(ATTCallFollowUp a_followUp, bool a_onlyOne = false)
        {
            if (a_followUp == null)                    throw new ArgumentNullException(nameof(a_followUp));

            // Only the last match is checked for an exact duplicate; RemoveAll below then clears
            // every entry with this call guid.
            var find = this.FindLast(x => x.CallGuid == a_followUp.CallGuid);

            // Equals(null) returns false, so a call guid that is not in the list yet goes on to be
            // added.
            if (a_followUp.Equals(find)) return false;                              // Exactly the same item -> No change to the list

            // Replacing by call guid keeps at most one follow-up per call in the list.
            this.RemoveAll(x => x.CallGuid == a_followUp.CallGuid);                 // Remove old instance with the same call guid

            if (a_onlyOne == true)
            {
                // With a_onlyOne set, the older entries for this call have already been removed
                // before this return, so a false result can still mean the list shrank.
                if (this.Count > 0) return false;
            }
            this.Add(a_followUp);

            // The whole list is re-sorted after each add, ordering it by Time with the hash
            // tie-break; each add costs O(n log n).
            this.Sort(ATTCallFollowUp.CompareDefaultOrder);

            return true;
        }

        // ------------------------------------
        #region IEquatable Members

        // ------------------------------------
        public bool Equals(ATTCallFollowUpList a_other)
        {
            if (ReferenceEquals(a_other, this)) return true;
            // A null list counts as equal to an empty list.
            if (ReferenceEquals(a_other, null)) return this.Count == 0;
            if (this.Count != a_other.Count) return false;

            for (int i = 0; i < this.Count; i++)
            {
                var src = this[i];
                var dst = a_other[i];

                if (src == null && dst != null) return false;
                if (src != null && src.Equals(dst) == false) return false;
            }

            return true;
        }
        #endregion

        // ------------------------------------
        #region ICloneable Members

        // ------------------------------------
        object ICloneable.Clone() => this.Clone();
        // ------------------------------------
        public ATTCallFollowUpList Clone()
        {
            ATTCallFollowUpList ret = new ATTCallFollowUpList();
            // Null entries are not copied, so the clone can be shorter than its source.
            this.ForEach(x => { if (x != null) ret.Add(x.Clone()); });
            return ret;
        }

        // ------------------------------------
        #endregion
    }
}
