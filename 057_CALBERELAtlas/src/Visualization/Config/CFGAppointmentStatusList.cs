/*
 * Holds a list of appointment statuses as a serializable parameter object; the constructor turns a
 * null list into an empty one, so AppointmentStatusList is never null after construction.
 */
using System.Collections.Specialized;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config
{
    [DataContract]
    public class CFGAppointmentStatusList : ATVisualParamObject
    {
        public CFGAppointmentStatusList(ListDictionary appointmentStatusList)
        {
            // Passing null yields an empty ListDictionary, so callers can enumerate the list
            // without a null check.
            AppointmentStatusList = appointmentStatusList ?? new ListDictionary();
        }

        [DataMember]
        public ListDictionary AppointmentStatusList { get; private set; }

        public override string ToString()
        {
            return "CFGAppointmentStatusList";
        }
    }
}
