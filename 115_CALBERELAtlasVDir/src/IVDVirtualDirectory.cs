namespace CALBEREL.Atlas.VDir
{
    using System.Collections.Generic;

    using CALBEREL.Atlas;
    using CALBEREL.Atlas.License;
    using CALBEREL.Atlas.VDir;
    using CALBEREL.Atlas.VDir.Adapter;
    using CALBEREL.Atlas.VDir.Endpoint;
    using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
    using CALBEREL.Atlas.VDir.Security;

    /// <summary>
    /// Interface for Virtual Directory used by AT components.
    /// </summary>
    public interface IVDVirtualDirectory
    {
        /// <summary>
        /// Gets a value representing a unique virtual directory identifier.
        /// </summary>
        ATGuid Guid { get; }

        /// <summary>
        /// Gets a value representing the name of the virtual directory.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets a value representing the distinguished name of the virtual directory.
        /// </summary>
        RfcLdapDN DN { get; }

        /// <summary>
        /// Gets a value representing the list of attributes.
        /// </summary>
        VDConfigSchema Schema { get; }

        /// <summary>
        /// Adds a new job to the job list of the virtual directory.
        /// Jobs will be removed from the job list after they completed their work.
        /// </summary>
        /// <param name="a_job">Job to add</param>
        void AddJob(IVDJob a_job);

        /// <summary>
        /// Gets the number of jobs in the job list.
        /// </summary>
        int JobCount { get; }

        /// <summary>
        /// Gets the list of all initalized adapters.
        /// </summary>
        /// <param name="a_request">Search request.</param>
        /// <returns>List of all initalized adapters.</returns>
        List<VDAdapterBase> GetAdaptersForSearch(
            RfcSearchRequest a_request);

        /// <summary>
        /// This function retrieves an adapter instance with the specified guid.
        /// </summary>
        /// <param name="a_adapterGuid">The unique identifier of the adapter.</param>
        /// <returns>An adapter instance.</returns>
        VDAdapterBase GetAdapter(ATGuid a_adapterGuid);

        /// <summary>
        /// This function retrieves an endpoint instance with the specified guid.
        /// </summary>
        /// <param name="a_endpointGuid">The unique identifier of the endpoint.</param>
        /// <returns>An endpoint instance.</returns>
        VDEndpointBase GetEndpoint(ATGuid a_endpointGuid);

        /// <summary>
        /// Generates an infrastructure search result containing the root search entry for
        /// every initialized adapter.
        /// </summary>
        /// <param name="a_request">Search request.</param>
        /// <param name="a_adapterList">List of initialized adapters.</param>
        /// <returns>Returns an search result containing root elements of adapters.</returns>
        RfcSearchResultEntry GenerateInfrastructureResult(
            RfcSearchRequest a_request,
            List<VDAdapterBase> a_adapterList);

        /// <summary>
        /// Gets a value representing the license mode.
        /// </summary>
        VDLicensedMode LicensedMode { get; }

        /// <summary>
        /// Gets a value representing the license information.
        /// </summary>
        VDLicenseInfo LicenseInfo { get; }

        /// <summary>
        /// Gets the product license client collector.
        /// </summary>
        /// <param name="a_productCode">Code of the product.</param>
        ATLicenseClientCollector GetLicenseCollector(int a_productCode);

        /// <summary>
        /// Gets a value representing the current state of the virtual directory.
        /// </summary>
        VDDirectoryState State { get; }

        /// <summary>
        /// Gets a configuration object that contains the state and configuration settings of the virtual directory.
        /// </summary>
        /// <returns>VDDirectorySerial that contains the configuration settings of the virtual directory.</returns>
        VDDirectorySerial GetConfiguration();

        /// <summary>
        /// Updates the license warning.
        /// </summary>
        /// <param name="a_key">The warning key.</param>
        /// <param name="a_warning">Warning object, <see langword="null" /> to remove the warning.</param>
        void UpdateLicenseWarning(string a_key, VDLicenseWarning a_warning);
    }
}
