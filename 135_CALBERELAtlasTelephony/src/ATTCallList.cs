namespace CALBEREL.Atlas.Telephony
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Calls of a line in the order of a sort mode, with filters by state and by flags.
    /// </summary>
    public class ATTCallList : List<IATTCall>
    {
        public ATTCallList(enumSortMode a_sortMode)
        {
            SortMode = a_sortMode;
        }

        private ATTCallList(enumSortMode a_sortMode, IEnumerable<IATTCall> a_calls)
            : base(a_calls)
        {
            SortMode = a_sortMode;
        }

        public enumSortMode SortMode { get; private set; }

        /// <summary>
        /// Calls in one of the states of a_states (0: every state) and in none of a_statesExcluded.
        /// </summary>
        public ATTCallList Filter(enumCallStates a_states, enumCallStates a_statesExcluded = 0)
        {
            return new ATTCallList(SortMode, this.Where(c => (a_states == 0 || (c.State & a_states) != 0) && (c.State & a_statesExcluded) == 0));
        }

        /// <summary>
        /// Calls with the flags a_flagsSet and without the flags a_flagsNotSet; with a_any one flag
        /// of a mask is enough (a set flag matches, a set excluded flag drops the call), otherwise
        /// all flags of a mask are needed.
        /// </summary>
        public ATTCallList Filter(enumCallStateFlags a_flagsSet, enumCallStateFlags a_flagsNotSet, bool a_any)
        {
            return new ATTCallList(SortMode, this.Where(c =>
                (a_flagsSet == 0 || (a_any ? (c.Flags & a_flagsSet) != 0 : (c.Flags & a_flagsSet) == a_flagsSet)) &&
                (a_flagsNotSet == 0 || (a_any ? (c.Flags & a_flagsNotSet) == 0 : (c.Flags & a_flagsNotSet) != a_flagsNotSet))));
        }

        public ATTCallList Filter(enumCallStateFlags a_flagsSet, bool a_any)
        {
            return Filter(a_flagsSet, 0, a_any);
        }
    }
}
