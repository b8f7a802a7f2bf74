/*
 * Checks an Outlook address list for ResolutionOrder -1, which marks a list that is not used in
 * name resolution.
 */
using Microsoft.Office.Interop.Outlook;

namespace AddInOutlookApp.UM.Extensions
{
    internal static class Extensions4AddressList
    {
        public static bool Not_Used_To_Resolve_Address(this AddressList a_olAddressList)
        {
            return a_olAddressList.ResolutionOrder == -1; 
        }
    }
}
