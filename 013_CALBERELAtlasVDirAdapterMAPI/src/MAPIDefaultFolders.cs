/*
 * Holds one store id, the ids of its standard folders and a profile name, as plain string
 * properties with no validation. The class is binary-serializable, so its private field names form
 * the stored format, and Clone copies all eight fields into a fresh instance.
 */
using System;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    /// <summary>
    /// BinaryFormatter stores private fields by name, so renaming or retyping any field here breaks
    /// reading previously stored instances.
    /// </summary>
    [Serializable]
    public class MAPIDefaultFolders
    {
        private String m_storeId;
        // note: for problems of serialization compatibility of the previous, removed memberfields, new definition cannot be used. 
        private String m_folderAppointmentId;
        private String m_folderContactId;
        private String m_folderJournalId;
        private String m_folderNoteId;
        private String m_folderSubtreeId;
        private String m_folderCommonViewsId;

        // name of outlook profile, where we can find the MAPI tree
        // this information is used to get mapi interfaces not via Outlook but via MapiAdmin.
        private String m_profileName;

        /// <summary>
        /// Needed by the object initializer in Clone.
        /// </summary>
        public MAPIDefaultFolders()
        {            
        }

        /// <summary>
        /// Leaves all folder ids and the profile name null.
        /// </summary>
        public MAPIDefaultFolders(String storeId)
        {
            m_storeId = storeId;
        }

        public String StoreId
        {
            get { return m_storeId; }
            set { m_storeId = value; }
        }
        public String IPMAppointmentId
        {
            get { return m_folderAppointmentId; }
            set { m_folderAppointmentId = value; }
        }
        public String IPMContactId
        {
            get { return m_folderContactId; }
            set { m_folderContactId = value; }
        }
        public String IPMJournalId
        {
            get { return m_folderJournalId; }
            set { m_folderJournalId = value; }
        }
        public String IPMNoteId
        {
            get { return m_folderNoteId; }
            set { m_folderNoteId = value; }
        }
        public String IPMSubtreeId
        {
            get { return m_folderSubtreeId; }
            set { m_folderSubtreeId = value; }
        }
        public String CommonViewsId
        {
            get { return m_folderCommonViewsId; }
            set { m_folderCommonViewsId = value; }
        }
        public String ProfileName
        {
            get { return m_profileName; }
            set { m_profileName = value; }
        }

        /// <summary>
        /// Clone the object
        /// </summary>
        /// <returns>the (deep) clone</returns>
        public MAPIDefaultFolders Clone()
        {
            // Strings are immutable, so copying the references gives a clone that later setter
            // calls on this instance cannot affect.
            return new MAPIDefaultFolders
            {
                m_folderAppointmentId = this.m_folderAppointmentId,
                m_folderCommonViewsId = this.m_folderCommonViewsId,
                m_folderContactId = this.m_folderContactId,
                m_folderJournalId = this.m_folderJournalId,
                m_folderNoteId = this.m_folderNoteId,
                m_folderSubtreeId = this.m_folderSubtreeId,
                m_storeId = this.m_storeId,
                m_profileName = this.m_profileName
            };
        }
    }
}
