/*
 * Adds enumeration and query helpers to VDMapping and builds a lookup from each entry's
 * destination ID to the IDs of its source columns. ForEach walks the mapping in its own
 * enumeration order. Where collects matches into a new list at once. IsMappingConfigured is true
 * when the mapping holds at least one entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.Extensions
{
    /// <summary>
    /// Datei: Extensions4VDMapping.cs
    /// Beschreibung: Sammlung von Extension-Methods für VDMapping.
    /// 
    /// <para>Benötigung durch FwlAssist für Reverse Mapping.</para>
    /// </summary>
    public static class Extensions4VDMapping
    {
        public static void ForEach(this VDMapping a_mapping, Action<VDMappingEntry> a_action)
        {
            foreach (var _mapping in a_mapping)
            {
                a_action(_mapping);
            }
        }

        public static IEnumerable<VDMappingEntry> Where(this VDMapping a_mapping, Func<VDMappingEntry, Boolean> a_func)
        {
            var _result = new List<VDMappingEntry>();
            a_mapping.ForEach(x => { if (a_func(x)) { _result.Add(x); } });
            return _result;
        }

        public static Boolean IsMappingConfigured(this VDMapping a_mapping)
        {
            if (a_mapping.Count > 0) return true;
            return false;
        }

        /// <summary>
        /// Hole alle black- und whitelist Attribute im Mapping.
        /// </summary>
        /// <returns>Liste der Attribute die im Mapping gemappt sind.</returns>
        public static Dictionary<string, List<string>> GetVDirToDestinationAttributes(this VDMapping a_mapping)
        {
            Dictionary<string, List<string>> _result = new Dictionary<string, List<string>>();

            foreach (VDMappingEntry _item in a_mapping)
            {
                // Entries without a source list are left out of the result.
                if (_item.Source != null)
                {
                    // Source columns with a null ID are dropped, so an entry can map to an empty
                    // list.
                    List<string> _vdColumns = new List<string>(
                        from sourceCol in _item.Source
                        where sourceCol.ID != null
                        select sourceCol.ID.ToString());
                    // Dictionary.Add throws on a repeated destination ID, so the catch keeps the
                    // first entry's list and discards later ones; a null destination or ID also
                    // throws and skips the entry.
                    try { _result.Add(_item.Destination.ID.ToString(), _vdColumns); }
                    catch (Exception) { }
                }
            }
            return _result;
        }
    }
}
