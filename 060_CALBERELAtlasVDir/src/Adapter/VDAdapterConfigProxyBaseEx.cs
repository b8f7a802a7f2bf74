/*
 * Extends the base proxy so that lifecycle calls reach the configuration when it implements
 * IVDAdapterAdminConfigEx, logging exceptions instead of throwing them. GetAdapterConfigEx is null
 * when no configuration is assigned or it lacks that interface. In that case Deinitialize, Delete
 * and Dispose do nothing because of the null-conditional call. Initialize and IsDisposed, however,
 * dereference it directly, log the resulting NullReferenceException and return false.
 */
using System;

using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir;

namespace CALBEREL.Atlas.VDir.Adapter
{
    /// <summary>
    /// Erweiterte Abstrakte Basisklasse fuer alle VDirAdapterConfigProxies
    /// ATTENTION: This code is also used by the Client-DLL! Make sure no server-specific code is included!
    /// </summary>
    public class VDAdapterConfigProxyBaseEx : VDAdapterConfigProxyBase
    {
        private readonly IATLog m_logger;

        public VDAdapterConfigProxyBaseEx(IATLog a_logger = null)
        {
            // The optional logger passes through ATLogVerifier.Verify before it is stored, and the
            // readonly field is never reassigned.
            this.m_logger = ATLogVerifier.Verify(a_logger);
        }

        // ******************
        // *** VIRTUAL ***
        // ******************
        public override void Deinitialize()
        {
            try
            {
                this.GetAdapterConfigEx()?.Deinitialize(true);
            }
            catch (Exception e)
            {
                this.Logger.ERROR(e);
            }
        }

        public override bool Initialize()
        {
            try
            {
                return this.GetAdapterConfigEx().Initialize(true);
            }
            catch (Exception e)
            {
                this.Logger.ERROR(e);
            }

            // Reached only when the call threw, so a caller cannot tell a failure from the
            // configuration legitimately returning false.
            return false;
        }

        public override void Delete()
        {
            try
            {
                this.GetAdapterConfigEx()?.Delete();
            }
            catch (Exception e)
            {
                this.Logger.ERROR(e);
            }
        }

        public override void Dispose()
        {
            try
            {
                // Deinitializes with the same argument as Deinitialize instead of calling the base
                // Dispose, so the configuration's own Dispose is not invoked from here.
                this.GetAdapterConfigEx()?.Deinitialize(true);
            }
            catch (Exception e)
            {
                this.Logger.ERROR(e);
            }
        }

        public override bool IsDisposed()
        {
            try
            {
                return this.GetAdapterConfigEx().IsDisposed();

            }
            catch (Exception e)
            {
                this.Logger.ERROR(e);
            }

            return false;
        }

        protected IVDAdapterAdminConfigEx GetAdapterConfigEx()
        {
            return this.m_adapterConfig as IVDAdapterAdminConfigEx;
        }

        protected IATLog Logger
        {
            get { return this.m_logger; }
        }
    }
}
