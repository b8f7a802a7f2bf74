/*
 * Declares how a configuration exposes its column mappings for administration: every member picks
 * one mapping by its key, letting callers list, read, check, store or reset mappings, extend the
 * column lists and fetch source records for a preview.
 */
namespace CALBEREL.Atlas.VDir.Mapping
{
    /// <summary>
    /// Mapping administration of an adapter or endpoint configuration (source and destination
    /// columns of the mappings and the source data for a preview).
    /// </summary>
    public interface IVDMappingAdminConfig
    {
        string[] GetMappingKeys();

        VDMapping GetCurrentMapping(string a_mappingKey);

        void SetCurrentMapping(string a_mappingKey, VDMapping a_mapping);

        /// <summary>
        /// Takes the mapping as a separate argument from SetCurrentMapping, so a candidate mapping
        /// can be checked without being stored.
        /// </summary>
        void VerifyMapping(string a_mappingKey, VDMapping a_mapping);

        VDMapping GetDefaultMapping(string a_mappingKey);

        IVDColumn[] GetSourceColumns(string a_mappingKey, string a_sid);

        bool CanCreateNewSourceColumns(string a_mappingKey);

        IVDColumn CreateNewSourceColumn(string a_mappingKey, string a_displayName, string a_id);

        IVDColumn[] GetDestinationColumns(string a_mappingKey, string a_sid);

        bool CanCreateNewDestinationColumns(string a_mappingKey);

        IVDColumn CreateNewDestinationColumn(string a_mappingKey, string a_displayName, string a_id);

        bool AllowMultiSourceBindings(string a_mappingKey);

        bool InitializeSourceDataConnection(string a_mappingKey);

        /// <summary>
        /// Takes the same mapping key and sid pair as the column queries above.
        /// </summary>
        VDRecord GetNextSourceData(string a_mappingKey, string a_sid);

        VDTransferer GetSourceDataTransferer(string a_mappingKey);
    }
}
