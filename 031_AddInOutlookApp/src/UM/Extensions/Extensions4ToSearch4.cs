/*
 * Converts a ToSearch4 value to a UMType: FAX gives Fax, and every other value gives Sms.
 */
using CALBEREL.Component.contracts.ControlCTI;
using static AddInOutlookApp.UM.UMType;

namespace AddInOutlookApp.UM.Extensions
{
    internal static class Extensions4ToSearch4
    {
        public static UMType ToUMType(this ToSearch4 a_toSearch)
        {
            if (a_toSearch == ToSearch4.FAX)
                return Fax;
            else
                return Sms;
        }
    }
}
