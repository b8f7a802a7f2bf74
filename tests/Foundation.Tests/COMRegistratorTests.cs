/*
 * Invokes the registrator's private static Main by reflection on three temporary copies of the
 * integration interface assembly and on a missing path. It then checks which copies ended up
 * loaded in the current application domain. A copy counts as loaded when a non-dynamic assembly in
 * the domain has exactly its location, compared ignoring case. Each copy therefore gets its own
 * subfolder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Foundation.Tests
{
    public class COMRegistratorTests
    {
        [Fact]
        public void Main_loads_the_assembly_only_for_a_known_switch_and_passes_on_a_missing_path()
        {
            // Main is non-public, so it is found with NonPublic and Static binding flags; Invoke
            // wraps anything Main throws in a TargetInvocationException.
            var main = Assembly.Load("COMRegistrator").GetType("COMRegistrator.Program")
                .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            // A fresh folder per run keeps copies that an earlier run may still hold loaded out of
            // the way.
            var dir = Path.Combine(Path.GetTempPath(), "comreg-" + Guid.NewGuid().ToString("N"));
            string Copy(string a_name)
            {
                var sub = Directory.CreateDirectory(Path.Combine(dir, a_name)).FullName;
                var path = Path.Combine(sub, "XPDatevIntegrationInterface.dll");
                // The file name is the same in every subfolder, so only the folder tells the
                // copies apart.
                File.Copy(typeof(XPDatevIntegrationInterface.XPCallData).Assembly.Location, path);
                return path;
            }
            bool Loaded(string a_path) => AppDomain.CurrentDomain.GetAssemblies()
                .Any(a => !a.IsDynamic && string.Equals(a.Location, a_path, StringComparison.OrdinalIgnoreCase));
            try
            {
                // Mono has no COM registration: there the call fails after the assembly is loaded.
                void Run(params string[] a_args)
                {
                    try { main.Invoke(null, new object[] { a_args }); }
                    catch (TargetInvocationException e) when (e.InnerException is NotImplementedException) { }
                }
                string reg = Copy("reg"), unreg = Copy("unreg"), other = Copy("other");
                Run(reg, "/RegServer");
                Run(unreg, "-unregserver");
                Run(other, "/install");
                // Run's filter does not catch a FileNotFoundException, so for the missing path it
                // surfaces still wrapped by reflection.
                var error = Assert.Throws<TargetInvocationException>(() => Run(Path.Combine(dir, "missing.dll"), "/regserver"));
                Assert.IsType<FileNotFoundException>(error.InnerException);
                Assert.True(Loaded(reg));
                Assert.True(Loaded(unreg));
                // "/install" is not a registration switch, so that copy must not be loaded at all.
                Assert.False(Loaded(other));
            }
            finally
            {
                // Deleting can fail while the loaded copies stay locked by the process; that
                // failure is ignored.
                try { Directory.Delete(dir, true); } catch { }
            }
        }
    }
}
