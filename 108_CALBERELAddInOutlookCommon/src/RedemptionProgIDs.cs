/*
 * Maps each MAPI helper object to a ProgID that matches Outlook's bitness. Each property calls
 * OutlookBitness.Get() on every read, so no result is cached. The property returns the x86 ProgID
 * only for OutlookBitnesses.x86 and the 64-bit ProgID for any other value.
 */
namespace CALBEREL.AddIn.Outlook.Common {
    public static class RedemptionProgIDs {
        /// <summary>
        /// The x86 ProgIDs are internal, while the 64-bit ones below are private and reachable only
        /// through the properties.
        /// </summary>
        internal const string MAPIUtils_x86 = "RedemptionCALBEREL.MAPIUtilsCALBEREL";
        internal const string SafeMailItem_x86 = "RedemptionCALBEREL.SafeMailItemCALBEREL";
        internal const string MAPITable_x86 = "RedemptionCALBEREL.MAPITableCALBEREL";
        internal const string MAPIFolder_x86 = "RedemptionCALBEREL.MAPIFolderCALBEREL";
        internal const string RDOSession_x86 = "RedemptionCALBEREL.RDOSessionCALBEREL";

        private const string MAPIUtils_x64 = "Redemption64CALBEREL.MAPIUtilsCALBEREL";
        private const string SafeMailItem_x64 = "Redemption64CALBEREL.SafeMailItemCALBEREL";
        private const string MAPITable_x64 = "Redemption64CALBEREL.MAPITableCALBEREL";
        private const string MAPIFolder_x64 = "Redemption64CALBEREL.MAPIFolderCALBEREL";
        private const string RDOSession_x64 = "Redemption64CALBEREL.RDOSessionCALBEREL";

        /// <summary>
        /// Builds a log line naming the resolved MAPIUtils, MAPITable, MAPIFolder and SafeMailItem
        /// ProgIDs; RDOSession is not included. Each placeholder triggers its own bitness lookup.
        /// </summary>
        public static string Get_used_ProgIDs_4_Log {
            get {
                return $"MAPIUtils: '{MAPIUtils}' MAPITable: '{MAPITable}' MAPIFolder: '{MAPIFolder}' SafeMailItem: '{SafeMailItem}'";
            }
        }

        /// <summary> same as SafeMailItem. </summary>
        public static string MAPIUtils {
            get {
                return OutlookBitness.Get() == OutlookBitnesses.x86 ? MAPIUtils_x86 : MAPIUtils_x64;
            }
        }

        /// <summary> same as SafeMailItem. </summary>
        public static string MAPITable {
            get {
                return OutlookBitness.Get() == OutlookBitnesses.x86 ? MAPITable_x86 : MAPITable_x64;
            }
        }

        /// <summary> same as SafeMailItem. </summary>
        public static string MAPIFolder {
            get {
                return OutlookBitness.Get() == OutlookBitnesses.x86 ? MAPIFolder_x86 : MAPIFolder_x64;
            }
        }


        /// <summary>
        /// Picks the ProgID by bitness; for x86 the result is
        /// "RedemptionCALBEREL.SafeMailItemCALBEREL", and for any other bitness the 64-bit name.
        /// </summary>
        public static string SafeMailItem {
            get {
                return OutlookBitness.Get() == OutlookBitnesses.x86 ? SafeMailItem_x86 : SafeMailItem_x64;
            }
        }

        /// <summary> same as SafeMailItem. </summary>
        public static string RDOSession {
            get {
                return OutlookBitness.Get() == OutlookBitnesses.x86 ? RDOSession_x86 : RDOSession_x64;
            }
        }
    }
}
