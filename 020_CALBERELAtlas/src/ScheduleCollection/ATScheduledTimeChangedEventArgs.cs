/*
 * Event argument types for schedule changes. A serializable base records the event type and the
 * sending object, and each subclass fixes that type through the base constructor. The time-zone
 * variant carries the old and new ATScheduledWeek, the out-of-schedule variant carries an
 * exclusion Guid, and the in-schedule variant carries nothing extra.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.ScheduleCollection
{
    /// <summary>
    /// Basisklasse aller ScheduledTimeChangedEventArgs
    /// </summary>
    [DataContract()]
    public class ATScheduledTimeChangedEventArgs : EventArgs, IExtensibleDataObject
    {
        [DataMember()]
        public ATScheduleEventType EventType { get; private set; }
        /// <summary>
        /// Part of IExtensibleDataObject: the data contract serializer keeps members it does not
        /// recognize here, so they survive a round trip.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }
        [DataMember()]
        public object Sender { get; private set; }

        /// <summary>
        /// Protected, so only subclasses create it, each passing its own fixed ATScheduleEventType.
        /// </summary>
        protected ATScheduledTimeChangedEventArgs(ATScheduleEventType a_eventType, object a_sender)
        {
            EventType = a_eventType;
            Sender = a_sender;
        }

        protected ATScheduledTimeChangedEventArgs() { }

        public override string ToString()
        {
            // Sender is rendered through its own ToString; a null sender gives empty text.
            return $"Type:{EventType} Sender:{Sender}";
        }
    }

    /// <summary>
    /// Klasse für das Ereignis reinen der Zeitzone im Plan (ScheduledWeek)
    /// </summary>
    [DataContract()]
    public class ATScheduledTimeZoneChangedEventArgs : ATScheduledTimeChangedEventArgs
    {
        [DataMember()]
        public ATScheduledWeek OldValue { get; private set; }
        [DataMember()]
        public ATScheduledWeek NewValue { get; private set; }

        /// <summary>
        /// Both week values are stored as passed, by reference.
        /// </summary>
        public ATScheduledTimeZoneChangedEventArgs(ATScheduledWeek a_oldValue, ATScheduledWeek a_newValue, object a_sender) :
            base(ATScheduleEventType.TimeZoneChanged, a_sender)
        {
            OldValue = a_oldValue;
            NewValue = a_newValue;
        }

        private ATScheduledTimeZoneChangedEventArgs() { }
    }

    /// <summary>
    /// Klasse für das Ereignis In-Zeitplan-Ereignisse 
    /// </summary>
    [DataContract()]
    public class ATScheduledTimeChangedToInScheduleEventArgs : ATScheduledTimeChangedEventArgs
    {
        public ATScheduledTimeChangedToInScheduleEventArgs(object a_sender) :
            base(ATScheduleEventType.InSchedule, a_sender)
        {
        }

        private ATScheduledTimeChangedToInScheduleEventArgs() { }
    }

    /// <summary>
    /// Klasse für das Ereignis Außer-Zeitplan-Ereignissse 
    /// </summary>
    [DataContract()]
    public class ATScheduledTimeChangedToOutOfScheduleEventArgs : ATScheduledTimeChangedEventArgs
    {
        [DataMember()]
        public Guid ExclusionID { get; private set; }
        public ATScheduledTimeChangedToOutOfScheduleEventArgs(object a_sender,  Guid a_exclusionID) :
            base(ATScheduleEventType.OutOfSchedule, a_sender)
        {
            ExclusionID = a_exclusionID;
        }

        private ATScheduledTimeChangedToOutOfScheduleEventArgs() { }
    }
}
