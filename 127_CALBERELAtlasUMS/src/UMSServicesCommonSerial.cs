using System;
using System.Collections.Generic;
using CALBEREL.Atlas.Settings;

namespace CALBEREL.Atlas.UMS
{
    /// <summary>
    /// UMSServicesCommonSerial - collection with UMS services
    /// </summary>
    [Serializable]
    public class UMSServicesCommonSerial : ATServerSettings
    {
        #region Props

        /// <summary>
        /// List of available services - UMSServiceEntry collection
        /// </summary>
        private ATMapStringToObject m_Services = new ATMapStringToObject();

        /// <summary>
        /// List of available services - UMSServiceEntry collection
        /// Property of m_Services
        /// </summary>
        public ATMapStringToObject Services
        {
            // Values are expected to be UMSServiceEntry objects, but the map takes any object, so
            // readers must cast.
            get { return m_Services; }
            set { m_Services = value; }
        }
        #endregion

        #region ctor
        
        /// <summary>
        /// UMSServicesCommonSerial constructor
        /// </summary>
        public UMSServicesCommonSerial(ATGuid a_guid, DateTime a_modifyTimeStamp) : base(a_guid, a_modifyTimeStamp)
        {
            //---
        }
        #endregion
    }
}
