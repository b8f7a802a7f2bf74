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

        /// <summary>
        /// The pipe address holds the account name, with backslash and '#' replaced by '_', and the
        /// user SID, so each Windows user reaches only their own helper instance.
        /// </summary>
        public static string CreateUcSingleSignOnAddressName()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            string addressName = string.Format("C4BUCSingleSignOn{0}_{1}", identity.Name.Replace("\\", "_").Replace("#", "_"), identity.User);
            ATExternalProcessHelper.CreateAddress(addressName, string.Empty);
            return addressName;
        }

        /// <summary>
        /// Prefers the copy next to the running application, then the registry install path;
        /// returns an empty string if neither file exists.
        /// </summary>
        public static string GetUcSingleSignOnPath()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "UcSingleSignOn.exe");
            if (File.Exists(path))
            {
                return path;
            }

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
