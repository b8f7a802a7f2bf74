/*
 * Describes one problem report as a data contract. The constructor fills every member so that none
 * starts null, and a report counts as valid only once a non-empty Id is set.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.ClientConfig
{
    [DataContract]
    public class CCProblemReport
    {
        public CCProblemReport()
        {
            Id = string.Empty;
            ErrorMessage = "Invalid report";
            DtCreated = DateTime.UtcNow;
            PerfCounterLogPath = string.Empty;
            ServerName = string.Empty;
            UserName = string.Empty;
            UserGuid = ATGuid.EmptyGuid();
        }

        /// <summary>
        /// A new report has an empty Id and the ErrorMessage "Invalid report", so IsValid stays
        /// false until Id is assigned.
        /// </summary>
        public bool IsValid => Id.Length > 0;

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public DateTime DtCreated { get; set; }

        [DataMember]
        public string PerfCounterLogPath { get; set; }

        [DataMember]
        public string ServerName { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public ATGuid UserGuid { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }

        public override string ToString()
        {
            return $"CCProblemReport('{Id}', '{PerfCounterLogPath}', '{ServerName}', '{UserName}' Error:'{ErrorMessage}')";
        }
    }
}
