/*
 * Plain settings holder, with no data-contract attributes, for the default values of a call-center
 * queue. It groups the distribution strategy and post-processing time, one set of sound Guids for
 * each of two languages, KPI thresholds, wait and missed-call limits, journal details, extended
 * settings as a DataTable, forwarding and transcription flags, and the transcription agent.
 */
using CALBEREL.Atlas.TeamDesk;
using System;
using System.Data;

namespace CALBEREL.Atlas.Config
{
    public class CFGCallCenterQueueDefaultValuesDto
    {
        public ATCallCenterQueueStrategy QueueDistributionStrategy { get; set; }
        public ATCallCenterPostProcessingTime QueuePostProcessingTime { get; set; }

        /// <summary>
        /// These eight sound slots have DE-suffixed names; the EN block below repeats the same
        /// eight slots under EN names.
        /// </summary>
        public Guid SoundExitDE { get; set; }
        public Guid SoundFallbackDE { get; set; }
        public Guid SoundGreetingDE { get; set; }
        public Guid SoundInBusinessDE { get; set; }
        public Guid SoundWaitingDE { get; set; }
        public Guid SoundForwardingDE { get; set; }
        public Guid SoundExclusionDE { get; set; }
        public Guid SoundRecordingDE { get; set; }

        public Guid SoundExitEN { get; set; }
        public Guid SoundFallbackEN { get; set; }
        public Guid SoundGreetingEN { get; set; }
        public Guid SoundInBusinessEN { get; set; }
        public Guid SoundWaitingEN { get; set; }
        public Guid SoundForwardingEN { get; set; }
        public Guid SoundExclusionEN { get; set; }
        public Guid SoundRecordingEN { get; set; }

        /// <summary>
        /// The KPI values and the limits below are plain integers, and no unit or range is enforced
        /// here.
        /// </summary>
        public Int32 KPIAvailableAgent { get; set; }
        public Int32 KPIQueueCaller { get; set; }
        public Int32 KPILongestWaitingCaller { get; set; }

        public Int32 MaxWaitTimeNoAgent { get; set; }
        public Int32 MaxWaitTime { get; set; }
        public Int32 MaxMissedCalls { get; set; }

        public CCConfigurationQueueJournalDetails JournalDetails { get; set; }

        /// <summary>
        /// Unlike the DataSet used elsewhere for extended settings, this is a single DataTable and
        /// may be null.
        /// </summary>
        public DataTable ExtendedSettingsInfo { get; set; }
        public Boolean ForwardingOutsideBusinessActive { get; set; }
        public Boolean ForwardingInsideBusinessActive { get; set; }

        public Boolean TranscriptionEnabled { get; set; }

        public Guid TranscriptionAgent { get; set; }
    }
}
