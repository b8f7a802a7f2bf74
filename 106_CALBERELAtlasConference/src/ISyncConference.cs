using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Telephony;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using CALBEREL.Atlas.Telephony.Conference;

namespace CALBEREL.Atlas.Conference
{
    /// <summary>
    /// Conferences synchronization interface, for server internal synchronization only.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required),
     ServiceKnownType(typeof(ATGuid)),
     ServiceKnownType(typeof(ATTSetupConference)),
     ATContract(typeof(ISyncConference))]
    [ATWcfShieldExceptions]
    public interface ISyncConference
    {
        /// <summary>
        /// Performes the synchronisation of conferences.
        /// </summary>
        [OperationContract(Name = "ISyncConference.UpdateAsync")]
        Task UpdateAsync(List<ATGuid> a_delete, Dictionary<ATTSetupConference, SortedDictionary<DateTime, DateTime>> a_update);
    }
}
