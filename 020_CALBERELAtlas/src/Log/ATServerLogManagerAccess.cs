/*
 * Creates a server-side logger by reflection. It loads an assembly file from the application base
 * directory, instantiates the type "CALBEREL.Atlas.Log.ATLoggingEx" with the module and category,
 * and returns it as IATLoggingEx. Any failure, such as a missing file, type or constructor, falls
 * back to ATLogVerifier.Instance.
 */
namespace CALBEREL.Atlas.Log
{
    using System;
    using System.IO;
    using System.Reflection;

    public static class ATServerLogManagerAccess
    {
        public static IATLoggingEx CreateServerLog(string a_logModule, string a_logCategory)
        {
            try
            {
                Assembly srvAssembly = LoadAssembly();
                var logSrvClass = srvAssembly.GetType("CALBEREL.Atlas.Log.ATLoggingEx", true);
                var logSrvInstance = Activator.CreateInstance(logSrvClass, a_logModule, a_logCategory);

                return (IATLoggingEx)logSrvInstance;
            }
            catch (Exception)
            {
                return ATLogVerifier.Instance;
            }
        }

        private static Assembly LoadAssembly()
        {
            string srvAssemblyFilename = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "AtlasSrvExport.dll");
            return Assembly.LoadFile(srvAssemblyFilename);
        }
    }
}
