/*
 * Lists the two Outlook process bitnesses the add-ins distinguish.
 */
namespace CALBEREL.AddIn.Outlook.Common {
    public enum OutlookBitnesses {
        x86,
        x64
    }
}
