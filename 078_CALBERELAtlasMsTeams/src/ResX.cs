/*
 * Exposes two entries of the XP4TeamsModel resource table, each in two forms: a string looked up
 * on every property read, and an ATResourceString naming the same table and key.
 */
using CALBEREL.Atlas.Resource;
namespace CALBEREL.Atlas.MsTeams
{
    internal sealed class ResX
    {
        public static string IdsAppointmentStatusText
        {
            get
            {
                return ATResourceServices.GetString("XP4TeamsModel", "IdsAppointmentStatusText");
            }
        }
        /// <summary>
        /// Each read builds a new object rather than returning a resolved string.
        /// </summary>
        public static ATResourceString IdsAppointmentStatusTextObj
        {
            get
            {
                return new ATResourceString("XP4TeamsModel", "IdsAppointmentStatusText");
            }
        }
        public static string IdsUnused
        {
            get
            {
                return ATResourceServices.GetString("XP4TeamsModel", "IdsUnused");
            }
        }
        public static ATResourceString IdsUnusedObj
        {
            get
            {
                return new ATResourceString("XP4TeamsModel", "IdsUnused");
            }
        }
    }
}
