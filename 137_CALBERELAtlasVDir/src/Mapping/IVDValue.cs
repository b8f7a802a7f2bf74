/*
 * A multi-valued column value. Its values are addressed by index and counted by ValueCount, and
 * each can be read as a string, as bytes, raw, or converted to a requested type.
 */
using System;

namespace CALBEREL.Atlas.VDir.Mapping
{
    public interface IVDValue
    {
        IVDColumn Column
        {
            get;
            set;
        }
        int ValueCount
        {
            get;
        }

        void AddValue(object a_val);
        void SetValue(int a_idx, object a_val);
        void RemoveAllValues();
        string GetStringValue(int a_idx);
        byte[] GetByteValue(int a_idx);
        object GetValue(int a_idx, Type a_valueType);
        object GetRawValue(int a_idx);
    }
}
