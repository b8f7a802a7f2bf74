namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Contains information about a specific Dashboard adapter in an AtlasVdir. An AtlasVdir can contain multiple adapters of the same type.
    /// </summary>
    internal class DashboardAdapterInfo
    {
        /// <summary>
        /// Plain immutable holder. Values are stored exactly as passed, without validation.
        /// </summary>
        public string DisplayName { get; }
        public string UniqueName { get;  }
        public string AdapterType { get; }
        public string ApplicationId { get; }
        public string CreateNewData { get; }
        public int AdapterPriority { get; }

        public DashboardAdapterInfo(
          string a_displayName,
          string a_uniqueName,
          string a_adapterType,
          string a_applicationId,
          string a_createNewData,
          int a_adapterPriority)
        {
            DisplayName = a_displayName;
            UniqueName = a_uniqueName;
            AdapterType = a_adapterType;
            ApplicationId = a_applicationId;
            CreateNewData = a_createNewData;
            AdapterPriority = a_adapterPriority;
        }
    }
}
