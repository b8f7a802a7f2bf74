using Xunit;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace AddIns.Tests
{
    internal static class TestSetup
    {
        /// <summary>
        /// COM's part is played from the start: a method the JIT compiles before the patches are in place keeps calling
        /// Mono's own activation (which throws) wherever it inlined it.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            TestSupport.ComActivation.Enable();
            ComRelease.Enable();
        }
    }

    /// <summary>
    /// Tests that touch the registry or load the host stand-ins run one after another, after the parallel ones, so a
    /// test that expects no COM server registered runs before the stand-ins are loaded.
    /// </summary>
    [CollectionDefinition("Registry", DisableParallelization = true)]
    public class RegistryCollection
    {
    }
}
