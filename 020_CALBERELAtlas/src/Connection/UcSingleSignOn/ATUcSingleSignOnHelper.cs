/*
 * Supplies per-user names and paths for the single sign-on process. These are its credential store
 * key, the pipe address name built from the current Windows account, and the location of its
 * executable.
 */
using System;
using System.IO;
using System.Security.Principal;
using CALBEREL.Atlas.ExternalProcess.Shared;

namespace CALBEREL.Atlas.Connection.UcSingleSignOn
{
    public static class ATUcSingleSignOnHelper
    {
        public static string CredentialStoreKey
        {
            get { return "CALBEREL UCSingleSignOn"; }
        }

        public static string CreateUcSingleSignOnAddressName()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            string addressName = string.Format("C4BUCSingleSignOn{0}_{1}", identity.Name.Replace("\\", "_").Replace("#", "_"), GetUserSid(identity));
            ATExternalProcessHelper.CreateAddress(addressName, string.Empty);
            return addressName;
        }

        /// <summary>
        /// Mono has no Windows SIDs (WindowsIdentity.User is not implemented there); the account name in the
        /// address then tells the users apart on its own.
        /// </summary>
        private static SecurityIdentifier GetUserSid(WindowsIdentity a_identity)
        {
            try
            {
                return a_identity.User;
            }
            catch (NotImplementedException)
            {
                return null;
            }
        }

        public static string GetUcSingleSignOnPath()
        {
            // The copy next to the application wins. Otherwise the registry InstallPath is tried,
            // and an empty string means neither file exists.
            string path = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "UcSingleSignOn.exe");
            if (File.Exists(path))
            {
                return path;
            }

            // A missing InstallPath reads as empty, so the second check looks for the bare file
            // name relative to the current directory.
            string installPath = ATRegistryHelper.ReadLocalMachine<string>("Software\\CALBEREL\\UCSingleSignOn\\", "InstallPath", string.Empty, ATClientConnectionDefines.RegistryView);
            path = Path.Combine(installPath, "UcSingleSignOn.exe");
            if (File.Exists(path))
            {
                return path;
            }
            return string.Empty;
        }
    }
}
