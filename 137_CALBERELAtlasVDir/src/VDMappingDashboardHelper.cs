/*
 * Reads and writes an application ID stored in each mapping as the entry whose destination ID is
 * "dbApplication" and whose edit strategy holds a single constant operation. The
 * configuration-level methods loop over every mapping key and delegate to the mapping-level
 * overloads, which locate the entry with TryFindMappingEntry and read or change its constant.
 * Setting writes back only the mappings that report a change. Getting returns a value only when
 * every mapping agrees.
 */
using System;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir
{
    public static class VDMappingDashboardHelper
    {

        #region [--- Set/get application-ID ---]

        /// <summary>
        /// Any exception stops the loop and is logged as a warning only when a_logging is set;
        /// mappings written back before the failure keep the new ID.
        /// </summary>
        public static void SetApplicationId(IVDMappingAdminConfig a_mappingAdminConfig, string a_newApplicationId, IATLoggingEx a_logging, bool a_overwriteAlways = false)
        {
            try
            {
                foreach(var key in a_mappingAdminConfig.GetMappingKeys())
                {
                    var mapping = a_mappingAdminConfig.GetCurrentMapping(key);
                    if (SetApplicationId(mapping, a_newApplicationId, a_overwriteAlways))
                    {
                        a_mappingAdminConfig.SetCurrentMapping(key, mapping);
                    }
                }
            }
            catch (Exception e)
            {
                if (a_logging != null)
                    a_logging.WARNING(e);
            }
        }

        public static string GetApplicationId(IVDMappingAdminConfig a_mappingAdminConfig, IATLoggingEx a_logging)
        {
            string result = null;
            try
            {
                var keys = a_mappingAdminConfig.GetMappingKeys();

                var first = true;
                foreach (var key in keys)
                {
                    var applicationIdOfMapping = GetApplicationId(a_mappingAdminConfig.GetCurrentMapping(key));

                    // The first mapping sets the expected value, and each later one must equal it.
                    // For example, IDs "A","A" give "A", while "A","" give null, because a mapping
                    // without the entry reports an empty string.
                    if (first) result = applicationIdOfMapping;
                    else if (applicationIdOfMapping != result) return null; // inconsistency return null

                    // A null from the entry-level reader ends the search at once with null. The
                    // reader returns null for no edit strategy, several operations or a
                    // non-constant operation.
                    if (result == null)
                        return null;

                    first = false;
                }
            }
            catch (Exception e)
            {
                if (a_logging != null)
                    a_logging.WARNING(e);
            }

            // With no mapping keys this is still null; after a caught exception it holds the value
            // agreed on by the mappings read so far.
            return result;
        }

        public static bool SetApplicationId(VDMapping a_mapping, string a_newApplicationId, bool a_overwriteAlwaysExceptNull)
        {
            var hasModifiedMapping = false;
            
            // Null never clears an ID: the mapping is left unchanged and false is returned, even
            // with the overwrite flag set.
            if (a_newApplicationId == null)
                return false;

            if (GetApplicationId(a_mapping) != a_newApplicationId || a_overwriteAlwaysExceptNull)
            {
                VDMappingEntry applicationIdMappingEntry;
                if (!TryFindMappingEntry(a_mapping, out applicationIdMappingEntry))
                {
                    a_mapping.AddMappingEntry(CreateDefaultApplicationIdMappingEntry(a_newApplicationId));
                    hasModifiedMapping = true;
                }
                else
                {
                    ModifyMappingEntry(applicationIdMappingEntry, a_newApplicationId);
                    // Reported as modified whenever this branch runs, which makes the
                    // configuration-level caller write the mapping back.
                    hasModifiedMapping = true;
                }
            }
            return hasModifiedMapping;
        }

        public static string GetApplicationId(VDMapping a_mapping)
        {
            string returnVal;
            VDMappingEntry mappingEntry;
            if (TryFindMappingEntry(a_mapping, out mappingEntry))
            {
                returnVal = GetApplicationId(mappingEntry);
            }
            else
            {
                returnVal = string.Empty;
            }
            return returnVal;
        }

        public static VDMappingEntry CreateDefaultApplicationIdMappingEntry(string a_applicationId = "")
        {
            // Builds an entry with no source columns that writes the constant to the
            // "dbApplication" destination, the ID that TryFindMappingEntry matches later.
            return new VDMappingEntry(new IVDColumn[0], "dbApplication", new VDEditTransferStrategySettings(new IVDEditOperation[] { new VDConstantOperation(a_applicationId) }), VDMappingEntryFlags.None);
        }


        private static bool TryFindMappingEntry(VDMapping a_mapping, out VDMappingEntry a_mappingEntry)
        {
            var mappingEntryEnumerator = a_mapping.GetEnumerator();

            while (mappingEntryEnumerator.MoveNext())
            {
                var mappingEntry = mappingEntryEnumerator.Current;

                var dstCol = mappingEntry.Destination;
                // The destination ID is compared through its string form, and the first match
                // wins; any later "dbApplication" entries are ignored.
                if (dstCol != null && dstCol.ID.ToString() == "dbApplication")
                {
                    a_mappingEntry = mappingEntry;
                    return true;
                }
            }

            a_mappingEntry = null;
            return false;
        }

        private static string GetApplicationId(VDMappingEntry a_mappingEntry)
        {
            var editSettings = a_mappingEntry.TransferStrategySettings as VDEditTransferStrategySettings;
            if(editSettings == null)
                return null;

            if (editSettings.Operations == null || editSettings.Operations.Length == 0)
                return string.Empty;

            // More than one operation yields null, which the configuration-level GetApplicationId
            // turns into an overall null.
            if (editSettings.Operations.Length > 1)
                return null;

            var constantOperation = editSettings.Operations[0] as VDConstantOperation;
            return constantOperation == null ? null : constantOperation.Constant;
        }

        private static void ModifyMappingEntry(VDMappingEntry a_mappingEntry, string a_newApplicationId)
        {
            var editSettings = a_mappingEntry.TransferStrategySettings as VDEditTransferStrategySettings;
            if (editSettings == null)
                return;

            // An empty operation list is replaced by one constant operation, and the assignment
            // below then sets the same value again. Only the first operation is changed, and it is
            // left untouched if it is not a constant.
            if (editSettings.Operations == null || editSettings.Operations.Length == 0)
                editSettings.Operations = new IVDEditOperation[] { new VDConstantOperation(a_newApplicationId) };

            var constantOperation = editSettings.Operations[0] as VDConstantOperation;
            if(constantOperation != null)
                constantOperation.Constant = a_newApplicationId;

        }

        #endregion

    }
}
