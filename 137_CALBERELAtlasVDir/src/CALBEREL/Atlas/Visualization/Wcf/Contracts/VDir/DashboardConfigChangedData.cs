/*
 * Records which dashboard configuration items were changed, deleted or imported so the change can
 * be passed on. Each Changed*, Deleted* or ImportFile call stores a name and raises one of three
 * flags: changed, deleted or imported. Callers read the result through the Is* properties, which
 * pair a flag with a non-empty name. The flags and names are shared by all item kinds and nothing
 * clears them, so one instance can report several kinds at once.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Wcf.Contracts.VDir
{
    /// <summary>
    /// Klasse zum Versetzen von Änderungen an Definitionen für Dashboards
    /// (Hinzufügen, Ändern, Löschen) im VDir-Service
    /// </summary>
    [Serializable]
    [DataContract]
    public class DashboardConfigChangedData : IExtensibleDataObject
    {
        /// <summary>
        /// Only these private fields are data members; the read-only properties and Is* flags are
        /// computed from them after deserialization.
        /// </summary>
        [DataMember] private string _applicationId;
        [DataMember] private string _appLinkName;
        [DataMember] private string _clientName;
        [DataMember] private string _containerName;
        [DataMember] private string _dashboardName;
        [DataMember] private bool _isChanged;
        [DataMember] private bool _isDeleted;
        [DataMember] private bool _isImported;
        [DataMember] private string _fileName;

        /// <summary>
        /// Konstante für Session-Eintrag
        /// </summary>
        public const string SessionKey = "DashboardConfigChangedData";


        public string ApplicationId
        {
            get { return _applicationId; }
        }


        public string AppLinkName
        {
            get { return _appLinkName; }
        }


        public string ClientName
        {
            get { return _clientName; }
        }


        public string ContainerName
        {
            get { return _containerName; }
        }


        public string DashboardName
        {
            get { return _dashboardName; }
        }


        public string FileName
        {
            get { return _fileName; }
        }


        /// <summary>
        /// IExtensibleDataObject Members
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }


        /// <summary>
        /// Konstruktor
        /// </summary>
        public DashboardConfigChangedData()
        {
            // Empty rather than null, so the Is* checks treat a kind as absent until a method
            // supplies a name.
            _appLinkName = string.Empty;
            _applicationId = string.Empty;
            _clientName = string.Empty;
            _containerName = string.Empty;
            _dashboardName = string.Empty;
            _fileName = string.Empty;
        }


        /// <summary>
        /// Sets the same _isChanged flag as the other Changed methods; the kind is known only from
        /// which names are non-empty.
        /// </summary>
        public void ChangedAppLink(string applicationId, string appLinkName)
        {
            _applicationId = applicationId;
            _appLinkName = appLinkName;
            _isChanged = true;
        }


        public void ChangedClient(string clientName)
        {
            _clientName = clientName;
            _isChanged = true;
        }


        public void ChangedContainer(string containerName)
        {
            _containerName = containerName;
            _isChanged = true;
        }


        public void ChangedDashboard(string dashboardName)
        {
            _dashboardName = dashboardName;
            _isChanged = true;
        }


        /// <summary>
        /// Reuses the same application id and link name fields as ChangedAppLink, so a later call
        /// overwrites what an earlier one stored.
        /// </summary>
        public void DeletedAppLink(string applicationId, string appLinkName)
        {
            _applicationId = applicationId;
            _appLinkName = appLinkName;
            _isDeleted = true;
        }


        public void DeletedClient(string clientName)
        {
            _clientName = clientName;
            _isDeleted = true;
        }


        public void DeletedContainer(string containerName)
        {
            _containerName = containerName;
            _isDeleted = true;
        }


        public void DeletedDashboard(string dashboardName)
        {
            _dashboardName = dashboardName;
            _isDeleted = true;
        }


        /// <summary>
        /// Passing null or an empty name still sets the flag, but IsImported stays false while
        /// IsNothingModified also turns false.
        /// </summary>
        public void ImportFile(string fileName)
        {
            _fileName = fileName;
            _isImported = true;
        }


        public bool IsChangedAppLink
        {
            // Example: after ChangedClient("c1") then DeletedDashboard("d1"), both flags are true
            // and both names are set, so IsChangedClient, IsChangedDashboard, IsDeletedClient and
            // IsDeletedDashboard all return true.
            get { return _isChanged && ! string.IsNullOrEmpty(_applicationId); }
        }

        
        public bool IsChangedClient
        {
            get { return _isChanged && !string.IsNullOrEmpty(_clientName); }
        }


        public bool IsChangedContainer
        {
            get { return _isChanged && !string.IsNullOrEmpty(_containerName); }
        }


        public bool IsChangedDashboard
        {
            get { return _isChanged && !string.IsNullOrEmpty(_dashboardName); }
        }


        public bool IsDeletedAppLink
        {
            get { return _isDeleted && !string.IsNullOrEmpty(_applicationId); }
        }


        public bool IsDeletedClient
        {
            get { return _isDeleted && !string.IsNullOrEmpty(_clientName); }
        }


        public bool IsDeletedContainer
        {
            get { return _isDeleted && !string.IsNullOrEmpty(_containerName); }
        }


        public bool IsDeletedDashboard
        {
            get { return _isDeleted && !string.IsNullOrEmpty(_dashboardName); }
        }


        public bool IsImported
        {
            get { return _isImported && !string.IsNullOrEmpty(_fileName); }
        }


        /// <summary>
        /// Checks only the three flags, not the names, so a Changed call with an empty name still
        /// counts as a modification here.
        /// </summary>
        public bool IsNothingModified
        {
            get { return ! _isChanged && ! _isDeleted && ! _isImported; }
        }
    }
}
