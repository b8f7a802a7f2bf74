/*
 * Extension methods on VDMapping that walk its entries and inspect each entry's array of source
 * columns. A private walker skips entries that are null or have a null Source, hands each array to
 * a callback and stops once a stop predicate returns true. IsObsoleteSourceColumnType stops at the
 * first array whose leading column reports the type "VDColumn".
 * ChangeSourceColumnType2VDConfigSchema visits every entry and swaps such a leading column for the
 * attribute the schema returns for its ID.
 */
using System;
using System.Linq;

namespace CALBEREL.Atlas.VDir.Endpoint.XPS
{
    public static class Extensions4VDMapping
    {
        public static bool IsMappingNameMissing(this Mapping.VDMapping a_mapping)
        {
            // True for a null or empty Name.
            return string.IsNullOrEmpty(a_mapping.Name);
        }

        public static bool IsObsoleteSourceColumnType(this Mapping.VDMapping a_mapping)
        {
            bool isVdColumn = false;
            // Both lambdas share isVdColumn, so the stop predicate ends the walk right after the
            // first matching entry and the flag keeps that result.
            EnumerateVDMapping(a_mapping
                         , (Mapping.IVDColumn[] x) => { isVdColumn = IsVDColumn(x); }
                         , () => { return isVdColumn; });
            return isVdColumn;
        }

        private static void EnumerateVDMapping(Mapping.VDMapping a_mapping,
                                               Action<Mapping.IVDColumn[]> a_process,
                                               Func<bool> a_finished)
        {
            // Enumerate VDMapping and find out if mapping contains VDColumn as source
            // Note: Multiple source columns occur for "personalTitle"
            //       so we always process all source columns and do not use unspecific 
            //       intermediate indices !
            Mapping.IVDMappingEnumerator vdMappingEnumerator = a_mapping.GetEnumerator();
            while (vdMappingEnumerator.MoveNext())
            {
                if (vdMappingEnumerator.Current == null || vdMappingEnumerator.Current.Source == null)
                {
                    continue;
                }

                Mapping.IVDColumn[] sourceCols = vdMappingEnumerator.Current.Source;
                a_process(sourceCols);
                // The predicate is checked after the callback, so the entry that satisfies it has
                // already been processed.
                if (a_finished())
                {
                    break;
                }
            }
        }

        private static bool IsVDColumn(Mapping.IVDColumn[] a_cols)
        {
            return a_cols != null
                && a_cols.Count<Mapping.IVDColumn>() > 0
                && a_cols[0].GetColumnType == "VDColumn";
        }

        public static void ChangeSourceColumnType2VDConfigSchema(this Mapping.VDMapping a_mapping, VDConfigSchema a_vdConfigSchema)
        {
            EnumerateVDMapping(a_mapping
                         , (Mapping.IVDColumn[] x) =>
                            {
                                if (IsVDColumn(x))
                                {
                                    x[0] = a_vdConfigSchema.GetAttribute(x[0].ID.ToString());
                                }
                            },
                           () => { return false; });
        }
    }
}
