using System;
using CALBEREL.XPGraphAPILibrary.Graph;


namespace CALBEREL.Office365.CalendarSync.Tasks
{
    /// <summary>
    /// Defines for the task classes used by the calendar synchronization.
    /// </summary>
    public class CalendarTaskDefines : GraphTaskDefines
    {
        // basic account reference used by ATLAS
        public const string MeAccount = "Me";

        // definitions for the conference information
        private readonly string m_conferenceId;
        /// <summary>
        /// Holds the same format as the conference id, differing only in the property name.
        /// </summary>
        private readonly string m_conferenceOwnerId;
        private readonly string m_conferenceExpansionFilter;
        private readonly string m_conferenceExpansionQuery;

        /// <summary>
        /// Constructor.
        /// </summary>
        public CalendarTaskDefines()
        {
            // Both ids share the same property set guid, so the two properties are told apart only
            // by their name.
            m_conferenceId = GenerateSingleValuePropertyFilterId(
                "String", NamedTagsCALBERELConferenceGuid,
                "Name", "x-c4bconferenceguid");
            m_conferenceOwnerId = GenerateSingleValuePropertyFilterId(
                "String", NamedTagsCALBERELConferenceGuid,
                "Name", "x-c4bconferenceownerguid");
            // The expansion filter must be built from both ids before the query wraps it, so this
            // order is required.
            m_conferenceExpansionFilter = BuildSingleValuePropertyExpansionFilter(new[]
            {m_conferenceId, m_conferenceOwnerId});
            // Depends on m_conferenceExpansionFilter being assigned first; reordering would pass
            // null.
            m_conferenceExpansionQuery = BuildSingleValuePropertyExpansionQuery(m_conferenceExpansionFilter);
        }

        #region Public

        /// <summary>
        /// Returns the queryable filter for the id of the conference.
        /// </summary>
        public string ConferenceId => m_conferenceId;

        /// <summary>
        /// Returns the queryable filter for the id of the conference's owner.
        /// </summary>
        public string ConferenceOwnerId => m_conferenceOwnerId;

        /// <summary>
        /// Returns the queryable filter for a conference's id and it's owner id.
        /// </summary>
        public string ConferenceFilter => m_conferenceExpansionQuery;

        #endregion // Public
    }
}
