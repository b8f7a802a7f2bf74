/*
 * Maps Outlook importance to XsDnImportance.
 */
using Microsoft.Office.Interop.Outlook;
using CALBEREL.Component.contracts.XpSendDotNet;

namespace AddInOutlookApp.UM.Extensions
{
    internal static class Extensions4OlImportance
    {
        /// <summary>
        /// Unknown values become Normal, whereas Get_Importance on a mail item maps them to "low".
        /// </summary>
        public static XsDnImportance ToUmImportance(this OlImportance a_olImportance)
        {
            switch (a_olImportance)
            {
                case OlImportance.olImportanceLow:
                    return XsDnImportance.Low;
                case OlImportance.olImportanceHigh:
                    return XsDnImportance.High;
                case OlImportance.olImportanceNormal:
                default:
                    return XsDnImportance.Normal;
            }
        }
    }
}
