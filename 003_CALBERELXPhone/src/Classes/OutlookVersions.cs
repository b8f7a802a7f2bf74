/*
 * String constants pairing release names with major-version strings, for example V2010 as 14.0 and
 * V2016 as 16.0.
 */
namespace CALBEREL.XPhone.Classes;

public static class OutlookVersions
{
    public const string Unknown = "";
    public const string VXP = "10.0";
    public const string V2003 = "11.0";
    public const string V2007 = "12.0";
    public const string V2010 = "14.0";
    public const string V2013 = "15.0";
    public const string V2016 = "16.0";
    public const string V17 = "17.0";
    public const string V18 = "18.0";
}
