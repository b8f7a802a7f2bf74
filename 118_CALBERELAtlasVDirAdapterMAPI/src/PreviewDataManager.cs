/*
 * Supplies preview records for the contacts adapter, using the store and folder chosen in the
 * current adapter configuration. The base class drives loading through the overrides here.
 */
using System.Collections;
using System.Data;

using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    internal class PreviewDataManager : PreviewDataManagerBase
    {
        private string m_currentStoreID;
        private string m_currentFolderID;
        /// <summary>
        /// This is set on each GetSourceData call, and every override reads it, so none of them may
        /// run before that call.
        /// </summary>
        private VDAdapterConfigCLTMAPIContacts m_adapterConfig;

        public PreviewDataManager()
            : base()
        {
            // Both IDs start empty, so the first call with a non-empty store or folder triggers a
            // load.
            m_currentFolderID = string.Empty;
            m_currentStoreID = string.Empty;
        }

        public VDRecord GetSourceData(VDAdapterConfigCLTMAPIContacts a_adapterConfig)
        {
            m_adapterConfig = a_adapterConfig;

            DataRow row = this.GetRow();
            if (row == null)
            {
                return null;
            }

            return this.CreateVDRecordByRow(row);
        }

        protected override bool IsLoadDataRequired()
        {
            // A change to either ID forces a reload; if the configuration's IDs are both empty, no
            // reload happens.
            if ((m_currentFolderID != m_adapterConfig.FolderId) || (m_currentStoreID != m_adapterConfig.StoreId))
            {
                return true;
            }

            return false;
        }

        protected override void BeforeLoadData()
        {
            base.BeforeLoadData();

            // Recording the IDs before loading lets later calls with the same store and folder
            // skip the reload. The row index is reset so reading starts at the first sample row.
            m_currentFolderID = m_adapterConfig.FolderId;
            m_currentStoreID = m_adapterConfig.StoreId;
            m_rowIndex = 0;
        }

        protected override string GetAdapterName()
        {
            return m_adapterConfig.Name;
        }

        protected override string GetVDirName()
        {
            return m_adapterConfig.VirtualDirectory.Name;
        }

        protected override DataTable GetSampleRecords()
        {
            return m_adapterConfig.GetSampleRecords(m_adapterConfig.StoreId, m_adapterConfig.FolderId);
        }

        protected override ArrayList GetColumns()
        {
            return m_adapterConfig.GetColumns(m_adapterConfig.StoreId, m_adapterConfig.FolderId);
        }
    }
}
