using System;
using System.ServiceProcess;

namespace CALBEREL.Atlas.UMS
{
    /// <summary>
    /// UI class for UMS services
    /// </summary>
    [Serializable]
    public class UMSServiceEntry
    {
        /// <summary>
        /// UMSServiceEntry constructor
        /// </summary>
        public UMSServiceEntry()
        {
            // Text fields start empty rather than null, and a new entry reads as a stopped service
            // that is found, writable and not marked for restart.
            DisplayName = string.Empty;
            Id = string.Empty;
            NotFound = false;
            Readonly = false;
            Status = ServiceControllerStatus.Stopped;
            ToRestart = false;
        }

        #region properties
        
        /// <summary>
        /// service DisplayName
        /// </summary>
        public string DisplayName
        {
            get; set;
        }

        /// <summary>
        /// service Id
        /// </summary>
        public string Id
        {
            get; set;
        }

        /// <summary>
        /// Bindable NotFound member variable
        /// </summary>
        public bool NotFound
        {
            get; set;
        }

        /// <summary>
        /// Bindable Readonly member variable
        /// </summary>
        public bool Readonly
        {
            get; set;
        }

        /// <summary>
        /// service Status current status
        /// </summary>
        public ServiceControllerStatus Status
        {
            get; set;
        }

        /// <summary>
        /// Bindable ToRestart member variable
        /// </summary>
        public bool ToRestart
        {
            get; set;
        }
        #endregion
    }
}
