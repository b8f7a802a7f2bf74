/*
 * Serves preview records for the MAPI adapter by supplying one adapter configuration to the shared
 * preview base class, whose overrides here return sample rows, columns and names taken from that
 * configuration. The store and folder that were last loaded are remembered, so data is reloaded
 * only when the configuration points to a different pair.
 */
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Mapping;
using System.Data;
using System.Collections;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    class PreviewDataManager: PreviewDataManagerBase
    {
        string m_currentStoreID;
        string m_currentFolderID;
        VDAdapterConfigCLTMAPI m_adapterConfig;

        public PreviewDataManager()
        {
            this.m_currentFolderID = string.Empty;
            this.m_currentStoreID = string.Empty;
        }

        /// <summary>
        /// Liest einen Datensatz von Ordner. 
        /// </summary>
        /// <returns></returns>
        public VDRecord GetSourceData(VDAdapterConfigCLTMAPI a_adapterConfig)
        {
            // Stored first because every override below reads this field and has no other source
            // for the configuration.
            this.m_adapterConfig = a_adapterConfig;
            DataRow oRow = base.GetRow();
            if (oRow == null)
            {
                return null;
            }
            return base.CreateVDRecordByRow(oRow);
        }

        /// <summary>
        /// Überprüft, ob eine Datenbasis geladen werden muss
        /// </summary>
        /// <returns>True wenn die Datenbasis geladen werden muss. Wenn die aktuelle Datenbasis ausreicht, wird false zurückgegeben.</returns>
        protected override bool IsLoadDataRequired()
        {
            // Example: after loading store S1 and folder F1, the same pair returns false, and
            // changing either ID returns true. Both fields start as empty strings, so a
            // configuration whose two IDs are both empty reports that no load is needed.
            if ((this.m_currentFolderID == m_adapterConfig.FolderId) &&
                (this.m_currentStoreID == m_adapterConfig.StoreId))
            {
                return false;
            }
            return true;
        }


        protected override void BeforeLoadData()
        {
            base.BeforeLoadData();
            // Records the pair being loaded and resets m_rowIndex to 0, so the next comparison and
            // the following row reads refer to this data.
            this.m_currentFolderID = m_adapterConfig.FolderId;
            this.m_currentStoreID = m_adapterConfig.StoreId;

            this.m_rowIndex = 0;
        }

        protected override string GetAdapterName()
        {
            return m_adapterConfig.Name;
        }

        protected override string GetVDirName()
        {
            return m_adapterConfig.VirtualDirectory.Name;
        }


        protected override System.Data.DataTable GetSampleRecords()
        {
            return m_adapterConfig.GetSampleRecords(
                m_adapterConfig.StoreId, m_adapterConfig.FolderId);
        }

        protected override ArrayList GetColumns()
        {
            return m_adapterConfig.GetColumns(
                 m_adapterConfig.StoreId, m_adapterConfig.FolderId);
        }
    }

    
}
