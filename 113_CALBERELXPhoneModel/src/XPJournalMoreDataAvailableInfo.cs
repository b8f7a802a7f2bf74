using System;
using System.Collections.Concurrent;
using System.Linq;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    ///     "More data available" info saves, if more journal entries are available for a displayed journal.
    ///     Data will be updated every time when checking because the journal processing is async.
    /// </summary>
    internal class XPJournalMoreDataAvailableInfo
    {
        #region ctor

        public XPJournalMoreDataAvailableInfo()
        {
            m_moreDataAvailable = new ConcurrentDictionary<string, AvailableInfo>();
        }

        #endregion

        #region public functions

        /// <summary>
        ///     Check, if more data are available for this journal.
        /// </summary>
        /// <param name="a_filterType">The current filter type</param>
        /// <param name="a_filter">The current filter</param>
        /// <returns>true, if more data are available, otherwise false</returns>
        public bool IsMoreDataAvailable(Atlas.Journal.JournalFilterType a_filterType, string a_filter)
        {
            // The key is the search text, a dash and the numeric filter type, e.g. "smith-5" for
            // text "smith" and type value 5.
            string idString = GetFilterId(a_filterType, a_filter);
            // A search can only yield more entries if the unsearched list of the same type still
            // can, so a false for empty text wins.
            if (!string.IsNullOrWhiteSpace(a_filter))
            {
                if (!IsMoreDataAvailable(a_filterType, string.Empty))
                {
                    return false;
                }
            }

            // Entries that were never recorded count as "more data available", so the first load
            // is always attempted.
            bool result = !m_moreDataAvailable.TryGetValue(idString, out var moreData) || moreData.MoreDataAvailableCurrent;
            return result;
        }

        /// <summary>
        ///     Sets the "Current" more data available state of an existing entry; a new entry starts with both states set to the passed value.
        /// </summary>
        /// <param name="a_filterType">The journal filter type</param>
        /// <param name="a_filter">The current filter</param>
        /// <param name="a_moreDataAvailableCurrent">The new value for the "Current" more data available state</param>
        public void SetMoreDataAvailableStateCurrentAndFirstEntries(Atlas.Journal.JournalFilterType a_filterType, string a_filter, bool a_moreDataAvailableCurrent)
        {
            
            string idString = GetFilterId(a_filterType, a_filter);
            // Despite its name, only the Current flag of an existing entry changes; a new entry
            // starts with both flags set to the argument.
            m_moreDataAvailable.AddOrUpdate(idString,
                _ => { return new AvailableInfo { MoreThanFirstEntries = a_moreDataAvailableCurrent, MoreDataAvailableCurrent = a_moreDataAvailableCurrent, }; },
                (_, a_info) =>
                {
                    a_info.MoreDataAvailableCurrent = a_moreDataAvailableCurrent;
                    return a_info;
                });
        }

        
        public void SetMoreDataAvailableStateOnlyCurrent(Atlas.Journal.JournalFilterType a_filterType, string a_filter, bool a_moreDataAvailableCurrent)
        {
            string idString = GetFilterId(a_filterType, a_filter);
            // A new entry assumes more entries than the first batch exist and takes the passed
            // Current value.
            m_moreDataAvailable.AddOrUpdate(idString,
                _ => { return new AvailableInfo { MoreThanFirstEntries = true, MoreDataAvailableCurrent = a_moreDataAvailableCurrent }; },
                (_, a_info) =>
                {
                    a_info.MoreDataAvailableCurrent = a_moreDataAvailableCurrent;
                    return a_info;
                });
        }


        public void SetMoreDataAvailableStateOnlyFirstEntries(Atlas.Journal.JournalFilterType a_filterType, string a_filter, bool a_moreDataFirstEntries)
        {
            string idString = GetFilterId(a_filterType, a_filter);
            // Sets both flags together, since after loading the first entries the current state
            // equals the first-entries state.
            m_moreDataAvailable.AddOrUpdate(idString,
                _ => { return new AvailableInfo { MoreThanFirstEntries = a_moreDataFirstEntries, MoreDataAvailableCurrent = a_moreDataFirstEntries }; },
                (_, a_info) =>
                {
                    a_info.MoreThanFirstEntries = a_moreDataFirstEntries;
                    a_info.MoreDataAvailableCurrent = a_moreDataFirstEntries;
                    return a_info;
                });
        }


        /// <summary>
        ///     Reset the "More Data Available" state of the journal to the state of "more data available" after requesting the first entries.
        ///     This is used after checking additional data available and reset the list to the first entries.
        /// </summary>
        /// <param name="a_filterType">The filter type of the journalViewModel</param>
        /// <param name="a_filter">The filter stirng</param>
        public void ResetMoreDataAvailableStateToFirstEntriesState(Atlas.Journal.JournalFilterType a_filterType, string a_filter)
        {
            string idString = GetFilterId(a_filterType, a_filter);
            m_moreDataAvailable.AddOrUpdate(idString,
                _ => { return new AvailableInfo { MoreThanFirstEntries = true, MoreDataAvailableCurrent = true }; },
                (_, a_info) =>
                {
                    // Restores Current from the state saved when the first entries were loaded;
                    // unknown keys start with both flags true.
                    a_info.MoreDataAvailableCurrent = a_info.MoreThanFirstEntries;
                    return a_info;
                });
        }

        private string GetFilterId(Atlas.Journal.JournalFilterType a_filterType, string a_filter)
        {
            return a_filter + "-" + ((int)a_filterType).ToString();
        }

        /// <summary>
        ///     Clears the complete dictionary
        /// </summary>
        public void Clear()
        {
            m_moreDataAvailable.Clear();
        }

        /// <summary>
        ///     Clears the dictionary entries of one filter string
        /// </summary>
        /// <param name="a_filter">The filter string, that contained values should be removed.</param>
        public void ClearFilterState(string a_filter)
        {
            // Empty text is skipped so the unsearched entries of every filter type stay intact.
            if (string.IsNullOrEmpty(a_filter))
            {
                return;
            }

            // The trailing dash keeps "ab" from matching keys of text "abc"; text that itself
            // contains a dash can still match other keys.
            var filter = a_filter + "-";
            // The keys are copied to a list first, so entries can be removed while iterating.
            foreach (string filterString in m_moreDataAvailable.Keys.ToList())
            {
                if (filterString.StartsWith(filter))
                {
                    m_moreDataAvailable.TryRemove(filterString, out _);
                }
            }
        }

        /// <summary>
        /// Clears the available values of one main filter type
        /// </summary>
        /// <param name="a_filterType">The filtertype, which values should be removed from the dictionary</param>
        public void ClearFilterTypeIfNotDefaultMainFilterType(Atlas.Journal.JournalFilterType a_filterType)
        {
            // Default FilterTypes are treated specially
            if (s_defaultFilterType.Contains(a_filterType))
            {
                return;
            }

            // Removes every search text of this filter type, including the empty one, which
            // IsMoreDataAvailable uses as a gate.
            foreach (string filterString in m_moreDataAvailable.Keys.ToList())
            {
                // Matching by suffix relies on the key format of GetFilterId; text ending in a
                // dash followed by digits could match as well.
                var filterComposite = "-" + ((int)a_filterType).ToString();
                if (filterString.EndsWith(filterComposite))
                {
                    m_moreDataAvailable.TryRemove(filterString, out _);
                }
            }
        }

        #endregion

        #region private local classes

        /// <summary>
        ///     Information about
        ///     A) more data as the first entries available
        ///     and
        ///     B) is more data for the current selected request available
        /// </summary>
        private class AvailableInfo
        {
            #region ctor

            public AvailableInfo()
            {
            }

            #endregion

            #region Properties

            /// <summary>
            ///     Gets or sets a value indicating whether more journal entries are available than the first entries
            /// </summary>
            public bool MoreThanFirstEntries
            {
                get;
                set;
            }

            /// <summary>
            ///     Gets or sets the "more data available" state for the current journal entries.
            ///     In some cases only the first entries are loaded and in others all journal entries are loaded.
            ///     Therefore we have this difference between "First entries" and "Current"
            /// </summary>
            public bool MoreDataAvailableCurrent
            {
                get;
                set;
            }

            #endregion
        }

        #endregion

        #region private members

        private const bool DefaultValue = true;
        private static readonly Atlas.Journal.JournalFilterType[] s_defaultFilterType = { Atlas.Journal.JournalFilterType.None, Atlas.Journal.JournalFilterType.GroupVoice, Atlas.Journal.JournalFilterType.GroupMessage, Atlas.Journal.JournalFilterType.GroupFax };
        private readonly ConcurrentDictionary<string, AvailableInfo> m_moreDataAvailable;

        #endregion
    }
}
