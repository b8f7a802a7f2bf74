/*
 * Turns each configured directory adapter into a `DirectorySearch.VDSAdapterInfo` that search
 * clients can use, all tied to the same provider. Each field is worked out from the adapter: the
 * classification string gives the category, a blank display name falls back to the adapter name,
 * and the icon comes from a flagged ODBC description or a parsed number. The application id is
 * kept only when every mapping agrees on it. Adapters come out in the same order as the input
 * list.
 */
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.Mapping;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas.VDir.VDSearchService
{
    public static class AdapterInfoBuilder
    {
        public static List<IVDCAdapter> Build(List<VDAdapterBase> a_adapterList, VDCProvider a_provider)
        {
            var adapters = new List<IVDCAdapter>();
            a_adapterList.ForEach(adapter =>
            {
                var adapterInfo = new DirectorySearch.VDSAdapterInfo(
                    adapter.Guid,
                    GetCategory(adapter.Classification),
                    GetDisplayName(adapter),
                    adapter.Name,
                    GetIconIndex(adapter),
                    adapter.GetAdapterType(), a_provider,
                    adapter.VirtualDirectoryName,
                    adapter.Priority,
                    adapter.CreateNewData,
                    GetDbApplicationId(adapter));
                adapters.Add(adapterInfo);
            });
            return adapters;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "Public", an unknown string or null all fall
        /// through to `Group`.
        /// </summary>
        private static VDCCategory GetCategory(string a_classification)
        {
            switch (a_classification)
            {
                case "common": return VDCCategory.Common;
                case "private": return VDCCategory.Private;
                case "public": return VDCCategory.Public;
                default:  return VDCCategory.Group;
            }
        }

        private static string GetDisplayName(VDAdapterBase a_adapter)
        {
            return string.IsNullOrEmpty(a_adapter.DisplayName) ? a_adapter.Name : a_adapter.DisplayName;
        }

        /// <summary>
        /// Flagged ODBC adapters always get icon 15. Any other adapter uses `TrueIconIndex` when it
        /// parses as an integer, and 0 when it is null or not a number (for example "abc" gives 0).
        /// </summary>
        private static int GetIconIndex(VDAdapterBase a_adapter)
        {
            if (IsAdressbookZam(a_adapter))
                return 15;

            int iconIndex;
            if (!int.TryParse(a_adapter.TrueIconIndex, out iconIndex))
                return 0;

            return iconIndex;
        }

        private static bool IsAdressbookZam(VDAdapterBase a_adapter)
        {
            if (a_adapter.GetAdapterType() != "ODBC")
                return false;

            var configuration = a_adapter.GetConfiguration();
            if (string.IsNullOrEmpty(configuration.Description))
                return false;
            // The description is lower-cased first, so the marker matches in any letter case.
            return configuration.Description.ToLower().Contains("iconindex:zam");
        }

        /// <summary>
        /// Returns the single application id shared by all mappings. Ids "A","A" give "A". Ids
        /// "A","B" give an empty string, and so does a null id from the first mapping. No mappings
        /// at all give null.
        /// </summary>
        private static string GetDbApplicationId(VDAdapterBase a_adapter)
        {
            string a_result = null;
            var isfirst = true;

            try
            {
                foreach (var mapping in a_adapter.Mapping)
                {
                    var a_newResult = VDMappingDashboardHelper.GetApplicationId(mapping.Value);

                    if (!isfirst)
                    {
                        if (a_newResult != a_result)
                            return string.Empty;
                    }
                    else
                    {
                        a_result = a_newResult;
                    }

                    if (a_result == null)
                        return string.Empty;

                    isfirst = false;
                }
            }
            catch (Exception e)
            {
                // An exception is logged and not rethrown, and the id gathered up to that point is
                // returned.
                Log.Common.ERROR(e);
            }

            return a_result;
        }
    }
}
