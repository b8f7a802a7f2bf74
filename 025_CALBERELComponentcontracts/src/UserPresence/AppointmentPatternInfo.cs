/*
 * Pairs an appointment pattern name, which can change later, with a GUID string that is fixed at
 * construction.
 */
namespace CALBEREL.Component.contracts.UserPresence
{
    public class AppointmentPatternInfo
    {
        public string Name { get; set; }
        public string Guid { get; private set; }
        public AppointmentPatternInfo(string a_name, string a_guid)
        {
            Name = a_name;
            Guid = a_guid;
        }
    }
}
