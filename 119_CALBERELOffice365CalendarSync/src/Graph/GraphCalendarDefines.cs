/*
 * Builds three identifiers for string-named properties, all keyed on the inherited
 * NamedTagsCALBERELConferenceGuid set and differing only by property name, through the base
 * class's GenerateSingleValuePropertyFilterId. The constructor then merges the three into one
 * expansion filter and wraps that filter into a query, so every value exists once construction
 * finishes. The ids and the finished query are then exposed read-only.
 */
using System;
using CALBEREL.XPGraphAPILibrary.Graph;
using Microsoft.Graph;
using Atlas = CALBEREL.Atlas.Log;

namespace CALBEREL.Office365.CalendarSync.Graph
{
public class GraphCalendarDefines : O365CalendarDefines
{
    private readonly string m_conferenceId;
    private readonly string m_conferenceOwnerId;
    private readonly string m_webAddinCustomPropsId;
    private readonly string m_conferenceExpansionFilter;
    private readonly string m_conferenceExpansionQuery;
    private const string WebAddinCustomPropsName = "cecp-a1b2c3d4-e5f6-7890-abcd-ef1234567890";

    public GraphCalendarDefines()
    {
        m_conferenceId = GenerateSingleValuePropertyFilterId(
            "String",
            NamedTagsCALBERELConferenceGuid,
            "Name",
            "x-c4bconferenceguid",
            null
        );
        m_conferenceOwnerId = GenerateSingleValuePropertyFilterId(
            "String",
            NamedTagsCALBERELConferenceGuid,
            "Name",
            "x-c4bconferenceownerguid",
            null
        );
        // The third identifier comes from the same property set with the fixed name in
        // WebAddinCustomPropsName, so it is fetched together with the two conference properties.
        m_webAddinCustomPropsId = GenerateSingleValuePropertyFilterId(
            "String",
            NamedTagsCALBERELConferenceGuid,
            "Name",
            WebAddinCustomPropsName,
            null
        );
        // The filter must be built after all three ids are set, because it reads the fields; the
        // query is built from the finished filter, so these two steps keep this order.
        m_conferenceExpansionFilter = BuildSingleValuePropertyExpansionFilter(
            new string[] { m_conferenceId, m_conferenceOwnerId, m_webAddinCustomPropsId }
        );
        m_conferenceExpansionQuery = BuildSingleValuePropertyExpansionQuery(
            m_conferenceExpansionFilter
        );
    }

    public string ConferenceId
    {
        get { return m_conferenceId; }
    }

    public string ConferenceOwnerId
    {
        get { return m_conferenceOwnerId; }
    }

    /// <summary>
    /// Returns the expansion query, not the bare filter kept in m_conferenceExpansionFilter.
    /// </summary>
    public string ConferenceFilter
    {
        get { return m_conferenceExpansionQuery; }
    }

    private void initialize() { }
}
}
