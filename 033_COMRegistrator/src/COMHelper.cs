using System.Reflection;
using System.Runtime.InteropServices;

namespace COMRegistrator
{
    /// <summary>
    /// Loads an assembly from a full path and writes or removes its COM registration; any failure,
    /// including a bad path, is passed on to the caller.
    /// </summary>
    internal class COMHelper
    {
        public static void Register(string assemblyWithFullpath)
        {
            try
            {
                Assembly assembly = Assembly.LoadFile(assemblyWithFullpath);
                RegistrationServices ra = new RegistrationServices();
                // SetCodeBase records the file location, so COM clients can find an assembly that
                // is not in the global assembly cache.
                ra.RegisterAssembly(assembly, AssemblyRegistrationFlags.SetCodeBase);
            }
            catch
            {
                throw;
            }
        }

        public static void Unregister(string assemblyWithFullpath)
        {
            try
            {
                Assembly assembly = Assembly.LoadFile(assemblyWithFullpath);
                RegistrationServices ra = new RegistrationServices();
                ra.UnregisterAssembly(assembly);           
            }
            catch
            {
                throw;
            }
        }
    }
}
