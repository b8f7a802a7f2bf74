/*
 * Builds the contacts adapter's runtime configuration from a default mapping, a guid, or a
 * serializable configuration object whose values are copied field by field. Thread settings arrive
 * from that object as strings and are parsed into integers. The class also supplies cloning and
 * the log target the base class writes to.
 */
using System;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    internal class CLTMAPIContactsConfig : CLTMAPIConfigBase
    {
        #region Constructors

        /// <summary>
        /// Yields an empty instance that Clone fills through the base class.
        /// </summary>
        private CLTMAPIContactsConfig()
            : base()
        {
        }

        /// <summary>
        /// Constructs the instance and initializes the membervariables with the default valuies.
        /// </summary>
        /// <param name="a_mapping">Default mapping.</param>
        internal CLTMAPIContactsConfig(MAPIFieldMapping a_mapping)
            : base(a_mapping)
        {
        }

        internal CLTMAPIContactsConfig(Guid a_guid)
            : base(a_guid)
        {
        }

        internal CLTMAPIContactsConfig(CLTMAPIContactsConfigurationSerial a_mcs)
        {
            // The result code from init is discarded, so a null argument silently produces the
            // defaults.
            init(a_mcs);
        }

        #endregion Constructors

        #region Private Methods
        private int init(CLTMAPIContactsConfigurationSerial a_mcs)
        {
            // A null source falls back to the defaults and returns -1; a populated source returns
            // 0.
            if (a_mcs == null)
            {
                initDefault();
                return -1;
            }

            m_guid = a_mcs.Guid;
            m_name = a_mcs.Name;
            // The adapter DN is not carried in the serial form, so it is cleared rather than
            // copied.
            m_adapterDN = null;
            m_dialParamGuid = a_mcs.DialParamGuid;
            m_profileName = a_mcs.ProfileName;
            m_folderId = a_mcs.FolderId;
            m_folderName = a_mcs.FolderName;
            m_storeId = a_mcs.StoreId;
            m_storeName = a_mcs.StoreName;
            m_indexStrategyType = a_mcs.IndexStrategyType;
            m_indexSchedule = a_mcs.IndexSchedule;
            // The serial mapping is wrapped in a new MAPIFieldMapping instead of being assigned
            // directly.
            m_mapping = new MAPIFieldMapping(a_mcs.Mapping);
            m_containerClass = a_mcs.ContainerClass;
            m_eDefaultFolders = tryConvertDefaultFolders(a_mcs.DefaultContainer);

            // Reset first, so a missing or unparsable value leaves a limit of 0; for example "8"
            // gives 8 and "abc" gives 0.
            ThreadLimit = 0;
            int value;
            string threadLimit = a_mcs.GetMapiThreadLimit();
            if (threadLimit != null)
            {
                try
                {
                    // Convert.ToInt32 throws on non-numeric or out-of-range text, and the catch
                    // swallows that.
                    value = System.Convert.ToInt32(threadLimit);
                    ThreadLimit = value;
                }
                catch
                {
                    value = 0;
                }
            }

            int value2 = 0;
            // Unlike ThreadLimit, the timeout is not reset first, so a missing or bad value keeps
            // whatever the property already held.
            threadLimit = a_mcs.GetMapiThreadReductionTimeout();
            if (threadLimit != null)
            {
                try
                {
                    value2 = System.Convert.ToInt32(threadLimit);
                    ThreadReductionTimeout = value2;
                }
                catch
                {
                    value2 = 0;
                }
            }

            return 0;
        }

        #endregion Private Methods

        public override CLTMAPIConfigBase Clone()
        {
            CLTMAPIContactsConfig result = new CLTMAPIContactsConfig();

            // The base class copies this instance's state into the empty result.
            base.Clone(result);

            return result;
        }

        #region Logging Overrides

        protected override string getLogClass()
        {
            return "CLTMAPIConfig";
        }

        protected override IATLoggingEx getLogCategory()
        {
            return CALBEREL.Atlas.VDir.Adapter.MAPI.Log.CLTMAPI;
        }

        #endregion Logging Overrides
    }
}
