/*
 * Try-style hook: given a source record and a value, it returns a bool and passes out a processed
 * value.
 */
using System;

namespace CALBEREL.Atlas.VDir.Mapping
{
    public interface IVDTransferersValueHandler
    {
        Boolean TryExcec(IVDRecord a_sourceRecord, IVDValue a_valueToAddToRecord, out IVDValue a_processedValue);
    }
}
