/*
 * Abstract base for index strategies. It owns the IndexStrategyInfo and a lock object for
 * subclasses, and holds the repository and type name that a subclass constructor assigns. It gets
 * search workers from that repository and exports its configuration as an Index element that
 * carries the type name.
 */
using System;
using System.Xml.Linq;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.IndexRepository;

namespace CALBEREL.Atlas.VDir
{
    // -------------------------------------------------------------------------

    public abstract class VDIndexStrategyBase : IVDIndexStrategy, IVDConfigExporter
    {
        //-----

        public abstract bool ReplicationStrategy { get; }
        public abstract void Initialize();
        public abstract void Activate();
        public abstract void Deactivate();
        public abstract void Deinitialize();
        public abstract void CleanUp();
        public abstract void RescanIndex();
        public abstract void UpdateIndex();
        public abstract VDIndexInfo GetIndexInfo();
        public abstract bool AddToIndexCache(string a_userId);

        protected IndexStrategyInfo IndexInfo { get; } = new IndexStrategyInfo();
        /// <summary>
        /// Lock the derived strategies take around lifecycle calls, timer callbacks and contact
        /// inserts.
        /// </summary>
        protected object SyncRoot { get; } = new object();

        // ---------------------------------------------------------------------
        // Repository

        protected IVDIndexRepositoryBase Repository { get; set; }
        public string IndexStrategyType { get; protected set; }

        public virtual IVDSearchWorker GetSearchWorker()
        {
            // Passes this strategy to the repository; a subclass that never set Repository gets a
            // NullReferenceException here.
            return Repository.GetSearchWorker(this);
        }
        public virtual XElement CreateConfigXml()
        {
            return new XElement("Index",
                                new XAttribute("type", IndexStrategyType));
        }

        // ---------------------------------------------------------------------

        protected VDIndexStrategyBase() { }
    }
}
