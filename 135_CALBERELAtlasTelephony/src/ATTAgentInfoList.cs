/*
 * A list of ATTAgentInfo entries that adds equality and a deep copy. Equality compares the two
 * lists position by position using ATTAgentInfo.Equals, so the same agents in a different order do
 * not count as equal. Cloning copies each entry with ATTAgentInfo.Clone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Telephony
{
    // ------------------------------------
    [CollectionDataContract]
    [KnownType(typeof(ATTAgentInfo))]
    [Serializable]
    public class ATTAgentInfoList : List<ATTAgentInfo>, ICloneable, IEquatable<ATTAgentInfoList>
    {
        // ------------------------------------
        public ATTAgentInfoList() { }

        // ------------------------------------
        public ATTAgentInfoList(IEnumerable<ATTAgentInfo> a_agents) : base(a_agents) { }


        // ------------------------------------
        #region IEquatable Members

        // ------------------------------------
        public bool Equals(ATTAgentInfoList a_other)
        {
            if (ReferenceEquals(a_other, this)) return true;
            // A null argument counts as equal to this list only when this list is empty, so an
            // empty list and a null one match.
            if (ReferenceEquals(a_other, null)) return this.Count == 0;
            if (this.Count != a_other.Count) return false;

            for (int i = 0; i < this.Count; i++)
            {
                var src = this[i];
                var dst = a_other[i];

                // Two null entries at the same index match. A null on only one side fails either
                // here or inside src.Equals(null).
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
        public ATTAgentInfoList Clone()
        {
            ATTAgentInfoList ret = new ATTAgentInfoList();
            // Null entries are not copied, so the clone holds only the non-null items and can be
            // shorter than the source.
            this.ForEach(x => { if (x != null) ret.Add(x.Clone()); });
            return ret;
        }

        // ------------------------------------
        #endregion
    }
}
