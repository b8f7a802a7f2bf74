/*
 * Generic base that lets a server pick its own meeting container type. Subclasses supply
 * CreateMeetingContainer, and GetOrAddMeeting passes it as the factory to the Meetings map, so a
 * new container is built only for an id that has no entry yet.
 */
using System;
using System.Text.Json;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.ConferenceLib.Server.Interfaces;
using CALBEREL.Atlas.ConferenceLib.Services;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;

// ReSharper disable once CheckNamespace
// we don't want to change this namesapce for backward compatibility
namespace CALBEREL.Atlas.ConferenceLib.Server
{
    public abstract class ATCMeetingServerImpl<TMeeting>
                                             : ATCMeetingServerImpl
                                             where TMeeting : ATCMeetingContainerImpl
    {
        /// <summary>
        /// Receives the meeting id being looked up and must return the container to store under
        /// that id.
        /// </summary>
        protected abstract TMeeting CreateMeetingContainer(ATGuid meetingId);

        protected ATCMeetingServerImpl(IATCMeetingStorage storage, 
                                       IATCMeetingServices services,
                                       IATCConferenceLibMetrics conferenceLibMetrics,
                                       IATLog log = null)
                                       : base(storage,
                                              services,
                                              conferenceLibMetrics,
                                              log)
        {
        }

        protected override ATCMeetingContainerImpl GetOrAddMeeting(ATGuid meetingId)
        {
            // An empty id is rejected before the lookup, so no container is ever created or stored
            // under it.
            if (meetingId.IsEmptyGuid)
            {
                throw new ArgumentOutOfRangeException(nameof(meetingId));
            }
            return Meetings.GetOrAdd(meetingId, CreateMeetingContainer);
        }
    }
}
