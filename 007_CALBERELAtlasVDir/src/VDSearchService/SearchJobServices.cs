/*
 * Static helpers for a search job. They map an integer result code to a search state, run an
 * endpoint's commander mapping over one result entry, find the adapter object named by an entry's
 * adapter attribute, and test fuzzy-match settings on a match mode and on a record. Failures in
 * the transfer and the adapter lookup come back as failed ATOperationResult values rather than
 * exceptions.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.Endpoint;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace CALBEREL.Atlas.VDir.VDSearchService {
    public static class SearchJobServices {
        /// <summary>
        /// Code 1 maps to Error and codes 3 and 4 to Limit; every other code, 88 included, maps to
        /// Success.
        /// </summary>
        public static VDCSearchState GetVdcSearchStateByResultCode(int a_resultCode) {
            switch (a_resultCode) {
                case 1:
                    return VDCSearchState.Error;
                case 3:
                case 4:
                    return VDCSearchState.Limit;
                case 88:
                    return VDCSearchState.Success;
                default:
                    return VDCSearchState.Success;
            }
        }

        public static ATOperationResult<List<IVDRecord>> TransferUsingEndpointMapping(VDEndpointBase a_endpoint, VDTransferer a_transferer, RfcSearchResultEntry resultEntry) {
            var errorMessage = "Transfer results failed";
            try {
                // The mapping is picked by the commander mapping key from the endpoint services. A
                // false return or any exception gives a failed result, with the exception message
                // appended straight after the fixed text with no separator and logged at
                // Information level.
                if (a_endpoint.Mapping[VDirModeServices.GetEndpointServices().CommanderMappingKey].Transfer(a_transferer, resultEntry, true, null))
                    return ATOperationResult<List<IVDRecord>>.CreateSucceeded(a_transferer.Result);
            } catch (Exception exception) {
                Log.Common.ERROR(exception, null, ATLogLevel.Information, MethodBase.GetCurrentMethod().Name);
                errorMessage += exception.Message;
            }

            return ATOperationResult<List<IVDRecord>>.CreateFailed(errorMessage);
        }

        public static ATOperationResult<IVDCAdapter> GetVdcAdapter(RfcSearchResultEntry a_resultEntry, Dictionary<string, IVDCAdapter> a_adapterNameToVdcAdapter) {
            IVDValue srcValue = null;
            if (a_resultEntry.TryGetValue("adapter", out srcValue)) {
                // Only the first adapter value is used and the key lookup is exact; a missing
                // attribute or an unknown name gives a failed result.
                string adapterName = srcValue.GetStringValue(0);
                if (a_adapterNameToVdcAdapter.ContainsKey(adapterName))
                    return ATOperationResult<IVDCAdapter>.CreateSucceeded(a_adapterNameToVdcAdapter[adapterName]);
            }

            return ATOperationResult<IVDCAdapter>.CreateFailed("No matching IVDCAdapter to resultEntries adaptername found");
        }

        public static bool IsIgnoreFuzzyContacts(VDCMatchMode a_matchMode) {
            // True only when every bit of DisableFuzzyMatch is set in the flags value.
            return (a_matchMode & VDCMatchMode.DisableFuzzyMatch) == VDCMatchMode.DisableFuzzyMatch;
        }

        /// <summary>
        /// A missing attribute, no values, a null first value or text that is not true or false all
        /// count as not fuzzy.
        /// </summary>
        public static bool IsFuzzyContact(this IVDRecord a_record) {
            IVDValue value = null;
            if (a_record.TryGetValue("fuzzyMatch", out value)) {
                if (value.ValueCount == 0) return false;
                object obj = value.GetValue(0, typeof(string));
                if (obj == null) return false;

                bool isFuzzy = false;
                Boolean.TryParse(obj.ToString(), out isFuzzy);
                return isFuzzy;
            }
            return false;
        }
    }
}
