/*
 * Groups two enumerations for statistics queries; values start at 1, so the default value 0
 * matches no named member.
 */
namespace CALBEREL.Atlas.StunTurn.TurnProvider
{
    public class ATXirsysStats
    {
        public enum MeasurementResolution
        {
            Day = 1,
            Hour,
        }

        public enum MeasurementType
        {
            TurnSessions = 1,
            TurnDataReceived,
            TurnDataSend,
            StunSessions,

        }
    }
}
