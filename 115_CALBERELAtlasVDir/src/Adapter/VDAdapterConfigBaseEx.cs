/*
 * Base for adapter configurations that adds an initialize and deinitialize pair and one-time
 * disposal. The parameterless Initialize and Deinitialize forward to the abstract overloads,
 * passing false for the flag that marks a call through the config proxy. Dispose sets m_disposed
 * before starting BeginDeinitialize, so later Dispose and Delete calls return at once.
 */
using System;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.VDir.Adapter
{
    public abstract class VDAdapterConfigBaseEx : VDAdapterConfigBase, IVDAdapterAdminConfigEx
    {
        private readonly IATLog m_logger;

        /// <summary>
        /// <para>Wird von den Ableitungen gelesen.</para>
        /// <para>Darf von Ableitungen nicht gesetzt werden!</para>
        /// </summary>
        protected Boolean m_disposed;

        public abstract Boolean Initialize(Boolean a_callByConfigProxy);

        public abstract void Deinitialize(Boolean a_callByConfigProxy);

        public VDAdapterConfigBaseEx(IVDVirtualDirectory a_vd, IATLog a_logger = null)
            : base(a_vd)
        {
            this.m_logger = ATLogVerifier.Verify(a_logger);
        }

        public Boolean Initialize()
        {
            return Initialize(false);
        }

        public void Deinitialize()
        {
            Deinitialize(false);
        }

        public virtual Boolean IsDisposed()
        {
            return m_disposed;
        }

        public override void Dispose()
        {
            if (m_disposed)
            {
                return;
            }

            m_disposed = true;
            try
            {
                // Exceptions from deinitialization are swallowed, and the object still counts as
                // disposed.
                BeginDeinitialize();
            }
            catch (Exception)
            {
            }
        }

        public virtual void Delete()
        {
            if (m_disposed)
            {
                return;
            }

            // Delete only disposes. Exceptions escaping an overridden Dispose are logged through
            // Logger instead of being thrown.
            try
            {
                Dispose();
            }
            catch (Exception Exc)
            {
                Logger.ERROR(Exc);
            }
        }

        protected IATLog Logger
        {
            get { return m_logger; }
        }
    }
}
