/*
 * Exposes the occurrence activation event, so MainViewModel depends on no concrete client.
 */
using System;
using CALBEREL.Atlas.Meeting.Network.Dtos.Data;

namespace CALBEREL.Atlas.Meeting.Network
{
    public interface IClient 
    {
        event EventHandler<OccurrenceData> OccurrenceActivated;
    }
}
