namespace CALBEREL.Dashboard.Actions.Mscrm
{
    /// <summary>
    /// Positions of the attributes in the MSCRM action string that ActionShowContact builds:
    /// MSCRM2011!!@@!!server!!@@!!appversion!!@@!!instance!!@@!!database!!@@!!entitytype!!@@!!nativeid!!@@!!parentid.
    /// The phone number is not part of that string and stays empty.
    /// </summary>
    internal enum DbParseParam
    {
        Server = 1,
        AppVersion = 2,
        DataBase = 4,
        EntityType = 5,
        NativeId = 6,
        PhoneNumber = 8,
    }

    /// <summary>
    /// Delimiter between the parts of an MSCRM action string.
    /// </summary>
    internal static class Delimiter
    {
        public const string Default = "!!@@!!";
    }
}
