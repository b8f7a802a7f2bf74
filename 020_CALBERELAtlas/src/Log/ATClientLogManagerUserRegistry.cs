namespace CALBEREL.Atlas.Log
{
    /// <summary>
    /// Log manager of the client programs: levels per category are kept in the user's registry
    /// under Software\CALBEREL\Log, beside the LogPath value.
    /// </summary>
    public class ATClientLogManagerUserRegistry : ATClientLogManagerUserRegistryBase
    {
        public const string RegistryBaseKey = "Software\\CALBEREL\\Log";

        protected override string GetRegistryBaseKey()
        {
            return RegistryBaseKey;
        }
    }
}

namespace CALBEREL.Atlas.Log
{
    /// <summary>
    /// Log manager whose levels are kept in the user's registry under a key of its own (e.g. a tool's key).
    /// </summary>
    public class ATClientLogManagerUserRegistryConfig : ATClientLogManagerUserRegistryBase
    {
        private readonly string m_registryBaseKey;

        public ATClientLogManagerUserRegistryConfig(string a_registryBaseKey)
            : base(false)
        {
            m_registryBaseKey = a_registryBaseKey;
            Init();
        }

        protected override string GetRegistryBaseKey()
        {
            return m_registryBaseKey;
        }
    }
}
