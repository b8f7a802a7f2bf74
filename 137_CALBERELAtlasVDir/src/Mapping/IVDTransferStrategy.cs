/*
 * Declares the pluggable value-transfer step of a mapping. A factory picks a strategy from
 * settings by strategy type. Transfer moves values from a source record into a destination value
 * for one mapping entry and record number. It reports through the ref flag whether more values
 * remain, and it can queue post-processing steps through the supplied delegate; each step gets its
 * own parameter and receives the result record and mapping.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace CALBEREL.Atlas.VDir.Mapping
{
    public delegate void AddPostRecordProzessing(PostRecordProzessing a_postProzessing, object a_prozessingParameter);

    public delegate bool PostRecordProzessing(IVDRecord a_resultRecord, VDMapping a_mapping, object a_prozessingParameter);

    public delegate void OnValueTransferedHandler(IVDRecord a_sourceVals, VDMappingEntry a_mapping, bool a_skipOnMissingSource, object a_param, IVDValue a_destVal, ref bool a_doAppend);

    public delegate StringCollection ScriptTransferDelegate(Dictionary<string, StringCollection> a_sourceColumns);

    public interface IVDTransferStrategy
    {
        bool Transfer(IVDRecord a_sourceVals, VDMappingEntry a_mappingEntry, int a_recordNo, bool a_skipOnMissingSource, object a_param, IVDValue a_destVal, ref bool a_moreValuesAvailable, AddPostRecordProzessing a_addPostRecordProzessing);
    }

    public interface IVDTransferStrategyFactory
    {
        IVDTransferStrategy GetStrategy(IVDTransferStrategySettings a_settings);
    }

    public interface IVDTransferStrategySettings
    {
        string StrategyType
        {
            get;
        }
    }
}
