/*
 * Maps XsDnImportance onto a numeric code and onto a lowercase header word; values outside the
 * three known ones map like Normal in both.
 */
using CALBEREL.Component.contracts.XpSendDotNet;

namespace CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi.Extensions
{
    internal static class Extensions4UMImportance
    {
        public static int ToOlImportance(this XsDnImportance a_importance)
        {
            switch (a_importance)
            {
                case XsDnImportance.High:
                    // High gives 2, Normal 1, Low 0.
                    return 2;
                case XsDnImportance.Low:
                    return 0;
                case XsDnImportance.Normal:
                    return 1;
                default:
                    return 1;
            }
        }
        public static string ToSmtpHeaderImportance(this XsDnImportance a_importance)
        {
            switch (a_importance)
            {
                case XsDnImportance.High:
                    // SendViaMapiBase writes this word as the Importance header.
                    return "high";
                case XsDnImportance.Low:
                    return "low";
                case XsDnImportance.Normal:
                    return "normal";
                default:
                    return "normal";
            }
        }
    }
}
