/*
 * Supplies lookup tables that pair call-center enum values with display strings from ResX, for
 * distribution strategies, post-processing times, sound usages, weekdays and journal detail
 * levels. Each method builds a new Dictionary on every call, fills it from ResX at that moment and
 * wraps it in a ReadOnlyDictionary, so callers cannot add or remove entries and each call reads
 * the ResX values afresh. Looking up a value missing from a table through the indexer throws
 * KeyNotFoundException, while TryGetValue returns false instead.
 */
namespace CALBEREL.Atlas.TeamDesk
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    public static class ATCallCenterResXHelperClt
    {
        /// <summary>
        /// Nine entries, one for each strategy case that CanSetStrategy checks, so every strategy
        /// accepted there has a label here.
        /// </summary>
        public static ReadOnlyDictionary<ATCallCenterQueueStrategy, string> GetDistributionStrategyEnumStringMap()
        {
            // The collection initializer calls Add, so a repeated key here would throw
            // ArgumentException when the method is called.
            return new ReadOnlyDictionary<ATCallCenterQueueStrategy, string>(new Dictionary<ATCallCenterQueueStrategy, string>
            {
                {ATCallCenterQueueStrategy.RingAll, ResX.Ids_StrategyRingAll},
                {ATCallCenterQueueStrategy.LongestIdleAgent, ResX.Ids_StrategyLongestIdleAgent},
                {ATCallCenterQueueStrategy.RoundRobin, ResX.Ids_StrategyRoundRobin},
                {ATCallCenterQueueStrategy.TopDown, ResX.Ids_StrategyTopDown},
                {ATCallCenterQueueStrategy.AgentWithLeastTalkTime, ResX.Ids_StrategyAgentWithLeastTalkTime},
                {ATCallCenterQueueStrategy.AgentWithFewestCalls, ResX.Ids_StrategyAgentWithFewestCalls},
                {ATCallCenterQueueStrategy.SequentiallyByAgentOrder, ResX.Ids_StrategySequentiallyByAgentOrder},
                {ATCallCenterQueueStrategy.Random, ResX.Ids_StrategyRandom},
                {ATCallCenterQueueStrategy.RingProgressively, ResX.Ids_StrategyRingProgressively}
            });
        }

        /// <summary>
        /// Thirteen entries, from None and Manual through the timed steps in rising order up to one
        /// hour; enumerating the dictionary is not guaranteed to follow this listing order.
        /// </summary>
        public static ReadOnlyDictionary<ATCallCenterPostProcessingTime, string> GetPostProcessingTimeEnumStringMap()
        {
            return new ReadOnlyDictionary<ATCallCenterPostProcessingTime, string>(new Dictionary<ATCallCenterPostProcessingTime, string>
            {
                {ATCallCenterPostProcessingTime.None, ResX.Ids_PostProcessingTime_None},
                {ATCallCenterPostProcessingTime.Manual, ResX.Ids_PostProcessingTime_Manual},
                {ATCallCenterPostProcessingTime.Seconds30, ResX.Ids_PostProcessingTime_Seconds30},
                {ATCallCenterPostProcessingTime.Seconds60, ResX.Ids_PostProcessingTime_Seconds60},
                {ATCallCenterPostProcessingTime.Seconds90, ResX.Ids_PostProcessingTime_Seconds90},
                {ATCallCenterPostProcessingTime.Minutes2, ResX.Ids_PostProcessingTime_Minutes2},
                {ATCallCenterPostProcessingTime.Minutes3, ResX.Ids_PostProcessingTime_Minutes3},
                {ATCallCenterPostProcessingTime.Minutes4, ResX.Ids_PostProcessingTime_Minutes4},
                {ATCallCenterPostProcessingTime.Minutes5, ResX.Ids_PostProcessingTime_Minutes5},
                {ATCallCenterPostProcessingTime.Minutes10, ResX.Ids_PostProcessingTime_Minutes10},
                {ATCallCenterPostProcessingTime.Minutes15, ResX.Ids_PostProcessingTime_Minutes15},
                {ATCallCenterPostProcessingTime.Minutes30, ResX.Ids_PostProcessingTime_Minutes30},
                {ATCallCenterPostProcessingTime.Hours1, ResX.Ids_PostProcessingTime_Hours1}
            });
        }

        /// <summary>
        /// Eight entries; Exclusion maps to Ids_SoundExclusions and RecordInfo to
        /// Ids_SoundRecording, so the string id names do not mirror every enum name.
        /// </summary>
        public static ReadOnlyDictionary<ATCallCenterSoundUsage, string> GetSoundUsageEnumStringMap()
        {
            return new ReadOnlyDictionary<ATCallCenterSoundUsage, string>(new Dictionary<ATCallCenterSoundUsage, string>
            {
                {ATCallCenterSoundUsage.Greeting, ResX.Ids_SoundGreeting},
                {ATCallCenterSoundUsage.Waiting, ResX.Ids_SoundWaiting},
                {ATCallCenterSoundUsage.Jingle, ResX.Ids_SoundJingle},
                {ATCallCenterSoundUsage.Fallback, ResX.Ids_SoundFallback},
                {ATCallCenterSoundUsage.Exit, ResX.Ids_SoundExit},
                {ATCallCenterSoundUsage.Exclusion, ResX.Ids_SoundExclusions},
                {ATCallCenterSoundUsage.Forwarding, ResX.Ids_SoundForwarding},
                {ATCallCenterSoundUsage.RecordInfo, ResX.Ids_SoundRecording}
            });
        }

        /// <summary>
        /// Seven entries starting with Sunday; the keys are ATCallCenterDayOfWeek values, not
        /// System.DayOfWeek, so lookups must use this enum type.
        /// </summary>
        public static ReadOnlyDictionary<ATCallCenterDayOfWeek, string> GetDayOfWeekEnumStringMap()
        {
            return new ReadOnlyDictionary<ATCallCenterDayOfWeek, string>(new Dictionary<ATCallCenterDayOfWeek, string>()
            {
                {ATCallCenterDayOfWeek.Sunday, ResX.Ids_DaySunday},
                {ATCallCenterDayOfWeek.Monday, ResX.Ids_DayMonday},
                {ATCallCenterDayOfWeek.Tuesday, ResX.Ids_DayTuesday},
                {ATCallCenterDayOfWeek.Wednesday, ResX.Ids_DayWednesday},
                {ATCallCenterDayOfWeek.Thursday, ResX.Ids_DayThursday},
                {ATCallCenterDayOfWeek.Friday, ResX.Ids_DayFriday},
                {ATCallCenterDayOfWeek.Saturday, ResX.Ids_DaySaturday}
            });
        }

        /// <summary>
        /// Only two journal levels are mapped; any other CCConfigurationQueueJournalDetails value
        /// has no label.
        /// </summary>
        public static ReadOnlyDictionary<CCConfigurationQueueJournalDetails, string> GetJournalDetailsEnumStringMap()
        {
            return new ReadOnlyDictionary<CCConfigurationQueueJournalDetails, string>(new Dictionary<CCConfigurationQueueJournalDetails, string>
            {
                {CCConfigurationQueueJournalDetails.NoMissedCalls, ResX.Ids_JournalNoMissedCalls},
                {CCConfigurationQueueJournalDetails.AllMissedCalls, ResX.Ids_JournalAllMissedCalls}
            });
        }
    }
}
