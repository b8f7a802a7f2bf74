namespace CALBEREL.Atlas.VDir
{
    using System;
    using CALBEREL.Atlas;
    using CALBEREL.Atlas.Resource;
    using CALBEREL.Atlas.VDir.Adapter;

    /// <summary>
    /// Manages the index strategy which can be either full caching or replication.
    /// </summary>
    public interface IVDIndexStrategy
    {
        /// <summary>
        /// Returns the search worker associated with this index.
        /// </summary>
        /// <returns>Search worker to execute search.</returns>
        IVDSearchWorker GetSearchWorker();

        /// <summary>
        /// Gets a value indicating whether this strategy type is replication or not.
        /// </summary>
        /// <value><c>true</c> if [replication strategy]; otherwise, <c>false</c>.</value>
        bool ReplicationStrategy { get; }

        /// <summary>
        /// Performs the actions necessary for initialization.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Performs the actions necessary for activation.
        /// </summary>
        void Activate();

        /// <summary>
        /// Performs the actions necessary for deactivation.
        /// </summary>
        void Deactivate();

        /// <summary>
        /// Performs the actions necessary for deinitialization.
        /// </summary>
        void Deinitialize();

        /// <summary>
        /// Performs the actions necessary for clean up index.
        /// </summary>
        void CleanUp();

        /// <summary>
        /// Performs the actions necessary for rescan index.
        /// </summary>
        void RescanIndex();

        /// <summary>
        /// Performs the actions necessary for update index.
        /// </summary>
        void UpdateIndex();

        /// <summary>
        /// Gets the index strategy type.
        /// </summary>
        /// <value>Which index strategy instance the stategy is on.</value>
        string IndexStrategyType { get; }

        /// <summary>
        /// Returns information about the index.
        /// </summary>
        /// <returns>Index information.</returns>
        VDIndexInfo GetIndexInfo();

        /// <summary>
        /// Add/update data record to index cache.
        /// </summary>
        /// <param name="a_userId">Id of the user whose data is cached.</param>
        bool AddToIndexCache(string a_userId);
    }
}
