using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Endpoint;
using CALBEREL.Atlas.ExternalProcess;
using System;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// This class provides access to services that must be implemented dependent on if VDirEngineModule is being loaded from a VDirEngine Server or Client.
    /// Instead of having the referenced DLLs in the project specific setting 'copy local', there are two seperate projects, one for Modules and one for Servers.
    /// The reference DLLs need to be copied at build time. For debugging purposes you want it to be local, but not in production.
    /// When loading VDirEngineModule within a VDirEngine Server, this project references VDirEngineModuleModeServer for implemented interfaces, if is called
    /// from VDirEngine Client, this project is supposed to reference VDirEngineModuleModeClient.
    /// the following is a bit dirty, but this flo should be copy/paste and custom operation in all projects which have different implementation strategies in server or client.
    /// </summary>
    public static class VDirModeServices
    {
        private const string TypeNameAdapterFactory = "CALBEREL.Atlas.VDir.Adapter.VDAdapterFactory";
        private const string TypeNameAdapterServices = "CALBEREL.Atlas.VDir.Adapter.VDAdapterServices";
        private const string TypeNameEndpointFactory = "CALBEREL.Atlas.VDir.Endpoint.VDEndpointFactory";
        private const string TypeNameEndpointServices = "CALBEREL.Atlas.VDir.Endpoint.VDEndpointServices";
        private const string TypeNameM365PermissionServices = "CALBEREL.Atlas.VDir.VDM365PermissionServices";
        private const string AssemblyNameInModeClient = "VDirEngineModuleModeClient";
        private const string AssemblyNameInModeServer = "VDirEngineModuleModeServer";

        /// <summary>
        /// One lock guards the lazy creation of all five cached services.
        /// </summary>
        private static readonly object Sync = new object();

        private static IVDAdapterFactory _adapterFactory;
        private static Adapter.IVDAdapterServices _adapterServices;
        private static IVDEndpointFactory _endpointFactory;
        private static Endpoint.IVDEndpointServices _endpointServices;
        private static IVDM365PermissionServices _m365PermissionServices;

        /// <summary>
        /// Should not be used at all, except for customizers.
        /// Use this function only, if you know, that you want a fresh instance of the vd adapter factory.
        /// </summary>
        /// <returns>Fresh vd adapter factory, <c>null</c> on error.</returns>
        [Obsolete("Use VDirEngineProxy.GetAdapterFactory instead to assure that you are getting a factory instance that has " +
            "been created by the server. You can use this method, but only if a fresh instance is required. One such circumstance is " +
            "in the special case where you want to have independent instances of workflow functions " +
            "in order to be able to transmit workflow messages from one dll to another - this is in most cases unwanted for memory leak " +
            "reasons.")]
        public static IVDAdapterFactory GetAdapterFactory()
        {
            try
            {
                lock (Sync)
                {
                    // Despite the summary, the first created instance is cached and every later
                    // call returns that same instance.
                    if (_adapterFactory != null)
                    {
                        return _adapterFactory;
                    }

                    // Creation failures leave the field null, so the next call tries again.
                    _adapterFactory = (IVDAdapterFactory)Activator.CreateInstance(GetAssembyName(), TypeNameAdapterFactory).Unwrap();
                    return _adapterFactory;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and turned into a null return. Callers must handle null.
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDirModeServices.GetAdapterFactory", ex);
            }

            return null;
        }

        /// <summary>
        /// Should not be used at all, except for customizers.
        /// Use this function only, if you know, that you want a fresh instance of the vd adapter services.
        /// </summary>
        /// <returns>Fresh vd adapter services, <c>null</c> on error.</returns>
        [Obsolete("Use VDirEngineProxy.GetAdapterServices instead to assure that you are getting a factory instance that has " +
            "been created by the server. You can use this method, but only if a fresh instance is required. One such circumstance is " +
            "in the special case where you want to have independent instances of workflow functions " +
            "in order to be able to transmit workflow messages from one dll to another - this is in most cases unwanted for memory leak " +
            "reasons.")]
        public static Adapter.IVDAdapterServices GetAdapterServices()
        {
            try
            {
                lock (Sync)
                {
                    if (_adapterServices != null)
                    {
                        return _adapterServices;
                    }

                    _adapterServices = (Adapter.IVDAdapterServices)Activator.CreateInstance(GetAssembyName(), TypeNameAdapterServices).Unwrap();
                    return _adapterServices;
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDirModeServices.GetAdapterServices", ex);
            }

            return null;
        }

        /// <summary>
        /// Should not be used at all, except for customizers. Use this function only, if you know, that you want a fresh instance of the M365 permission services.
        /// The implementation behind returned type IVDM365PermissionServices is actually only meaningful to call when loaded from server process.
        /// </summary>
        /// <returns>Fresh M365 permission services, <c>null</c> on error.</returns>
        public static IVDM365PermissionServices GetM365PermissionServices()
        {
            try
            {
                lock (Sync)
                {
                    if (_m365PermissionServices != null)
                    {
                        return _m365PermissionServices;
                    }

                    _m365PermissionServices = (IVDM365PermissionServices)Activator.CreateInstance(GetAssembyName(), TypeNameM365PermissionServices).Unwrap();
                    return _m365PermissionServices;
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDirModeServices.GetM365PermissionServices", ex);
            }

            return null;
        }

        /// <summary>
        /// The assembly is chosen at call time from the current process: the server implementation
        /// inside the server process, otherwise the client one.
        /// </summary>
        private static string GetAssembyName()
        {
            if (ATProcessInfo.IsInServerProcess)
            {
                return AssemblyNameInModeServer;
            }

            return AssemblyNameInModeClient;
        }

        /// <summary>
        /// Should not be used at all, except for customizers.
        /// Use this function only, if you know, that you want a fresh instance of the vd endpoint factory.
        /// </summary>
        /// <returns>Fresh vd endpoint factory, <c>null</c> on error.</returns>
        [Obsolete("Use VDirEngineProxy.GetEndpointFactory instead to assure that you are getting a factory instance that has " + 
            "been created by the server. You can use this method, but only if a fresh instance is required. One such circumstance is " +
            "in the special case where you want to have independent instances of workflow functions " +
            "in order to be able to transmit workflow messages from one dll to another - this is in most cases unwanted for memory leak " +
            "reasons.")]
        public static IVDEndpointFactory GetEndpointFactory()
        {
            try
            {
                lock (Sync)
                {
                    if (_endpointFactory != null)
                    {
                        return _endpointFactory;
                    }

                    _endpointFactory = (IVDEndpointFactory)Activator.CreateInstance(GetAssembyName(), TypeNameEndpointFactory).Unwrap();
                    return _endpointFactory;
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDirModeServices.GetEndpointFactory", ex);
            }

            return null;
        }

        /// <summary>
        /// Should not be used at all, except for customizers.
        /// Use this function only, if you know, that you want a fresh instance of the vd endpoint services.
        /// </summary>
        /// <returns>Fresh vd endpoint services, <c>null</c> on error.</returns>
        [Obsolete("Use VDirEngineProxy.GetEndpointServices instead to assure that you are getting a factory instance that has " +
            "been created by the server. You can use this method, but only if a fresh instance is required. One such circumstance is " +
            "in the special case where you want to have independent instances of workflow functions " +
            "in order to be able to transmit workflow messages from one dll to another - this is in most cases unwanted for memory leak " +
            "reasons.")]
        public static Endpoint.IVDEndpointServices GetEndpointServices()
        {
            try
            {
                lock (Sync)
                {
                    if (_endpointServices != null)
                    {
                        return _endpointServices;
                    }

                    _endpointServices = (Endpoint.IVDEndpointServices)Activator.CreateInstance(GetAssembyName(), TypeNameEndpointServices).Unwrap();
                    return _endpointServices;
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDirModeServices.GetEndpointServices", ex);
            }

            return null;
        }
    }
}
