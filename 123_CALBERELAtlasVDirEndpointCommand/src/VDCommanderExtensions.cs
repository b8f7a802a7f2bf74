/*
 * Helpers for the Commander mapping. One builds destination columns from the VDCFields field list.
 * The others inspect or rewrite the source columns of a VDMapping. The type check and the
 * conversion share one walker, which passes the Source array of each non-null entry to a callback
 * and stops when the finished callback returns true. Only the first source column of each entry is
 * looked at.
 */
using System;
using System.Linq;

using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.Mapping;

using VDColumn = CALBEREL.Atlas.VDir.VDColumn;

namespace CALBEREL.Atlas.VDir.Endpoint.Commander
{
    static class SourceColumn
    {
        public static IVDColumn[] GetDestinationColumns()
        {
            // Creates one VDColumn per field name, in field order.
            return VDCFields.Fields.ToList().Select(col=>new VDColumn(col.Name)).Cast<IVDColumn>().ToArray();
        }
    }


    public static class Extensions4VDMapping
    {
        public static bool IsMappingNameMissing(this VDMapping a_mapping)
        {
            return string.IsNullOrEmpty(a_mapping.Name);
        }

        /// <summary>
        /// Sets the mapping's name to VDCommanderMapping.Key and returns the instance it was given.
        /// </summary>
        public static VDMapping CreateDeepCopyWithMappingName(this VDMapping a_mapping)
        {
            a_mapping.Name = VDCommanderMapping.Key;
            return a_mapping;
        }

        /// <summary>
        /// Returns true as soon as any entry's first source column is a plain VDColumn. Finished
        /// then becomes true and stops the walk at that entry.
        /// </summary>
        public static bool IsObsoleteSourceColumnType(this VDMapping a_mapping)
        {
            bool containsVDColumn = false;

            void Check(IVDColumn[] cols)
            {
                if (IsVDColumn(cols))
                    containsVDColumn = true;
            }

            bool Finished()
            {
                return containsVDColumn;
            }

            EnumerateVDMapping(a_mapping, Check, Finished);

            return containsVDColumn;
        }

        static void EnumerateVDMapping(VDMapping a_mapping, Action<IVDColumn[]> a_process, Func<bool> a_finished)
        {
            var enumerator = a_mapping.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Current != null)
                    if(enumerator.Current.Source != null)
                    {
                        a_process(enumerator.Current.Source);

                        if (a_finished())
                            break;
                    }
            }
        }

        static bool IsVDColumn(IVDColumn[] cols)
        {
            if (cols==null || cols.Count()<1)
                return false;

            // Only a column whose GetColumnType is the literal "VDColumn" counts; null or empty
            // arrays count as false.
            return cols[0].GetColumnType == nameof(VDColumn);
        }

        /// <summary>
        /// Replaces each VDColumn first source, in its array, with the schema attribute named by
        /// that column's ID text. Finished always returns false, so every entry is visited.
        /// </summary>
        public static void ChangeSourceColumnType2VDConfigSchema(this VDMapping a_mapping, VDConfigSchema a_vdConfigSchema)
        {
            void Changes(IVDColumn[] cols)
            {
                if (IsVDColumn(cols))
                    cols[0] = a_vdConfigSchema.GetAttribute(cols[0].ID.ToString());
            }

            bool Finished()
            {
                return false;
            }

            EnumerateVDMapping(a_mapping, Changes, Finished);
        }
    }
}
