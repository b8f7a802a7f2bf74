/*
 * Null-tolerant accessors that read the first stored entry of an IVDValue. They return null when
 * the value itself is null or holds no entries, instead of indexing into an empty list.
 */
using CALBEREL.Atlas.VDir.Mapping;
using System;

namespace CALBEREL.Atlas.VDir.Extensions
{
    public static class Extensions4IVDValue
    {
        public static string GetFirstStringValue(this IVDValue a_value)
        {
            if (a_value == null) return null;

            if (a_value.ValueCount == 0) return null;

            return a_value.GetStringValue(0);
        }

        public static Byte[] GetFirstByteArrayValue(this IVDValue a_value)
        {
            if (a_value == null) return null;

            if (a_value.ValueCount == 0) return null;

            return a_value.GetByteValue(0);
        }
    }
}
