/*
 * String constants for SMS delivery modes; the SMS settings built by UserSettings always use
 * Direct.
 */
namespace CALBEREL.GetUMSettings.Atlas
{
    public static class Consts
    {
        public static class XpDeliveryValues
        {
            public static string Direct = "Directly";
            public static string LowCost = "LowCost";
            public static string DateTime = "DateTime";
        }
    }
}
