/*
 * A serializable group of meetings that raises change events, with a name, a position value and an
 * expanded flag. Name and Position are set once by the internal constructor; outside code can
 * change only IsExpanded, which raises change notification through IsExpandedProperty.
 */
using System.Runtime.Serialization;
using CALBEREL.Atlas.Model;


namespace CALBEREL.XPhone.Model
{
    [DataContract]
    public class XPMeetingGroup : ATPropertyChangedBase
    {
        public static readonly ATPropertyInfo IsExpandedProperty = ATPropertyInfo.Create<XPMeetingGroup>(a_g => a_g.IsExpanded);

        [DataMember]
        public string Name
        {
            get => AutoGet((string)null);
            private set => AutoSet(value);
        }

        [DataMember]
        public Positions Position
        {
            // The default passed here is 0, which matches neither member of Positions.
            get => AutoGet(default(Positions));
            private set => AutoSet(value);
        }

        [DataMember]
        [ATSupportPropertyChanged]
        public bool IsExpanded
        {
            get => AutoGet(false);
            set => AutoSet(value);
        }

        internal XPMeetingGroup(string a_name,
                                Positions a_position)
        {
            Name     = a_name;
            Position = a_position;
        }

        /// <summary>
        /// Adds nothing beyond the base implementation.
        /// </summary>
        public override string ToString() { return base.ToString(); }

        public enum Positions
        {
            ActiveAndScheduled = 100,
            Past = 300
        }
    }
}
