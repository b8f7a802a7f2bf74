using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.TeamDesk
{
    /// <summary>
    /// Bit set of the strategies a queue supports. Bit n corresponds to the
    /// ATCallCenterQueueStrategy member with value n, for example RoundRobin = 2 maps to 1 &lt;&lt;
    /// 2.
    /// </summary>
    [DataContract]
    [Flags()]
    public enum ATCallCenterQueueCaps
    {
        [EnumMember()]
        Unknown = 0,
        [EnumMember()]
        CanRingAll = 1 << 0,
        [EnumMember()]
        CanLongestIdleAgent = 1 << 1,
        [EnumMember()]
        CanRoundRobin = 1 << 2,
        [EnumMember()]
        CanTopDown = 1 << 3,
        [EnumMember()]
        CanAgentWithLeastTalkTime = 1 << 4,
        [EnumMember()]
        CanAgentWithFewestCalls = 1 << 5,
        [EnumMember()]
        CanSequentiallyByAgentOrder = 1 << 6,
        [EnumMember()]
        CanRandom = 1 << 7,
        [EnumMember()]
        CanRingProgressively = 1 << 8
    }

    /// <summary>
    /// Plain values, not flags. These numbers travel over the wire, so keep them stable and in step
    /// with ATCallCenterQueueCaps.
    /// </summary>
    [DataContract]
    public enum ATCallCenterQueueStrategy
    {
        /// <summary>
        /// All Agents of the Queue are called simultaneously
        /// </summary>
        [EnumMember()]
        RingAll = 0,

        /// <summary>
        /// All Agents of the Queue are called that the longest idle Agent receives the call first
        /// </summary>
        [EnumMember()]
        LongestIdleAgent = 1,

        /// <summary>
        /// Agents of the Queue are called in an order cyclically revolving around the Agent belonging to the queue
        /// </summary>
        [EnumMember()]
        RoundRobin = 2,

        /// <summary>
        /// Agents of the Queue are called in an order from top to bottom revolving around the agent belonging to the queue
        /// </summary>
        [EnumMember()]
        TopDown = 3,

        /// <summary>
        /// The given order of the agents is ignore and the agent with the least talk time receives the call first
        /// </summary>
        [EnumMember()]
        AgentWithLeastTalkTime = 4,

        /// <summary>
        /// The given order of the agents is ignore and the agent with the fewest call status ignored the call 
        /// </summary>
        [EnumMember()]
        AgentWithFewestCalls = 5,

        /// <summary>
        /// Agents of the Queue are called one after the other in the order of the agent list
        /// </summary>
        [EnumMember()]
        SequentiallyByAgentOrder = 6,

        /// <summary>
        /// The call is assigned to an agent randomly
        /// </summary>
        [EnumMember()]
        Random = 7,

        /// <summary>
        /// Agents of the Queue are called in an order based on priority
        /// </summary>
        [EnumMember()]
        RingProgressively = 8
    }

    /// <summary>
    /// Chooses which forwarding delay applies.
    /// </summary>
    public enum ATCallCenterForwardingTimeType
    {
        /// <summary>
        /// Additional time after the unavailable-state before call forwarding
        /// </summary>
        OutsideBusiness = 0,
        /// <summary>
        /// Timeout before call forwarding
        /// </summary>
        InsideBusiness = 1
    }
    /// <summary>
    /// The kind of destination that a forwarded call goes to.
    /// </summary>
    public enum ATCallCenterForwardingTargetType
    {
        /// <summary>
        /// Extern Phone number e.g. +41 79 ...
        /// </summary>
        PhoneNumber = 0,
        /// <summary>
        /// Voice Mail for call center
        /// </summary>
        VoiceMail = 1,
        /// <summary>
        /// Other call center line
        /// </summary>
        OtherCallCenterLine = 2
    }

    /// <summary>
    /// Flags, so the values combine. For example, 1 | 4 records answered calls for the answering
    /// agent plus all missed calls.
    /// </summary>
    [DataContract]
    [Flags]
    public enum ATCallCenterJournalDetails
    {
        [EnumMember]
        DoNothing = 0,
        [EnumMember]
        AnsweredCallForAnsweringAgent = 1,
        /// <summary>
        /// In queue also addressed queue as addressee of the call independent calls are recorded
        /// </summary>
        [EnumMember]
        AnsweredCallForAllAgents = 2,
        /// <summary>
        /// All Missed Calls
        /// </summary>
        [EnumMember]
        MissedCallForAllAgents = 4
    }

    /// <summary>
    /// The time setting of the PostProcessingTime specifies that the agent remains open
    /// after the call / agent is occupied until it is the next time considered a call from the queue.
    /// This time is usually used to perform the necessary after-treatment 
    /// (manual or automatic via the side Z-Agent).
    /// </summary>
    /// <remarks>
    /// The PostProcessingTime is set per queue. However, an agent can 
    /// be deferred until the end of the wrap-up time (doNotDisturb).
    /// </remarks>
    public enum ATCallCenterPostProcessingTime : int
    {
        /// <summary>
        /// Values from 30 up are the wrap-up time in seconds, for example Minutes2 = 120. None and
        /// Manual are markers, not a 0 or 1 second wait.
        /// </summary>
        None = 0,
        Manual = 1,
        Seconds30 = 30,
        Seconds60 = 60,
        Seconds90 = 90,
        Minutes2 = 120,
        Minutes3 = 180,
        Minutes4 = 240,
        Minutes5 = 300,
        Minutes10 = 600,
        Minutes15 = 900,
        Minutes30 = 1800,
        Hours1 = 3600
    }

    /// <summary>
    /// Flags that report which forwarding target failed validation. Nothing (0) means both targets
    /// are valid.
    /// </summary>
    [Flags()]
    public enum ATCallCenterForwardingInvalid
    {
        Nothing = 0,
        TargetQueueInvalid = 1 << 0,
        TargetGatewayInvalid = 1 << 1
    }

    /// <summary>
    /// One bit per day starting at Sunday, so days can be combined. ALL is 127. This order differs
    /// from System.DayOfWeek, where Sunday is 0.
    /// </summary>
    public enum ATCallCenterDayOfWeek
    {
        Sunday = 1 << 0, //1
        Monday = 1 << 1, //2
        Tuesday = 1 << 2, //4
        Wednesday = 1 << 3, //8
        Thursday = 1 << 4, //16
        Friday = 1 << 5, //32
        Saturday = 1 << 6, //64
        ALL = Sunday | Monday | Tuesday | Wednesday | Thursday | Friday | Saturday
    }

    /// <summary>
    /// Tells which part of the call flow a queue sound is played in.
    /// </summary>
    public enum ATCallCenterSoundUsage
    {
        Unknown = 0,
        Greeting = 1,
        Waiting = 2,
        Jingle = 3,
        Fallback = 4,
        Exit = 5,
        Exclusion = 6,
        InBusiness = 7,
        Forwarding = 8,
        RecordInfo = 9
    }

    /// <summary>
    /// ALL (5) marks a sound for every language and is not itself a language.
    /// </summary>
    public enum ATCallCenterSoundLanguage
    {
        Unknown = 0,
        DE = 1,
        EN = 2,
        FR = 3,
        IT = 4,
        ALL = 5
    }


    /// <summary>
    /// Plain values, not flags, unlike ATCallCenterJournalDetails.
    /// </summary>
    public enum CCConfigurationQueueJournalDetails
    {
        NoMissedCalls = 0,
        AllMissedCalls = 1
    }
}
