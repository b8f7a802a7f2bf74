using System;

namespace CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi
{
    internal static class RedemptionProgIDs
    {
        //x86 letztes Update: 09.10.2010
        /// <summary>
        /// entspricht RedemptionLoader.MAPIUtils
        /// </summary>
        internal const string MAPIUtils_x86 = "RedemptionCALBEREL.MAPIUtilsCALBEREL";
        /// <summary>
        /// entspricht RedemptionLoader.SafeMailItem 
        /// </summary>
        internal const string SafeMailItem_x86 = "RedemptionCALBEREL.SafeMailItemCALBEREL";
        /// <summary>
        /// entspricht RedemptionLoader.MAPITable
        /// </summary>
        internal const string MAPITable_x86 = "RedemptionCALBEREL.MAPITableCALBEREL";
        /// <summary>
        /// entspricht RedemptionLoader.RDOSession
        /// </summary>
        internal const string RdoSession_x86 = "RedemptionCALBEREL.RDOSessionCALBEREL";

        //x64 letztes Update: siehe x86
        /// <summary>
        /// entspricht RedemptionLoader.MAPIUtils
        /// </summary>
        private const string MAPIUtils_x64 = "Redemption64CALBEREL.MAPIUtilsCALBEREL";
        /// <summary>
        /// entspricht RedemptionLoader.SafeMailItem 
        /// </summary>
        private const string SafeMailItem_x64 = "Redemption64CALBEREL.SafeMailItemCALBEREL";
        /// <summary>
        /// entspricht RedemptionLoader.MAPITable
        /// </summary>
        private const string MAPITable_x64 = "Redemption64CALBEREL.MAPITableCALBEREL";
        /// <summary>
        /// entspricht RedemptionLoader.RDOSession
        /// </summary>
        private const string RdoSession_x64 = "Redemption64CALBEREL.RDOSessionCALBEREL";
        private const string LogPrefix = "UM.AddInModule.GetRedemptionProgIDs -";

        public static event Action<string> Out_Log_Debug;

        /// <summary>
        /// lädt nach dem Bitness-Check des installierten Outlooks
        /// die richtigen Redemption-ProgIDs
        /// für:
        /// 'MAPIUtils(x64)'
        ///  oder
        /// 'MAPIUtils(x86)'
        /// </summary>
        public static string MAPIUtils
        {
            get
            {
                // The bitness is re-checked on every access, and every access logs through
                // Out_Log_Debug. If there are no subscribers, nothing is logged.
                var retVal = 
                    OutlookBitness.Get() == OutlookBitnesses.x86 ? 
                        RedemptionProgIDs.MAPIUtils_x86 : 
                        RedemptionProgIDs.MAPIUtils_x64;
                // Out_Log_Debug needs no subscriber; without one this line logs nothing.
                Out_Log_Debug?.Invoke(obj: $"{LogPrefix} MAPIUtils: '{retVal}'");
                return retVal;
            }
        }

        /// <summary>
        /// lädt nach dem Bitness-Check des installierten Outlooks
        /// die richtigen Redemption-ProgIDs
        /// für:
        /// 'SafeMailitem(x64)'
        ///  oder
        /// 'SafeMailitem(x86)'
        /// </summary>
        public static string SafeMailItem
        {
            get
            {
                var retVal = 
                    OutlookBitness.Get() == OutlookBitnesses.x86 ? 
                        RedemptionProgIDs.SafeMailItem_x86 : 
                        RedemptionProgIDs.SafeMailItem_x64;
                Out_Log_Debug?.Invoke(obj: $"{LogPrefix} SafeMailitem: '{retVal}'");
                return retVal;
            }
        }

        /// <summary>
        /// lädt nach dem Bitness-Check des installierten Outlooks
        /// die richtigen Redemption-ProgIDs
        /// für:
        /// 'MAPITable(x64)'
        ///  oder
        /// 'MAPITable(x86)'
        /// </summary>
        public static string MAPITable
        {
            get
            {
                var retVal = 
                    OutlookBitness.Get() == OutlookBitnesses.x86 ? 
                        RedemptionProgIDs.MAPITable_x86 : 
                        RedemptionProgIDs.MAPITable_x64;
                Out_Log_Debug?.Invoke(obj: $"{LogPrefix} MAPITable: '{retVal}'");
                return retVal;
            }
        }

        /// <summary>
        /// lädt nach dem Bitness-Check des installierten Outlooks
        /// die richtigen Redemption-ProgIDs
        /// für:
        /// 'RdoSession(x64)'
        ///  oder
        /// 'RdoSession(x86)'
        /// </summary>
        public static string RdoSession
        {
            get
            {
                var retVal = 
                    OutlookBitness.Get() == OutlookBitnesses.x86 ? 
                        RedemptionProgIDs.RdoSession_x86 : 
                        RedemptionProgIDs.RdoSession_x64;
                Out_Log_Debug?.Invoke(obj: $"{LogPrefix} RdoSession: '{retVal}'");
                return retVal;
            }
        }
    }
}
